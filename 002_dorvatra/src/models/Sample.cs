using System;
using System.Collections.Generic;
using System.Linq;
using DBUtil;
using System.Windows.Media;

namespace dorvatra.models
{
    /// <summary>
    /// Класс образец
    /// </summary>
    public class Sample
    {
        /// <summary>
        /// Идентификатор образца
        /// </summary>
        public int id { get; set; }
        /// <summary>
        /// Идентификатор объекта испытаний
        /// </summary>
        public int link_testplace { get; set; }
        /// <summary>
        /// Идентификатор типа характеристики
        /// </summary>
        public int link_chartype { get; set; }
        /// <summary>
        /// Наименование 
        /// </summary>
        public string nm { get; set; }
        /// <summary>
        /// Цвет в строковом представлении
        /// </summary>
        public string color { get; set; }

        /// <summary>
        /// Наименование типа характеристики
        /// </summary>
        public string charnm { get; set; }
        /// <summary>
        /// Единица измерения типа характеристики
        /// </summary>
        public string charunt { get; set; }
        /// <summary>
        /// Флаг писать ли этот образец в отчет
        /// </summary>
        public Boolean inrep { get; set; }

        /// <summary>
        /// Флаг писать ли этот образец в отчет в формате строки
        /// </summary>
        public string inreps
        {
            // Stored as "1" or "0"; reading anything other than "1" counts as false.
            get
            {
                if (inrep)
                {
                    return "1";
                }
                else
                {
                    return "0";
                }
            }
            set
            {
                inrep = value == "1";
            }
        }

        /// <summary>
        /// Цвет построения графическзе по образцу
        /// </summary>
        public System.Drawing.Color sclr
        {
            get 
            {
                // Color is stored as "A|R|G|B" in bytes, for example "255|255|0|0" gives opaque
                // red. An empty string gives black; null or a malformed string throws here.
                if (color != "")
                {
                    string[] sa = color.Split('|');
                    return System.Drawing.Color.FromArgb(Byte.Parse(sa[0]), Byte.Parse(sa[1]), Byte.Parse(sa[2]), Byte.Parse(sa[3]));
                }
                else
                {
                    return System.Drawing.Color.Black;
                }
            }
        }

        /// <summary>
        /// Цвет заливки в строковом представлении
        /// </summary>
        public Color clr
        {
            // Same A|R|G|B format as sclr, but as a WPF color; its setter writes the string back
            // in that order.
            get
            {
                if (color != "")
                {
                    string[] sa = color.Split('|');
                    return Color.FromArgb(Byte.Parse(sa[0]), Byte.Parse(sa[1]), Byte.Parse(sa[2]), Byte.Parse(sa[3]));
                }
                else
                {
                    return Colors.Black;
                }
            }
            set { color = value.A.ToString() + "|" + value.R.ToString() + "|" + value.G.ToString() + "|" + value.B.ToString(); }
        }

        /// <summary>
        /// Записи образца - глубины
        /// </summary>
        public double[] depths
        {
            // Built from recs in list order, so it matches chars index for index.
            get
            {
                double[] arr = new double[recs.Count];
                Int32 i = 0;
                foreach (SampleData r in recs)
                {
                    arr[i] = r.depth;
                    i++;
                }
                return arr;
            }
        }

        /// <summary>
        /// Записи образца - характеристики
        /// </summary>
        public double[] chars
        {
            get
            {
                double[] arr = new double[recs.Count];
                Int32 i = 0;
                foreach (SampleData r in recs)
                {
                    arr[i] = r.val;
                    i++;
                }
                return arr;
            }
        }

        /// <summary>
        /// Список записей образца
        /// </summary>
        public List<SampleData> recs;
        /// <summary>
        /// Глубины в испытаниях (необходимо для привязыания глубин в образце к глубинам испытания)
        /// </summary>
        public List<Double> tpdepths { get; set; }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="pid">Идентификатор образца</param>
        /// <param name="plink_testplace">Идентификатор объекта испытаний</param>
        /// <param name="plink_chartype">Идентификатор типа характеристики</param>
        /// <param name="pnm">Наименование образца</param>
        /// <param name="pcolor">Цвет в строковом представлении</param>
        /// <param name="pcharnm">Наименование типа характеристики</param>
        /// <param name="pcharunt">Единица измерения типа характеристики</param>
        /// <param name="pinreps">Писать в отчет?</param>
        /// <param name="ptpdepths">Список глубин записей образца в испытаниях</param>
        public Sample(int pid, int plink_testplace, int plink_chartype, string pnm, string pcolor, string pcharnm, string pcharunt, string pinreps, List<Double> ptpdepths)
        {
            id = pid;
            // An id of 0 means a new sample, and it gets a fresh id from the samples generator
            // before its records are read.
            if (id == 0)
            {
                id = App.db.GetId("samples", false, true);
            }
            link_testplace = plink_testplace;
            link_chartype = plink_chartype;
            nm = pnm;
            color = pcolor;
            charnm = pcharnm;
            charunt = pcharunt;     
            inreps = pinreps;


            // The records are loaded in depth order, and each one snaps its depth to the nearest
            // test depth as it is built.
            ResultData rd = App.db.OpenSQLP("select * from sampledata where link_samples = @p1 order by depth", new object[] { id }, false, true);
            recs = new List<SampleData>();
            // Assigned before the loop because each SampleData uses this list while its depth is
            // being set.
            tpdepths = ptpdepths;
            foreach (System.Data.DataRow r in rd.Data.Rows)
            {
                recs.Add(new SampleData(Convert.ToInt32(r["id"]), Convert.ToInt32(r["link_samples"]), Convert.ToDouble(r["depth"]), Convert.ToDouble(r["val"]), this.tpdepths));
            }
        }

