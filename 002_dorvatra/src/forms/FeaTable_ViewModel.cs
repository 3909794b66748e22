/*
 * Builds the tables shown for a finite-element result: the constructor reads the parent view
 * model's last result and visualization settings once, then fills FeaDataTable and, when Ku data
 * exists, KuDataTable. For loading or slope calculations the main table lists the nodes of the
 * currently selected result, with one column per value of the chosen result type. For displacement
 * it lists per-step settlement data from the last result. Header lookups map column names to
 * captions for the grids, ExpExcel exports the main grid, and PropertyChanged subscribers are kept
 * in a private delegate field that is updated without locks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Controls;
using dorvatra.models;
using System.Runtime.CompilerServices;

namespace dorvatra.forms
{  
    public class FeaTable_ViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing delegate for PropertyChanged; the custom add and remove accessors swap it
        /// atomically, and OnPropertyChanged invokes it.
        /// </summary>
        private PropertyChangedEventHandler any;
        
        public Fea_ViewModel _VM { get; private set; }
        /// <summary>
        /// Kept so ExpExcel can export the grid's contents.
        /// </summary>
        private DataGrid feaDataDG;
        private DataGrid kuDataDG;
        public DataTable FeaDataTable { get; private set; }
        public DataTable KuDataTable { get; private set; }


        public FeaTable_ViewModel(Fea_ViewModel pVM, DataGrid pfeaDataDG, DataGrid pkuDataDG)
        {
            _VM = pVM;
            feaDataDG = pfeaDataDG;
            kuDataDG = pkuDataDG;
            FeaDataTable = new DataTable();
            KuDataTable= new DataTable();

            // Both tables stay without columns or rows unless the last result is a 2D one; other
            // calc types also leave them empty.
            if (_VM.LastResult == ResultType.Res2D)
            {
                if ((_VM._Visualization.CalcType == CalcType.Loading) || (_VM._Visualization.CalcType == CalcType.Slope))
                {
                    DataColumn NumCol = new DataColumn("Num");
                    NumCol.Caption = App.Dict.GetValue("FEA_NUMCOL", "").ToString();
                    FeaDataTable.Columns.Add(NumCol);

                    DataColumn XCol = new DataColumn("X");
                    XCol.Caption = "X";
                    FeaDataTable.Columns.Add(XCol);

                    DataColumn YCol = new DataColumn("Y");
                    YCol.Caption = "Y";
                    FeaDataTable.Columns.Add(YCol);

                    // Value columns come from the result type matching the visualization's
                    // FeaType; if none matches, the fallback empty list leaves only Num, X and Y.
                    // Headers join name and unit, so name Stress with unit kPa gives "Stress,
                    // kPa", while an empty unit leaves just the name.
                    foreach (GraphValueInfo gv in _VM.FeaTypes.FirstOrDefault(x => x.FType == _VM._Visualization.FeaType)?.ValueInfoList ?? new List<GraphValueInfo>())
                    {
                        DataColumn col = new DataColumn(gv.Code);
                        string headr = gv.Name;
                        if (gv.Unit != "") headr += ", " + gv.Unit;
                        col.Caption = headr;
                        FeaDataTable.Columns.Add(col);
                    }

                    // Reads the nodes of the result selected by CurrFeaIndex, so the index must
                    // lie within FeaDataList.
                    foreach (NodeInfo n in _VM._Visualization.FeaDataList[_VM.CurrFeaIndex].NodeList)
                    {
                        DataRow row = FeaDataTable.NewRow();
                        row[0] = n.num;
                        row[1] = Math.Round(n.X, 3);
                        // The Y column is filled from the node's Z coordinate; coordinates round
                        // to three decimals, e.g. 1.23456 becomes 1.235.
                        row[2] = Math.Round(n.Z, 3);
                        bool addrow = false;
                        foreach (ValueInfo vi in n.values)
                        {
                            // Node values whose mnemonic has no matching column are skipped, and
                            // cells with no matching value stay DBNull.
                            if (FeaDataTable.Columns.IndexOf(vi.Mnemo) > -1)
                            {
                                row[vi.Mnemo] = Math.Round(vi.Value, 3);
                                addrow = true;
                            }
                        }
                        // A node is listed only if at least one of its values landed in a column,
                        // so nodes carrying none of the shown quantities are dropped.
                        if (addrow) FeaDataTable.Rows.Add(row);
                    }

                    // Without Ku data the Ku table keeps no columns at all.
                    if (_VM._Visualization.FeaDataList[_VM.CurrFeaIndex].KuInfoList != null)
                    {
                        DataColumn KuXCol = new DataColumn("X");
                        KuXCol.Caption = "X";
                        KuDataTable.Columns.Add(KuXCol);

                        DataColumn KuYCol = new DataColumn("Y");
                        KuYCol.Caption = "Y";
                        KuDataTable.Columns.Add(KuYCol);

                        DataColumn KuValCol = new DataColumn("Ku");
                        KuValCol.Caption = App.Dict.GetValue("FEA_KUVAL", "").ToString();
                        KuDataTable.Columns.Add(KuValCol);

                        foreach (KuInfo k in _VM._Visualization.FeaDataList[_VM.CurrFeaIndex].KuInfoList)
                        {
                            DataRow row = KuDataTable.NewRow();
                            row[0] = Math.Round(k.X, 3);
                            row[1] = Math.Round(k.Y, 3);
                            row[2] = Math.Round(k.Ku, 3);
                            KuDataTable.Rows.Add(row);
                        }
                    }
                }
                else
                    if (_VM._Visualization.CalcType == CalcType.Displacement)
                    {

                        DataColumn stepCol = new DataColumn("Step");
                        // Captions in this branch are fixed strings rather than dictionary
                        // lookups.
                        stepCol.Caption = "Шаг";
                        FeaDataTable.Columns.Add(stepCol);

                        DataColumn dispCol = new DataColumn("dis");
                        dispCol.Caption = "Осадка фундамента, м";
                        FeaDataTable.Columns.Add(dispCol);

                        DataColumn load2Col = new DataColumn("load2");
                        load2Col.Caption = "Давление под подошвой фундамента, кПа";
                        FeaDataTable.Columns.Add(load2Col);

                        DataColumn iterCol = new DataColumn("iter");
                        iterCol.Caption = "Количество итераций";
                        FeaDataTable.Columns.Add(iterCol);

                        // Unlike the node table, this always reads the last entry of FeaDataList
                        // regardless of CurrFeaIndex; Last throws if the list is empty.
                        foreach (ResultInfo ri in _VM._Visualization.FeaDataList.Last().ResultList)
                        {                           
                            DataRow row = FeaDataTable.NewRow();
                            row[0] = ri.step;
                            row[1] = Math.Round(ri.Dis, 3);
                            // Pressure rounds to whole numbers; Math.Round defaults to banker's
                            // rounding, so 152.5 gives 152 and 153.5 gives 154.
                            row[2] = Math.Round(ri.Load2, 0);
                            row[3] = ri.iter;
                            FeaDataTable.Rows.Add(row);
                        }
                    }
            }
        }

        /// <summary>
        /// Returns the caption of the named column in the main table. It falls back to the name
        /// itself when the column is missing or its caption is empty.
        /// </summary>
        public string GetInpTableHeader(string pcolName)
        {
            string _colname = pcolName;
            if (FeaDataTable != null)
                foreach (DataColumn col in FeaDataTable.Columns)
                {
                    if (col.ColumnName == pcolName)
                    {
                        if (col.Caption != "")
                            return col.Caption;
                        else
                            return _colname;
                    }
                }
            return _colname;
        }

        /// <summary>
        /// Same lookup against the Ku table; when that table has no columns, every name comes back
        /// unchanged.
        /// </summary>
        public string GetKuTableHeader(string pcolName)
        {
            string _colname = pcolName;
            if (KuDataTable != null)
                foreach (DataColumn col in KuDataTable.Columns)
                {
                    if (col.ColumnName == pcolName)
                    {
                        if (col.Caption != "")
                            return col.Caption;
                        else
                            return _colname;
                    }
                }
            return _colname;
        }
       
       
        /// <summary>
        /// Only the main grid is exported; the target folder comes from the report-path setting and
        /// the dialog texts from the dictionary.
        /// </summary>
        public void ExpExcel()
        {
            string path = Settings.Read("SET_REPORTPATH") as string;
            DBUtil.Helper.exportDatagrid(new DataGrid[] { feaDataDG }, path, App.Dict.GetValue("LBL_EXCELSAVE", "").ToString(), App.Dict.GetValue("LBL_EXCELFILTER", "").ToString());
        }

        // region of INotifyPropertyChanged 
        // Creating the Event
        public event PropertyChangedEventHandler PropertyChanged
        {
            // Using add and remove to explicitly state the functionality
            add
            {
                
                // Thread safe way to move our event from any to sth else.
                PropertyChangedEventHandler preValue = any, value2;
                // Each pass combines the new handler with a snapshot of the field and stores the
                // result only if the field still equals that snapshot. If another thread changed
                // it meanwhile, CompareExchange returns the newer value and the loop retries with
                // it.
                do
                {
                    // In case there's multiple threads
                    value2 = preValue;
                    PropertyChangedEventHandler combined = (PropertyChangedEventHandler)Delegate.Combine(value2, value);
                    preValue = System.Threading.Interlocked.CompareExchange(ref any, combined, value2);
                } while (preValue != value2);

            }
            remove
            {
                // exact same concept is for delete, everything is the same, 
                // instead of using Delegate.Combine we will be using Delegate.Remove
                PropertyChangedEventHandler preValue = any, value2;
                do
                {
                    value2 = preValue;
                    // Removing a handler that is not subscribed yields the same delegate, so the
                    // exchange succeeds and leaves the field unchanged.
                    PropertyChangedEventHandler removed = (PropertyChangedEventHandler)Delegate.Remove(value2, value);
                    preValue = System.Threading.Interlocked.CompareExchange(ref any, removed, value2);
                } while (preValue != value2);
            }
        }

        /// <summary>
        /// Callers that omit the argument send their own member name through CallerMemberName.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string prop = "")
        {
            if (any != null)   // if any is null, then nobody is listening
            {
                any(this, new PropertyChangedEventArgs(prop)); //sends the PropertyChange Event with the all custom parameters, 
            }
        }
        // endregion 
    }
}
