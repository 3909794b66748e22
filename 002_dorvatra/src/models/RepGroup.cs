/*
 * Represents one report group, identified by id and mnemo. On construction it loads the test types
 * mapped to that mnemo and the group's report pages. Every construction issues two queries, so
 * loading many groups costs two round trips each. SaveReportPages writes back only each page's
 * checked flag, one page at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DBUtil;

namespace dorvatra.models
{
    public class RepGroup
    {
        /// <summary>
        /// Список типов испытаний
        /// </summary>
        public List<int> TestTypes;

        /// <summary>
        /// Список страниц отчета
        /// </summary>
        public List<RepPage> ReportPages { get; set; }

        /// <summary>
        /// Мнемо-код
        /// </summary>
        public string mnemo;

        /// <summary>
        /// Наименование
        /// </summary>
        public string nm
        {
            get
            {
                return App.Dict.GetValue(mnemo, "", false).ToString();
            }
        }

        /// <summary>
        /// Идентификатор в БД
        /// </summary>
        public int id;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="pid"></param>
        /// <param name="pmnemo"></param>
        public RepGroup(int pid, string pmnemo)
        {
            id = pid;
            mnemo = pmnemo;
            TestTypes = new List<int>();

            // TestTypes gets one entry per returned row, so any duplicate rows in the view become
            // duplicate entries.
            ResultData rd = App.db.OpenSQLP("select * from v_rpgtesttypes where mnemo = @p1", new object[] { mnemo }, false, true);
            foreach (System.Data.DataRow r in rd.Data.Rows)
            {
                TestTypes.Add(Convert.ToInt32(r["testtype"]));
            }

            ReportPages = new List<RepPage>();
            // Pages are read sorted by ord, and ReportPages keeps that order. The checked value
            // arrives as text and main as an integer; RepPage turns both into booleans.
            rd = App.db.OpenSQLP("select * from v_reportpages where rgmnemo = @p1 order by ord", new object[] { mnemo }, false, true);
            foreach (System.Data.DataRow r in rd.Data.Rows)
            {
                ReportPages.Add(new RepPage(Convert.ToInt32(r["id"]), r["mnemo"].ToString(), r["checked"].ToString(), Convert.ToInt32(r["main"])));
            }
        }

        /// <summary>
        /// Each page is saved through its own statement, and pages are saved in list order.
        /// </summary>
        public void SaveReportPages()
        {
            foreach(RepPage р in ReportPages)
            {
                р.Save();
            }
        }
    }
}
