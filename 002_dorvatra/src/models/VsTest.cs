/*
 * Loads, creates and saves test rows in the vstests table and their measurement rows in vstestdata
 * through App.db. getByTestPlace gives the tests of a test place, or a single new unsaved one when
 * there are none. Select reads one test and its measurements into testData. GetAvgVals averages a
 * measurement table over depth windows into FinalData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DBUtil;
using System.Data;
using dorvatra.forms;


namespace dorvatra.models
{
    public class VsTest
    {
        /// <summary>
        /// Set only by GetAvgVals, as a copy of its averaged table.
        /// </summary>
        public DataTable FinalData;
        public int id { get; set; }
        public int link_tests { get; set; }
        public int testnum { get; set; }
        public double depth { get; set; }
        public double distance { get; set; }
        public double time { get; set; }
        public double Vs { get; set; }
        public ResultData testData = new ResultData();

        public VsTest() { }

        /// <summary>
        /// Nothing is written to the database here; the test is stored later by Save or
        /// insertTestData.
        /// </summary>
        public VsTest(int ptpid) // конструктор для добавления
        {
            id = App.db.GetId("vstests", false, true); // id нового теста
            link_tests = Helper.getInt(App.db.GetOneIdP("select first 1 id from tests where link_testplaces = @p1", new object[] { ptpid })); // добавл€ем id испытани€, чтобы записать тест именно сюда
        }

        /// <summary>
        /// Each matching row overwrites the fields; distance is not read, and with no matching row
        /// the fields keep their values.
        /// </summary>
        public void Select(int pid)
        {
            // конструктор дл€ редактировани€. «аполн€ем его данными
            id = pid;
            ResultData dsr = App.db.OpenSQLP("select * from vstests where id = @p1", new string[] { id.ToString() }, false, true);
            foreach (DataRow r in dsr.Data.Rows)
            {
                link_tests = Helper.getInt(r["link_tests"].ToString());
                testnum = Helper.getInt(r["testnum"].ToString());
                depth = Helper.getDbl(r["depth"].ToString());
                Vs = Helper.getDbl(r["vs"].ToString());
                time = Helper.getDbl(r["timevs"].ToString());
                // Loads columns A and t of the measurements, in that order.
                testData = App.db.OpenSQLP("select A,t from vstestdata where link_vstests = @p1", new string[] { id.ToString() }, false, true);
            }
        }

        /// <summary>
        /// Besides the list query, each found test costs two more queries through Select.
        /// </summary>
        public static List<VsTest> getByTestPlace(int pidTestPlace)
        {
            List<VsTest> lti = new List<VsTest>(); // создаем лист типа VsTest
            ResultData dsr = App.db.OpenSQLP("select * from VSTESTS where LINK_TESTS in (select id from tests where link_testplaces = @p1)", new string[] { pidTestPlace.ToString() }, false, true);
            if (dsr.Data.Rows.Count == 0) // если в результирующей таблице нет записей, то ...
            {
                // просто создаем новый тест
                VsTest vsnew = new VsTest(pidTestPlace);
                lti.Add(vsnew);
            }
            else
            {
                foreach (DataRow r in dsr.Data.Rows)
                {
                    // побежали по всем найденным в БД результатам тестов
                    // создаем экземпл€р VsTest и добавл€ем его в Ћист
                    VsTest vs = new VsTest();
                    vs.Select(int.Parse(r["id"].ToString()));
                    lti.Add(vs);
                }
            }
            return lti;
        }

        /// <summary>
        /// distance is not among the written columns.
        /// </summary>
        public void Save()//сохранение результата
        {
            App.db.ExecSQLP("update or insert into vstests (link_tests, testnum, depth, vs, timevs, id) values (@p1, @p2, @p3, @p4, @p5, @p6)",
                new object[] { link_tests, testnum, depth, Vs, time, id }, true, true); //like replace ;-)
        }

        /// <summary>
        /// Opens the import form modally with this test and returns only once it is closed.
        /// </summary>
        public void ImportData(string fn, TestPlace tp)
        {
            forms.ImportVsData_Form test = new forms.ImportVsData_Form(fn, tp,this);
            test.ShowDialog();
        }

        /// <summary>
        /// Writes the test row with testnum 0 by plain insert, so id must not exist yet, then one
        /// vstestdata row per visible row of dt's default view.
        /// </summary>
        public void insertTestData(DataTable dt)
        {
            App.db.ExecSQLP("insert into vstests (id, link_tests,testnum,depth,vs, timevs) values (@p1, @p2,@p3,@p4,@p5,@p6)",
                new object[] { id, link_tests, 0, depth, Vs, time }, true, true);
            foreach (DataRowView row in dt.DefaultView)
            {
                int i = App.db.GetId("vstestdata", true, true);
                // Column 1 of dt goes to a and column 0 to t.
                App.db.ExecSQLP("insert into vstestdata (id,a,t,link_vstests) values (@p1, @p2, @p3, @p4)",
                    new object[] { i, Helper.getDbl(row[1].ToString()), Helper.getDbl(row[0].ToString()), id }, true, true);
            }
            // Reloads so testData holds what was just stored.
            Select(id);
        }
        /// <summary>
        /// pt is stored in column a and pu in column t, under row id pid.
        /// </summary>
        public void saveTestData(int pid, double pt, double pu)
        {
            App.db.ExecSQLP("update or insert into vstestdata (id,a,t,link_vstests) values (@p1, @p2, @p3, @p4)",
                new object[] { pid, pt, pu, id }, true, true);
        }
        /// <summary>
        /// Averages column 2 over windows of column-1 depths. With DepthStep 0.5 and deepest 1.2,
        /// windows are [0,0.75] at 0.5 and [0.75,1.25] at 1.0, then depth 1.5 stops the loop. The
        /// first window is wider, and values on shared bounds count in both windows.
        /// </summary>
        public void GetAvgVals(double DepthStep, DataTable dt)
        {
            double minDepth, maxDepth;
            double depth;
            minDepth = 0;
            maxDepth = Math.Round(DepthStep * 1.5, 3);
            depth = DepthStep;
            double Maxdepth = 0;
            // Starts from 0, so with no positive depth the loop below does not run.
            foreach (DataRow r in dt.Rows)
            {
                if (Convert.ToDouble(r[1]) > Maxdepth)
                {
                    Maxdepth = Convert.ToDouble(r[1]);
                }

            }
         
            DataTable finaldt = dt.Clone();
            DataRow finalRow;

            // DepthStep must be positive; at zero the depth never advances past Maxdepth.
            while (depth <= Maxdepth)
            {

                if (GetAvgLayer(depth, minDepth, maxDepth, out finalRow, dt, finaldt) > 0) { finaldt.Rows.Add(finalRow); }
                depth = Math.Round(depth + DepthStep, 3);
                // Rounding to three decimals keeps repeated addition from drifting off window
                // bounds.
                minDepth = Math.Round(depth - DepthStep / 2, 3);
                maxDepth = Math.Round(depth + DepthStep / 2, 3);
            }
            //удл€ем первый элемент, т. к. это времЄ
            if (finaldt.Rows.Count > 0) finaldt.Rows.RemoveAt(0);
            FinalData = finaldt.Copy();
        }
        /// <summary>
        /// Counts rows whose column 1 lies within [minDepth, maxDepth], both ends inclusive, and
        /// averages their column 2. E.g. t values 10 and 12 give i=2 and r[2]=11.
        /// </summary>
        public int GetAvgLayer(double Depth, double minDepth, double maxDepth, out DataRow r, DataTable dt, DataTable dt1)
        {
            int i = 0;
            double deltaT = 0;
            foreach (DataRow d in dt.Rows)
            {
                if (Convert.ToDouble(d[1]) <= maxDepth && Convert.ToDouble(d[1]) >= minDepth)
                {
                    i++;
                    deltaT = deltaT + Convert.ToDouble(d[2]);
                }
            }
            // The row takes dt1's schema but is not added; the caller adds it only when the count
            // is above zero, and when no row matches it stays unfilled.
            r = dt1.NewRow();
            if (i > 0)
            {
                r[0] = 0;
                r[1] = Depth;
                r[2] = Math.Round(deltaT / i, 2);
            }

            return i;
        }


    }
}
