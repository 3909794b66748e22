/*
 * Holds one temperature-stabilisation test stored in the temptests table, together with its time
 * series from temptestsdata. Select loads the header and the series, and it renames the series
 * columns so that index 0 is temperature, 1 is time and 2 is qc. GetTn, GetT and both ApproxyTn
 * overloads all depend on that order. GetTn picks a stabilised temperature into tn and then calls
 * ApproxyTn, which fits a and b by grid search. Save and insertTestData write the header back, and
 * insertTestData also writes every series row and then reloads through Select.
 */
using System;
using System.Collections.Generic;
using dorvatra;
using DBUtil;
using System.Data;
using MIConvexHull;
using dorvatra.forms;
using System.Linq;

namespace dorvatra.models
{
    public class TempStabTest
    {
        public int id { get; set; }
        public int link_tests { get; set; }
        public int testnum { get; set; }
        public double depth { get; set; }
        public double qcv { get; set; }
        public double qcs { get; set; }
        public double a { get; set; }
        public double b { get; set; }
        public double t { get; set; }
        public double tbf { get; set; }
        public double tn { get; set; }
        public double tn1 { get; set; }
        public double tn2 { get; set; }
        public double topdepth { get; set; }
        public double bottomdepth { get; set; }
        public FreezeType fsoiltype { get; set; }
        /// <summary>
        /// Starts as an empty ResultData, so the null check in GetTn passes unless something
        /// assigns null.
        /// </summary>
        public ResultData testData = new ResultData();
        /// <summary>
        /// Store the R2 of the latest fit, whether it came from the search overload or from the
        /// fixed-coefficient ApproxyTn.
        /// </summary>
        public double maxR2a;
        public double maxR2b;

        public DataTable FinalData;

        public TempStabTest()
        {
        }

        /// <summary>
        /// Takes a fresh id from the temptests sequence and links the test to the given test place;
        /// nothing is written until Save or insertTestData.
        /// </summary>
        public TempStabTest(int ptpid)
        {
            id = App.db.GetId("temptests", false, true);
            link_tests = ptpid;
        }

        /// <summary>
        /// When no row matches, only id changes and the other fields and testData keep their
        /// earlier values.
        /// </summary>
        public void Select(int pid)
        {
            id = pid;

            string sql = "select * from temptests where id = @p1";

            string[] parameter = new string[] { id.ToString() };

            ResultData TTData = App.db.OpenSQLP(sql, parameter, false, true);

            foreach (DataRow row in TTData.Data.Rows)
            {
                link_tests = DBUtil.Helper.getInt(row["link_tests"].ToString());
                testnum = DBUtil.Helper.getInt(row["testnum"].ToString());
                depth = DBUtil.Helper.getDbl(row["depth"].ToString());
                qcv = DBUtil.Helper.getDbl(row["qcv"].ToString());
                qcs = DBUtil.Helper.getDbl(row["qcs"].ToString());
                tn = DBUtil.Helper.getDbl(row["tn"].ToString());
                t = DBUtil.Helper.getDbl(row["t"].ToString()); 
                a = DBUtil.Helper.getDbl(row["a"].ToString());
                b = DBUtil.Helper.getDbl(row["b"].ToString());

                // The renamed display headers depend on the TEMP, TIME_SEC, QC order of this
                // select.
                testData = App.db.OpenSQLP("select TEMP, TIME_SEC, QC from temptestsdata where link_tests = @p1", new string[] { id.ToString() }, false, true);
                testData.Data.Columns[0].ColumnName = "T, °C";
                testData.Data.Columns[1].ColumnName = "t, с";
                testData.Data.Columns[2].ColumnName = "qc, МПа";
            }

        }

        public double GetTn()
        {
            double XRight = 0;
            double XRes = 0;

            if (testData != null)
            {
                // Takes qcv from the qc column of the first series row.
                qcv = Convert.ToDouble(testData.Data.Rows[0].ItemArray[2]);

                int j = 0;

                for (int i = 2; i < testData.Data.Rows.Count; i++)
                {
                    // Checks only every 180th row index (180, 360, …). At each check, time and qc
                    // are recorded, and the temperature is compared with the value two rows
                    // earlier.
                    if (i - j == 180)
                    {
                        j = i;

                        t = Convert.ToDouble(testData.Data.Rows[i].ItemArray[1]);

                        qcs = Convert.ToDouble(testData.Data.Rows[i].ItemArray[2]);

                        XRight = Convert.ToDouble(testData.Data.Rows[i - 2].ItemArray[0]);
                        XRes = Convert.ToDouble(testData.Data.Rows[i].ItemArray[0]);
                        // Stops once the temperature has changed by no more than 0.03 over those
                        // two rows. For example, 178 → -1.52 and 180 → -1.50 differ by 0.02, so
                        // the scan ends at row 180.
                        if (Math.Abs(XRes - XRight) <= 0.03)
                            break;
                    }
                }
                // With fewer than 181 rows no check happens, so XRes stays 0 and tn becomes 0.
                tn = XRes;

                ApproxyTn();
            }
            else
                return 0;

            return XRes;
        }

