using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using DBUtil;
using dorvatra.common;
using dorvatra.models;

namespace dorvatra.forms
{
    /// <summary>
    /// Lithologic column of a test place: layers of engineering-geological elements (IGE) from
    /// the top down, each with its thickness; bottom depth and elevation follow from the
    /// thicknesses. Rows are kept in table litologic_column.
    /// </summary>
    public class LithologicColumn_ViewModel : INotifyPropertyChanged
    {
        private TestPlace tp;
        private bool cptMode;
        private DisperseLitColRow _SelectedRow;
        private Ige _SelectedIge;
        private string _NewThickness = "1";

        public int TestPlaceId { get; private set; }
        public string TestPlaceName
        {
            get { return tp != null ? tp.nm : ""; }
        }
        public ObservableCollection<DisperseLitColRow> Rows { get; private set; }
        /// <summary>
        /// IGEs of the project that can be put into the column.
        /// </summary>
        public ObservableCollection<Ige> IgeList
        {
            get { return App.prj.IgeTable; }
        }
        public DisperseLitColRow SelectedRow
        {
            get { return _SelectedRow; }
            set { _SelectedRow = value; OnPropertyChanged(); }
        }
        public Ige SelectedIge
        {
            get { return _SelectedIge; }
            set { _SelectedIge = value; OnPropertyChanged(); }
        }
        /// <summary>
        /// Thickness of the next added layer, m.
        /// </summary>
        public string NewThickness
        {
            get { return _NewThickness; }
            set { _NewThickness = value; OnPropertyChanged(); }
        }

        public SimpleCommand AddRowCommand { get; private set; }
        public SimpleCommand DelRowCommand { get; private set; }
        public SimpleCommand UpRowCommand { get; private set; }
        public SimpleCommand DownRowCommand { get; private set; }

        public LithologicColumn_ViewModel(int ptpid)
        {
            TestPlaceId = ptpid;
            tp = App.prj.GetTestPlace(ptpid);
            Rows = new ObservableCollection<DisperseLitColRow>();
            if (tp != null)
            {
                // A fresh read, so unsaved edits of an earlier window are dropped.
                tp.LitColList0 = null;
                foreach (DisperseLitColRow r in tp.LitColList0.OrderBy(x => x.depth))
                {
                    r.HeightFrm = Helper.DblToSt(r.h);
                    AddToRows(r);
                }
            }
            if (IgeList != null && IgeList.Count > 0)
            {
                _SelectedIge = IgeList[0];
            }
            AddRowCommand = new SimpleCommand() { ExecuteDelegate = x => AddRow(SelectedIge, Helper.getDbl(NewThickness)), CanExecuteDelegate = x => SelectedIge != null && tp != null };
            DelRowCommand = new SimpleCommand() { ExecuteDelegate = x => DeleteRow(SelectedRow), CanExecuteDelegate = x => SelectedRow != null };
            UpRowCommand = new SimpleCommand() { ExecuteDelegate = x => MoveRow(SelectedRow, -1), CanExecuteDelegate = x => SelectedRow != null && Rows.IndexOf(SelectedRow) > 0 };
            DownRowCommand = new SimpleCommand() { ExecuteDelegate = x => MoveRow(SelectedRow, 1), CanExecuteDelegate = x => SelectedRow != null && Rows.IndexOf(SelectedRow) < Rows.Count - 1 };
        }

        private void AddToRows(DisperseLitColRow r)
        {
            Rows.Add(r);
            r.PropertyChanged += Row_PropertyChanged;
        }

        private void Row_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A new thickness moves every row below.
            if (e.PropertyName == "hFrm")
            {
                Recalc();
            }
        }

        /// <summary>
        /// Elevation of the mouth of the test place.
        /// </summary>
        private double MouthZ
        {
            get { return tp != null ? tp.z + tp.leadwelldepth : 0; }
        }

