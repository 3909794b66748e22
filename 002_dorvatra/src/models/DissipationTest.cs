/*
 * Holds one dissipation test, its T/U readings and depth-averaged results. A test is either
 * created fresh for a test place (new id, linked to that place's first test) or loaded by Select,
 * which also reads its T,U points into testData. GetT reads testData to turn a percentage of
 * pressure drop into a time. insertTestData writes the test and its points and then reloads
 * through Select. GetAvgVals with GetAvgLayer reduces a depth table into fixed-step layer averages
 * kept in FinalData.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using DBUtil;
using dorvatra.forms;

namespace dorvatra.models
{
    public class DissipationTest
    {

        public int id { get; set; }
        public int link_tests { get; set; }
        public int testnum { get; set; }
        public double depth { get; set; }
        /// <summary>
        /// Filled by Select from the T,U query, so column 0 is T and column 1 is U.
        /// </summary>
        public ResultData testData = new ResultData();

        public DissipationTest()
        {

        }

        /// <summary>
        /// Output of GetAvgVals: one row per depth layer that had readings, minus the first layer.
        /// </summary>
        public DataTable FinalData;

        /// <summary>
        /// Creates a new test with a fresh id for the test of test place ptpid; nothing is written
        /// until Save or insertTestData.
        /// </summary>
        public DissipationTest(int ptpid)
        {
            id = App.db.GetId("dissipationtests");
            // Takes the first test found for the place, so a place with several tests links to
            // just one of them.
            link_tests = DBUtil.Helper.getInt(App.db.GetOneIdP("select first 1 id from tests where link_testplaces = @p1", new object[] { ptpid }));
        }


        public void Select(int pid)
        {
            id = pid;
            ResultData rd = App.db.OpenSQLP("select * from dissipationtests where id = @p1", new string[] { id.ToString() });
            // If no row matches, only id changes and the other fields and testData keep their
            // earlier values.
            foreach (DataRow dr in rd.Data.Rows)
            {
                link_tests = DBUtil.Helper.getInt(dr["link_tests"].ToString());
                testnum = DBUtil.Helper.getInt(dr["testnum"].ToString());
                depth = DBUtil.Helper.getDbl(dr["depth"].ToString());
                testData = App.db.OpenSQLP("select T,U from dissipationtestdata where link_dissipationtests = @p1", new string[] { id.ToString() });
            }

        }

        public double GetT(double tproc, double u0)
        {
            DataTable td = new DataTable();
            // A non-negative u0 is prepended as the starting U value; the copy leaves testData
            // unchanged.
            if (u0 >= 0)
            {
                td = testData.Data.Copy();
                DataRow r = td.NewRow();
                r[1] = u0;
                td.Rows.InsertAt(r, 0);
            }

            var enabledVals = new double[td.Rows.Count];
            for (int i = 0; i < td.Rows.Count; i++)
            {
                enabledVals[i] = Convert.ToDouble(td.Rows[i].ItemArray[1]);
            }

            // Percent becomes a pressure level: range 200..50 with tproc 50 gives
            // 200 - (200-50)*50/100 = 125.
            tproc = enabledVals.Max() - (enabledVals.Max() - enabledVals.Min()) * tproc / 100.0;
            // Passes U and T from row 1 and from the last row, with the computed level between
            // them, to HorizontalMove.GetLinearInter; row 0, which holds u0 when one was inserted,
            // is not used as an endpoint.
            double Res = HorizontalMove.GetLinearInter(Convert.ToDouble(td.Rows[1].ItemArray[1]), tproc, Convert.ToDouble(td.Rows[td.Rows.Count - 1].ItemArray[1]), Convert.ToDouble(td.Rows[1].ItemArray[0]), Convert.ToDouble(td.Rows[td.Rows.Count - 1].ItemArray[0]));
            return Res;
        }

        public static List<DissipationTest> getByTestPlace(int pidTestPlace)
        {

            List<DissipationTest> res = new List<DissipationTest>();
            ResultData rd = App.db.OpenSQLP("select * from DISSIPATIONTESTS where LINK_TESTS in (select id from tests where link_testplaces = @p1)", new string[] { pidTestPlace.ToString() });
            // With no stored tests, the list holds one unsaved test with a fresh id, so callers
            // always get at least one entry.
            if (rd.Data.Rows.Count == 0)
            {
                DissipationTest dst = new DissipationTest(pidTestPlace);
                res.Add(dst);

            }
            else
            {
                foreach (DataRow dr in rd.Data.Rows)
                {
                    DissipationTest dst = new DissipationTest();
                    dst.Select(int.Parse(dr["id"].ToString()));
                    res.Add(dst);
                }
            }
            return res;
        }

        public void Save()
        {
            App.db.ExecSQLP("update or insert into dissipationtests (link_tests, testnum, depth, id) values (@p1, @p2, @p3, @p4)", new Object[] { link_tests, testnum, depth, id });
        }

        public void ImportData(String fn, TestPlace tp)
        {
            ImportDissipationData_Form idd_form = new ImportDissipationData_Form(fn, tp, this);
            idd_form.ShowDialog();
        }

        /// <summary>
        /// The input table has U in column 0 and T in column 1, the reverse of testData. Rows are
        /// read through DefaultView, so any sort or filter on it applies.
        /// </summary>
        public void insertTestData(DataTable dt)
        {
            App.db.ExecSQLP("insert into dissipationtests (id, link_tests,testnum,depth) values (@p1, @p2,@p3,@p4)", new object[] { id, link_tests, testnum, depth }, true, true);
            foreach (DataRowView dr in dt.DefaultView)
            {
                int idtd = App.db.GetId("dissipationtestdata", true, true);
                App.db.ExecSQLP("insert into dissipationtestdata (id,t,u,link_dissipationtests) values (@p1, @p2, @p3, @p4)", 
                    new Object[] { idtd, DBUtil.Helper.getDbl(dr[1].ToString()), DBUtil.Helper.getDbl(dr[0].ToString()), id},true,true);
            }
            // Reloads the test so testData holds the points just inserted.
            this.Select(id);
        }

        public void saveTestData(int pid, double pt, double pu)
        {
            // Upserts a single point by its id under this test.
            App.db.ExecSQLP("update or insert into dissipationtestdata (id,t,u,link_dissipationtests) values (@p1, @p2, @p3, @p4)", new Object[] { pid, pt, pu, id }, true, true);
        }

        public void GetAvgVals(double DepthStep, DataTable dt)
        {
            double minDepth = 0;
            // The first layer is centred on DepthStep but spans 0 to 1.5 steps. With step 0.5, the
            // first window is 0..0.75 and the next is centred on 1.0 and spans 0.75..1.25.
            double maxDepth = Math.Round(DepthStep * 1.5, 3);
            double Depth = DepthStep;
            double maxTestDepth = 0;
            foreach (DataRow dr in dt.Rows)
            {
                if (Convert.ToDouble(dr[1]) > maxTestDepth)
                    maxTestDepth = Convert.ToDouble(dr[1]);
            }
            DataTable newdt = dt.Clone();
            // Layers continue while the centre depth is at most the deepest reading. Both window
            // edges are inclusive, so a reading exactly on a boundary counts in two layers.
            while (Depth <= maxTestDepth)
            {
                DataRow r;
                if (this.GetAvgLayer(Depth, minDepth, maxDepth, out r, dt, newdt) > 0)
                    newdt.Rows.Add(r);
                Depth = Math.Round(Depth + DepthStep, 3);
                minDepth = Math.Round(Depth - DepthStep / 2, 3);
                maxDepth = Math.Round(Depth + DepthStep / 2, 3);
            }
            // The first averaged row is dropped from the result.
            newdt.Rows.RemoveAt(0);
            this.FinalData = newdt.Copy();
        }

        /// <summary>
        /// Averages column 2 over rows whose column 1 depth lies in [minDepth, maxDepth] and
        /// returns the match count. The row is filled with (0, Depth, average rounded to 2 places)
        /// only when the count is above zero; the caller adds it only then.
        /// </summary>
        public int GetAvgLayer(double Depth, double minDepth, double maxDepth, out DataRow r, DataTable dt, DataTable dt1)
        {
            int count = 0;
            double totVal = 0;

            foreach (DataRow dr in dt.Rows)
            {
                if (Convert.ToDouble(dr[1]) <= maxDepth && Convert.ToDouble(dr[1]) >= minDepth)
                {
                    count++;
                    totVal = totVal + Convert.ToDouble(dr[2]);
                }
            }
            r = dt1.NewRow();
            if (count > 0)
            {
                r[0] = 0;
                r[1] = Depth;
                r[2] = Math.Round(totVal / count, 2);
            }
            return count;
        }
    }
}
