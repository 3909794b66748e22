/*
 * Reads, writes and imports stamp test records in stamptests, along with their press/deformation
 * readings in stamptestdata, through App.db, and averages readings into depth bands. getByTest
 * returns the stored tests of a test record, or one new, unsaved test when none exist. Select
 * fills the fields and testData from the database. insertTestData writes the header and every
 * reading, then reloads through Select. GetAvgVals walks depth bands of width DepthStep, calling
 * GetAvgLayer for each, and stores the averaged rows in FinalData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DBUtil;
using System.Data;
using System.Windows;



namespace dorvatra.models
{
    public class StampTest
    {
        public int id { get; set; }

        public int link_tests { get; set; }

        public int testnum { get; set; }

        public double? depth { get; set; }

        public double E { get; set; }

        public double p2 { get; set; }

        public double s2 { get; set; }

        public ResultData testData = new ResultData();

        public DataTable FinalData;

        public StampTest()
        {
        }

        public StampTest(int plink_tests)
        {
            // A fresh id is taken here, but nothing is written until Save or insertTestData is
            // called.
            id = App.db.GetId("stamptests", false, true);
            link_tests = plink_tests;
        }

        public void Select(int pid)
        {
            id = pid;

            ResultData tbl = App.db.OpenSQLP("select * from stamptests where id = @p1", new string[1] { id.ToString() }, false, true);

            // Each matched row overwrites the fields and re-reads testData; when no row matches,
            // all fields, including testData, keep their previous values.
            foreach (DataRow row in tbl.Data.Rows)
            {
                link_tests = Helper.getInt(row["link_tests"].ToString());
                depth = Helper.getDbl(row["depth"].ToString());
                E = Helper.getDbl(row["e"].ToString());
                p2 = Helper.getDbl(row["p2"].ToString());
                s2 = Helper.getDbl(row["s2"].ToString());

                testData = App.db.OpenSQLP("select press, deformation from stamptestdata where link_stamptests = @p1", new string[1] { id.ToString() }, false, true);
            }
        }

        public static List<StampTest> getByTest(int pidTest)
        {
            List<StampTest> stList = new List<StampTest>();

            ResultData tbl = App.db.OpenSQLP("select * from STAMPTESTS where LINK_TESTS =  @p1", new string[1] { pidTest.ToString() }, false, true);

            // Both branches add at least one entry, so callers never receive an empty list.
            if (tbl.Data.Rows.Count == 0)
            {

                StampTest iST = new StampTest(pidTest);
                stList.Add(iST);
            }
            else
            {
                foreach (DataRow row in tbl.Data.Rows)
                {
                    // The constructor takes a new id from App.db.GetId, which Select then replaces
                    // with the stored one.
                    StampTest iST = new StampTest(pidTest);
                    iST.Select(Int32.Parse(row["id"].ToString()));
                    stList.Add(iST);
                }
            }
            
            return stList;
        }

        public void Save()
        {                        
            // A single "update or insert" statement writes either a new or an existing test.
            App.db.ExecSQLP("update or insert into stamptests (link_tests, depth, e, s2, p2, id) values (@p1, @p2, @p3, @p4, @p5, @p6)", new object[] { link_tests, depth, E, s2, p2, id }, true, true);
        }

        public void ImportData(string fn, TestPlace tp)
        {
            dorvatra.forms.ImportStampData_Form isfrm = new dorvatra.forms.ImportStampData_Form(fn, tp, this);
            isfrm.ShowDialog();
        }

        public void insertTestData(DataTable dt)
        {
            // The header uses a plain insert, so this id must not be stored yet. Each row of dt's
            // default view (column 0 press, column 1 deformation) gets its own id. The closing
            // Select reloads the fields and testData from what was written.
            App.db.ExecSQLP("insert into stamptests (id,link_tests,depth,e,s2,p2) values (@p1,@p2,@p3,@p4,@p5,@p6)", new object[] { id, link_tests, depth, E, s2, p2 }, true, true);
            foreach (DataRowView dr in dt.DefaultView)
            {
                int i_stampdata = App.db.GetId("stamptestdata", true, true);

                App.db.ExecSQLP("insert into stamptestdata (id, press, deformation, link_stamptests) values (@p1, @p2, @p3, @p4)", new object[] { i_stampdata, Helper.getDbl(dr[0].ToString()), Helper.getDbl(dr[1].ToString()), id }, true, true);
            }
            
            this.Select(id);
        }

        public void saveTestData(int pid, double ppress, double pdeformation)
        {
            App.db.ExecSQLP("update or insert into stamptestdata (id,press,deformation,link_stamptests) values (@p1, @p2, @p3, @p4)", new object[] { pid, ppress, pdeformation, id }, true, true);
        }

        public void GetAvgVals(double DepthStep, DataTable dt)
        {
            double minDepth = 0;
            // The first band is wider, [0, 1.5·step]. Later bands are centred on each multiple of
            // the step, and both ends are inclusive. With step 0.5 and a deepest reading of 1.6,
            // the bands are [0, 0.75] at 0.5, [0.75, 1.25] at 1.0 and [1.25, 1.75] at 1.5, and the
            // next depth, 2.0, stops the loop.
            double maxDepth = Math.Round(DepthStep * 1.5, 3);
            double Depth = DepthStep;
            double MaxDepth = 0;
            
            foreach (DataRow r in dt.Rows)
            {
                // Column 1 holds the depth. MaxDepth stays 0 for an empty table, so no band is
                // built.
                if (Convert.ToDouble(r[1]) > MaxDepth) MaxDepth = Convert.ToDouble(r[1]);
            }

            // Clone copies only the columns, so tdt starts empty with the same layout as dt.
            DataTable tdt = dt.Clone();
            DataRow newr;

            while (Depth <= MaxDepth)
            {
                if (GetAvgLayer(Depth, minDepth, maxDepth, out newr, dt, tdt) > 0)
                {
                    tdt.Rows.Add(newr);
                }

                // Rounding to 3 decimals stops repeated additions of the step from drifting in
                // floating point.
                Depth = Math.Round(Depth + DepthStep, 3);
                minDepth = Math.Round(Depth - DepthStep / 2, 3);
                maxDepth = Math.Round(Depth + DepthStep / 2, 3);
            }

            // Drops the first averaged row, if any band had readings.
            if (tdt.Rows.Count > 0) tdt.Rows.RemoveAt(0);

            FinalData = tdt.Copy();
           
        }

        /// <summary>
        /// Counts the readings whose column 1 lies in [minDepth, maxDepth] and averages their
        /// column 2, rounded to 2 decimals. The row is created from dt1 but never added, and it is
        /// filled only when something matched; the returned count tells the caller whether to add
        /// it.
        /// </summary>
        public int GetAvgLayer(double Depth, double minDepth, double maxDepth, out DataRow r, DataTable dt, DataTable dt1)
        {
            var p = 0;
            double total = 0;
            foreach (DataRow r1 in dt.Rows)
            { 
                if (Convert.ToDouble(r1[1]) <= maxDepth && Convert.ToDouble(r1[1]) >= minDepth)
                {
                    p++;
                    total += Convert.ToDouble(r1[2]);
                }
            }

            r = dt1.NewRow();
            if (p > 0)
            {
                r[0] = 0;
                r[1] = Depth;
                r[2] = (Math.Round(total / p, 2));
            }
            return p;
        }
    }
}