        /// <summary>
        /// Sets bottom depth and bottom elevation of every row from the thicknesses above it.
        /// </summary>
        public void Recalc()
        {
            double depth = 0;
            foreach (DisperseLitColRow r in Rows)
            {
                depth = Math.Round(depth + r.h, 3);
                r.depthFrm = Helper.DblToSt(depth);
                r.zFrm = Helper.DblToSt(Math.Round(MouthZ - depth, 3));
            }
            if (cptMode)
            {
                FillCPTNames();
            }
        }

        /// <summary>
        /// Adds a layer of the IGE at the bottom of the column.
        /// </summary>
        public void AddRow(Ige pige, double ph)
        {
            if (pige == null || tp == null)
            {
                return;
            }
            if (ph <= 0)
            {
                MessageBox.Show(App.Dict.GetValue("MSG_BADFLT", "Неверное значение"));
                return;
            }
            DisperseLitColRow r;
            try
            {
                r = new DisperseLitColRow(tp.id, pige);
            }
            catch (Exception ex)
            {
                // The IGE lacks the name and description characteristics the row shows.
                SYSTEM_Logging.ErrorLog("LithologicColumn AddRow: " + ex.Message);
                MessageBox.Show(App.Dict.GetValue("MSG_OPERATION_FAILED", "Операция не выполнена"));
                return;
            }
            r.tp = tp;
            r.h = ph;
            r.HeightFrm = Helper.DblToSt(ph);
            AddToRows(r);
            Recalc();
            SelectedRow = r;
        }

        public void DeleteRow(DisperseLitColRow r)
        {
            if (r == null)
            {
                return;
            }
            r.PropertyChanged -= Row_PropertyChanged;
            Rows.Remove(r);
            Recalc();
        }

        public void MoveRow(DisperseLitColRow r, int pshift)
        {
            int idx = Rows.IndexOf(r);
            int nidx = idx + pshift;
            if (idx < 0 || nidx < 0 || nidx >= Rows.Count)
            {
                return;
            }
            Rows.Move(idx, nidx);
            Recalc();
            SelectedRow = r;
        }

        /// <summary>
        /// Writes the column: rows deleted here are removed, the others are written.
        /// </summary>
        public void Save()
        {
            if (tp == null)
            {
                return;
            }
            Recalc();
            ResultData rd = App.db.OpenSQLP("select id from litologic_column where link_testplaces = @p1", new object[] { tp.id });
            if (rd.Data != null)
            {
                foreach (DataRow dr in rd.Data.Rows)
                {
                    int rid = Helper.getInt(dr["id"]);
                    if (!Rows.Any(r => Convert.ToInt32(r.id) == rid))
                    {
                        App.db.ExecSQLP("delete from litologic_column where id = @p1", new object[] { rid });
                    }
                }
            }
            foreach (DisperseLitColRow r in Rows)
            {
                r.tp = tp;
                r.Save();
            }
            tp.LitColList0 = Rows.ToList();
        }

        /// <summary>
        /// Shows, for every row, the soil type the static probing found in its depth range.
        /// </summary>
        public void PrepareForCPT()
        {
            cptMode = true;
            FillCPTNames();
        }

        private void FillCPTNames()
        {
            if (tp == null)
            {
                return;
            }
            Test t = tp.GetTest();
            foreach (DisperseLitColRow r in Rows)
            {
                double top = r.depth - r.h;
                // The soil type holding the largest part of the row's depth range wins.
                Dictionary<string, double> sums = new Dictionary<string, double>();
                double prev = 0;
                foreach (Layer l in t.layers.OrderBy(x => x.depth))
                {
                    double from = Math.Max(prev, top);
                    double to = Math.Min(l.depth, r.depth);
                    prev = l.depth;
                    if (to <= from || string.IsNullOrEmpty(l.soiltype_s))
                    {
                        continue;
                    }
                    double sum;
                    sums.TryGetValue(l.soiltype_s, out sum);
                    sums[l.soiltype_s] = sum + (to - from);
                }
                r.CPTnameFrm = sums.Count > 0 ? sums.OrderByDescending(s => s.Value).First().Key : "";
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged([CallerMemberName] string prop = "")
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }
    }
}