        /// <summary>
        /// Turns tproc from a percentage of the time range into a time value. For example, times
        /// from 0 to 600 with tproc 50 give 300. That value goes to HorizontalMove.GetLinearInter
        /// together with the times and temperatures of rows 1 and last.
        /// </summary>
        public double GetT(double tproc, double u0)
        {
            double res = 0;

            DataTable tdt = new DataTable();
            // The u0 row is prepended to a copy, so testData itself is unchanged. Only its time
            // cell is set, which widens the time range. Index 1 then still refers to the original
            // first data row.
            if (u0 > 0)
            {
                tdt = testData.Data.Copy();
                DataRow toDelete = tdt.NewRow();
                toDelete[1] = u0;
                tdt.Rows.InsertAt(toDelete, 0);
            }

            double[] tdbl = new double[tdt.Rows.Count];
            for (int i = 0; i < tdt.Rows.Count; i++)
            {
                tdbl[i] = Convert.ToDouble(tdt.Rows[i].ItemArray[1]);
            }
            tproc = (tdbl.Max() - tdbl.Min()) * tproc / 100;

            res = HorizontalMove.GetLinearInter(Convert.ToDouble(tdt.Rows[1].ItemArray[1]), tproc, Convert.ToDouble(tdt.Rows[tdt.Rows.Count - 1].ItemArray[1]), Convert.ToDouble(tdt.Rows[1].ItemArray[0]), Convert.ToDouble(tdt.Rows[tdt.Rows.Count - 1].ItemArray[0]));
            return res;
        }

        public void ApproxyTn()
        {
            // Local arrays t and u shadow the property t; the property is not touched here.
            double[] t = new double[testData.Data.Rows.Count];
            double[] u = new double[testData.Data.Rows.Count];
            double[] ut = new double[testData.Data.Rows.Count];
            double[] eu2 = new double[testData.Data.Rows.Count];

            double u2;

            double tua = 0;
            double tub = 0;

            maxR2a = 0;
            maxR2b = 0;

            for (int i = 0; i < testData.Data.Rows.Count; i++)
            {
                t[i] = Convert.ToDouble(testData.Data.Rows[i].ItemArray[1]);
                u[i] = Convert.ToDouble(testData.Data.Rows[i].ItemArray[0]);
            }

            // Tries a from 100 down to 0 in steps of 0.01 for the model tn + a/time. Because the
            // comparison is strict, a tie keeps the larger a.
            for (double i = 100; i >= 0; i -= 0.01)
            {
                for (int j = 0; j < t.Count(); j++)
                {
                    ut[j] = tn + (i / t[j]);
                }

                u2 = Helper.R2(u, u, ut);
                // maxR2a and maxR2b are reset at the start of each call, so each search starts
                // fresh.
                if (u2 > maxR2a)
                {
                    maxR2a = u2;
                    tua = i;
                }
            }

            // Tries b from -100 up to 0 in steps of 0.01 for the model tn·exp(b/time). A tie keeps
            // the more negative b.
            for (double i = -100; i <= 0; i += 0.01)
            {
                for (int j = 0; j < t.Count(); j++)
                {
                    eu2[j] = tn * Math.Exp(i / t[j]);
                }
                u2 = Helper.R2(u, u, eu2);
                if (u2 > maxR2b)
                {
                    maxR2b = u2;
                    tub = i;
                }
            }

            a = Math.Round(tua, 2);
            b = Math.Round(tub, 2);
        }

        /// <summary>
        /// The parameter shadows the tbf property. For example, with tbf -0.2, a tn of 0 gives
        /// "Талый", -0.1 or -0.2 gives "Охлаждённый" and -0.5 gives "Мёрзлый". The empty string is
        /// reached only when tn or tbf is NaN.
        /// </summary>
        public string UpdateFreezeType(double tbf)
        {
            if (tn >= 0)
                return "Талый";
            else if (tn < 0 && tn >= tbf)
                return "Охлаждённый";
            else if (tn <= tbf)
                return "Мёрзлый";
            return "";
        }