        /// <summary>
        /// Сохранить образец в БД
        /// </summary>
        public void Save()
        {
            // The sample row is written outside the transaction below, so it stays saved even if
            // saving the records fails; that failure is rolled back and passed to the caller.
            App.db.ExecSQLP("update or insert into samples (id, link_testplaces, link_chartypes, nm, color, inrep) values (@p1, @p2, @p3, @p4, @p5, @p6)", new object[] { id, link_testplace, link_chartype, nm, color, inreps }, true, true);
            FirebirdSql.Data.FirebirdClient.FbCommand command = null;
            FirebirdSql.Data.FirebirdClient.FbTransaction myTran = null;
            bool committed = false;
            try
            {
                command = new FirebirdSql.Data.FirebirdClient.FbCommand("update or insert into sampledata (id, link_samples, depth, val) values(@p1, @p2, @p3, @p4)", App.db.conn.getConnection());
                // All records are written in one transaction, so a failure partway commits none of
                // them.
                myTran = App.db.conn.getConnection().BeginTransaction();
                command.Transaction = myTran;

                foreach (SampleData r in recs)
                {
                    command.Parameters.Clear();
                    command.Parameters.AddWithValue("@p1", r.id);
                    command.Parameters.AddWithValue("@p2", r.link_sample);
                    command.Parameters.AddWithValue("@p3", r.depth);
                    command.Parameters.AddWithValue("@p4", r.val);
                    Object o = command.ExecuteNonQuery();
                }
                myTran.Commit();
                committed = true;
            }
            catch (Exception ex)
            {
                if (myTran != null && !committed)
                {
                    try { myTran.Rollback(); } catch (Exception) { }
                }
                SYSTEM_Logging.ErrorLog(ex.Message);
                throw;
            }
            finally
            {
                if (command != null) command.Dispose();
                if (myTran != null) myTran.Dispose();
            }
        }
    }

    /// <summary>
    /// Класс записи образца
    /// </summary>
    public class SampleData
    {
        /// <summary>
        /// Идентификатор записи
        /// </summary>
        public int id { get; set; }
        /// <summary>
        /// Идентификатор образца
        /// </summary>
        public int link_sample { get; set; }
        /// <summary>
        /// Список глубин записей образца
        /// </summary>
        public List<double> depths { get; set; }
        /// <summary>
        /// Глубина
        /// </summary>
        public double dpth { get; set; }
        /// <summary>
        /// Глубина, которая привязывается к ближайшей найденной в образце глубине записей в испытании
        /// </summary>
        public double depth
        {
            get { return dpth; }
            set 
            {
                double ddd = value;
                // Starting distance; when no test depth lies closer than this, the given value is
                // kept as it is.
                double ddf = 10000000;
                // получить ближайшую глубину испытаний
                if (depths != null)
                {
                    // A null or empty list leaves the depth unchanged.
                    if (depths.Count > 0)
                    {
                        double d;
                        foreach (double k in depths)
                        {
                            d = k;
                            // A strict comparison means that on a tie the earlier depth in the
                            // list wins. Example: with depths 1.0, 2.0 and 3.0, a value of 2.4
                            // becomes 2.0 and 2.5 also stays 2.0.
                            if (Math.Abs(d - value) < ddf)
                            {
                                ddf = Math.Abs(d - value);
                                ddd = d;
                            }
                        }
                    }
                }
                dpth = ddd; 
            }
        }
        /// <summary>
        /// Характеристика
        /// </summary>
        public double val { get; set; }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="pid">Идентификатор записи образца</param>
        /// <param name="plink_sample">Идентификатор образца</param>
        /// <param name="pdepth">Глубина</param>
        /// <param name="pval">Характеристика</param>
        /// <param name="pdepths">Список глубин в образце</param>
        public SampleData(int pid, int plink_sample, double pdepth, double pval, List<double> pdepths)
        {
            id = pid;
            if (id == 0)
            {
                // An id of 0 means a new record, and it gets a fresh id from the sampledata
                // generator.
                id = App.db.GetId("sampledata", false, true);
            }
            link_sample = plink_sample;
            // Must be set before depth, because the depth setter reads this list to snap the
            // value.
            depths = pdepths;
            depth = pdepth;
            val = pval;
        }
    }
}
