using System;
using System.Collections.Generic;
using System.Linq;
using DBUtil;

namespace dorvatra.models
{
    #region Классы набора отчетов
    /// <summary>
    /// Класс параметров, определяемые при формировании набора отчетов
    /// </summary>
    public class RepSettings
    {
        /// <summary>
        /// Идентификатор набора отчетов
        /// </summary>
        public int repbldid { get; set; }

        /// <summary>
        /// Типа наборов отчетов
        /// </summary>
        public int testtype { get; set; }

        /// <summary>
        /// Флаг переасчета характеристик включить/выключить
        /// </summary>
        public Boolean recalcchars { get; set; }

        /// <summary>
        /// Флаг переасчета осадок включить/выключить
        /// </summary>
        public Boolean recalcsettlements { get; set; }

        /// <summary>
        /// Список групп отчетов
        /// </summary>
        public List<RepGroup> ReportGroups;

        /// <summary>
        /// Коструктор
        /// </summary>
        /// <param name="prepbldid">Идентификатор набора отчетов</param>
        public RepSettings(int prepbldid)
        {
            // Groups are loaded right away, so constructing this object queries the database once
            // per group.
            repbldid = prepbldid;
            LoadReportGroups();
        }

        /// <summary>
        /// Загрузка списка групп отчетов
        /// </summary>
        private void LoadReportGroups()
        {
            // Reuses the existing list so anything holding a reference to it sees the reload.
            if (ReportGroups == null)
            {
                ReportGroups = new List<RepGroup>();
            }
            ReportGroups.Clear();
            // Groups come back in their stored ord order.
            ResultData rd = App.db.OpenSQLP("select id, mnemo from report_groups order by ord", null, false, true);
            foreach (System.Data.DataRow r in rd.Data.Rows)
            {
                ReportGroups.Add(new RepGroup(Convert.ToInt32(r["id"]), r["mnemo"].ToString()));
            }
        }

        /// <summary>
        /// Сохранить группы отчетов
        /// </summary>
        public void SaveReportGroups()
        {
            foreach (RepGroup r in ReportGroups)
            {
                r.SaveReportPages();
            }
        }

        /// <summary>
        /// Проверить страницу отчета по мнемо-коду страницы отчетаю
        /// </summary>
        /// <param name="mnemo"></param>
        /// <param name="ptesttypes">Список типов испытаний, которые будут включены в набор отчетов если отчет включен в набор</param>
        /// <returns></returns>
        public Boolean IsPageChecked(string mnemo, out List<int> ptesttypes)
        {
            Boolean res = false;
            List<int> l = new List<int>();
            l.Clear();

            foreach (RepGroup r in ReportGroups)
            {
                foreach (RepPage p in r.ReportPages)
                {
                    // Unchecked occurrences add nothing, so the result is false with an empty list
                    // when no group has the page checked.
                    if (p.mnemo == mnemo && p.chkd == true)
                    {
                        res = p.chkd;
                        foreach (int e in r.TestTypes)
                        {
                            l.Add(e);
                        }
                    }
                }
            }

            ptesttypes = l;
            return res;
        }

        /// <summary>
        /// Проверить попадает ли страница отчета в проверка страниц отчета в зависимости от метода испытаний (используется при формировании набора отчетов)
        /// </summary>
        /// <param name="mnemo">Мнемо-код страницы отчета</param>
        /// <param name="ptesttype">Тип испытаний</param>
        /// <returns></returns>
        public Boolean CheckTesttype(string mnemo, int ptesttype)
        {
            Boolean res = false;

            foreach (RepGroup r in ReportGroups)
            {
                foreach (RepPage p in r.ReportPages)
                {
                    if (p.mnemo == mnemo)
                    {
                        if (r.TestTypes.IndexOf(ptesttype) > -1)
                        {
                            res = true;
                        }
                    }
                }
            }
            return res;
        }
    }
    #endregion
}