        /// <summary>
        /// Scores the given coefficients without searching. The parameters shadow the a and b
        /// properties, so only maxR2a and maxR2b change.
        /// </summary>
        public void ApproxyTn(double a, double b)
        {
            double[] t = new double[testData.Data.Rows.Count];
            double[] u = new double[testData.Data.Rows.Count];
            double[] ut = new double[testData.Data.Rows.Count];
            double[] eu2 = new double[testData.Data.Rows.Count];


            for (int i = 0; i < testData.Data.Rows.Count; i++)
            {
                t[i] = Convert.ToDouble(testData.Data.Rows[i].ItemArray[1]);
                u[i] = Convert.ToDouble(testData.Data.Rows[i].ItemArray[0]);
            }

            for (int j = 0; j < t.Count(); j++)
            {
                ut[j] = tn + (a / t[j]);
            }

            maxR2a = Helper.R2(u, u, ut);

            for (int j = 0; j < t.Count(); j++)
            {
                eu2[j] = tn * Math.Exp(b / t[j]);
            }
            maxR2b = Helper.R2(u, u, eu2);
        }

        /// <summary>
        /// When the place has no tests, returns one new unsaved test with a fresh id; otherwise it
        /// runs a separate Select for each stored row.
        /// </summary>
        public static List<TempStabTest> getByTestPlace(int pidTestPlace)
        {
            List<TempStabTest> res = new List<TempStabTest>();

            ResultData tsData = App.db.OpenSQLP("select * from TEMPTESTS where LINK_TESTS =  @p1", new string[] { pidTestPlace.ToString() }, false, true);

            if (tsData.Data.Rows.Count == 0)
            {
                TempStabTest ts = new TempStabTest(pidTestPlace);
                res.Add(ts);
            }
            else
            {
                foreach (DataRow row in tsData.Data.Rows)
                {
                    TempStabTest ts = new TempStabTest();
                    ts.Select(Int32.Parse(row["id"].ToString()));
                    res.Add(ts);
                }
            }
            return res;
        }

        /// <summary>
        /// Upserts the header by id. Only the listed columns are stored, so tbf, tn1, tn2,
        /// topdepth, bottomdepth and fsoiltype are not persisted here.
        /// </summary>
        public void Save()
        {
            App.db.ExecSQLP("update or insert into temptests (link_tests, testnum, depth, qcv, qcs, tn, t, a, b, id) values (@p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10)", 
                new object[] { link_tests, testnum, depth, qcv, qcs, tn, t, a, b, id }, true, true);
        }

        public void ImportData(string fn, TestPlace tp)
        {
            ImportTempData_Form itdf = new ImportTempData_Form(fn, tp, this);
            itdf.ShowDialog();
        }

        /// <summary>
        /// Expects the incoming table in the order time, temperature, qc, which differs from
        /// testData's order. Rows follow the DefaultView's current sort and filter, and each row
        /// gets its own id. The final Select refreshes testData from the database.
        /// </summary>
        public void insertTestData(DataTable dt)
        {
            App.db.ExecSQLP("insert into temptests (id, link_tests,testnum,depth,qcv,qcs,tn,t,a,b) values (@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8,@p9,@p10)", 
                new object[] { id, link_tests, testnum, depth, qcv, qcs, tn, t, a, b }, true, true);

            foreach (DataRowView row in dt.DefaultView)
            {
                int tmpid = App.db.GetId("temptestsdata", true, true);
                App.db.ExecSQLP("insert into temptestsdata (id,temp,time_sec,qc,link_tests) values (@p1, @p2, @p3, @p4,@p5)",
                    new object[] { tmpid, Helper.getDbl(row[1].ToString()), Helper.getDbl(row[0].ToString()), Helper.getDbl(row[2].ToString()), id }, true, true);
            }

            Select(id);
        }

        /// <summary>
        /// Upserts one series point under the given id and links it to this test.
        /// </summary>
        public void saveTestData(int pid, double ptemp, double ptime_sec, double pqc)
        {
            App.db.ExecSQLP("update or insert into temptestsdata (id, temp, time_sec, qc, link_tests) values (@p1, @p2, @p3, @p4, @p5)",
                new object[] { pid, ptemp, ptime_sec, pqc, id }, true, true);
        }

        /// <summary>
        /// Returns the ratio of the same quadratic in |temp| and |tn|, which equals 1 when temp
        /// equals tn. For example, temp -1 and tn -2 give 18.58 / 19.23 ≈ 0.966.
        /// </summary>
        public static double GetKqT(double temp, double tn)
        {
            return (0.91 + 26.18 * Math.Abs(temp) - 8.51 * Math.Pow(temp, 2)) / (0.91 + 26.18 * Math.Abs(tn) - 8.51 * Math.Pow(tn, 2));
        }

    }

    /// <summary>
    /// Pairs a FreezeTypeName value with its mnemonic string.
    /// </summary>
    public class FreezeType
    {
        public FreezeTypeName Type;
        public string Mnemo;

        public FreezeType(FreezeTypeName pft, string pmnemo)
        {
            Type = pft;
            Mnemo = pmnemo;
        }
    }
}
