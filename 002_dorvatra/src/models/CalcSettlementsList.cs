/*
 * Loads every calculation scheme from the calcsettlements table and holds the current choices of
 * scheme, tension type and depth, with display lists built from App.Dict labels. The selections
 * are plain keys: selid matches a CalcSettlement id, and seltens and seldepth hold keys of
 * TensList and DepthList entries. The computed method and m properties turn the current selid and
 * seldepth into the scheme's method string and a depth multiplier. They therefore change whenever
 * those selections are set.
 */
using DBUtil;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace dorvatra.models
{
    /// <summary>
    /// Расчётная схема
    /// </summary>
    public class CalcSettlement
    {
        /// <summary>
        /// Идентификатор
        /// </summary>
        public int id { get; set; }
        /// <summary>
        /// Мнемоническое наименование
        /// </summary>
        public string mnemo { get; set; }
        /// <summary>
        /// Применяемый метод
        /// </summary>
        public string method { get; set; }
        /// <summary>
        /// The display name is looked up in App.Dict by the scheme's mnemo, so changing the
        /// dictionary entry changes the name without touching the table.
        /// </summary>
        public string nm
        {
            get
            {
                return App.Dict.GetValue(mnemo, "", false).ToString();
            }
        }

        public CalcSettlement(int pid, string pmnemo, string pmethod)
        {
            id = pid;
            mnemo = pmnemo;
            method = pmethod;
        }
    }

    /// <summary>
    /// Список расчётных схем
    /// </summary>
    public class CalcSettlementsList
    {
        /// <summary>
        /// Список
        /// </summary>
        public List<CalcSettlement> CalcSettlements { get; set; }

        /// <summary>
        /// Выбранная расчётная схема
        /// </summary>
        public int selid { get; set; }

        /// <summary>
        /// Список расчётных типов грунта (зависят от выбранной схемы)
        /// </summary>
        public List<KeyValue> TensList { get; set; }

        /// <summary>
        /// Список расчётных глубин грунта (зависят от выбранной схемы)
        /// </summary>
        public List<KeyValue> DepthList { get; set; }

        /// <summary>
        /// Выбранный расчётный тип грунта (зависит от схемы)
        /// </summary>
        public string seltens { get; set; }

        /// <summary>
        /// Выбранная расчётная глубина грунта (зависит от схемы)
        /// </summary>
        public string seldepth { get; set; }

        /// <summary>
        /// Строка текущих расчётных параметров 
        /// </summary>
        public string outmsg { get; set; }

        /// <summary>
        /// Состояние — содержит ошибки?
        /// </summary>
        public bool err { get; set; }

        /// <summary>
        /// Maps the depth key to a multiplier: "M125" gives 1.25 and "M15" gives 1.5, while the
        /// default "TENSREL" or any unknown key gives 0.0. "M2" is accepted here although DepthList
        /// offers no such entry.
        /// </summary>
        public double m
        {
            get
            {
                if (seldepth == "M1")
                    return 1.0;
                if (seldepth == "M125")
                    return 1.25;
                if (seldepth == "M15")
                    return 1.5;
                if (seldepth == "M2")
                    return 2.0;
                return 0.0;
            }
        }

        /// <summary>
        /// Searches the list in order for the scheme whose id equals selid. It returns null when
        /// none matches, for example when the table has no row with the default id 1.
        /// </summary>
        public string method
        {
            get
            {
                foreach (CalcSettlement cs in CalcSettlements)
                {
                    if (selid == cs.id) return cs.method;
                }
                return null;
            }
        }

        public CalcSettlementsList()
        {
            CalcSettlements = new List<CalcSettlement>();

            ResultData res = App.db.OpenSQLP(
                "select * from calcsettlements s",
                null,
                false, true
            );

            foreach (DataRow dr in res.Data.Rows)
            {
                CalcSettlements.Add(new CalcSettlement(Convert.ToInt32(dr["id"]),
                    dr["mnemo"].ToString(),
                    dr["method"].ToString()));
            }

            // The defaults pick scheme id 1, the SP22 tension type and the TENSREL depth, so m is
            // 0.0 until another depth is chosen.
            selid = 1;

            TensList = new List<KeyValue>();
            TensList.Add(new KeyValue("SP22", App.Dict.GetValue("LBL_TENSSP22", "", false).ToString()));
            TensList.Add(new KeyValue("Love", App.Dict.GetValue("LBL_TENSLOVE", "", false).ToString()));
            TensList.Add(new KeyValue("Boussinesq", App.Dict.GetValue("LBL_TENSBOUSSINESQ", "", false).ToString()));
            seltens = "SP22";

            DepthList = new List<KeyValue>();
            DepthList.Add(new KeyValue("TENSREL", App.Dict.GetValue("LBL_TENSREL", "", false).ToString()));
            DepthList.Add(new KeyValue("M1", App.Dict.GetValue("LBL_DEPTHSAND", "", false).ToString()));
            DepthList.Add(new KeyValue("M125", App.Dict.GetValue("LBL_DEPTHMIX", "", false).ToString()));
            DepthList.Add(new KeyValue("M15", App.Dict.GetValue("LBL_DEPTHCLAY", "", false).ToString()));
            seldepth = "TENSREL";

            err = false;
            outmsg = "";
        }
    }
}
