/*
 * Holds report-building state (page margins, fonts, logo, building, chart and grid controls) for a
 * FastReport report, and provides helpers that turn an equipment type id into a standard label and
 * a title prefix. It also finds the equipment type used by the tests at a test place.
 */
using dorvatra.models;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using ZedGraph;
using System.Windows.Documents;
using FastReport.Export.Pdf;
using System.Drawing;
using System.Windows.Forms;

namespace dorvatra.common {
    public partial class ReportBuilder {
        const float pileTextMarginVertical = 35;
        const float pileTextLeft = 70;
        const float pileTextTop = 70;

        ZedGraphControl zgc;
        System.Windows.Controls.DataGrid dg;

        public FastReport.Report rpt { get; set; }
        public RepSettings RepSet { get; set; }

        List<Font> RepFonts;
        System.Drawing.Bitmap logobmp { get; set; }

        Building bld { get; set; }

        ChartArea chartArea { get; set; }

        float RightMargin { get; set; }
        float LeftMargin { get; set; }
        float TopMargin { get; set; }
        float BottomMargin { get; set; }

        bool FrameCell;
        bool PageCell;

        /// <summary>
        /// Any id other than 5 or 6 falls through both checks and returns an empty string.
        /// </summary>
        public string GetStandard(int peqtypeid) {
            string standard = "";
            if (peqtypeid == 5) {
                standard = "D 1586";
            }
            if (peqtypeid == 6) {
                standard = "ГОСТ 19192";
            }
            return standard;
        }

        /// <summary>
        /// The dictionary text for ids 5 and 6 gets a trailing space so it can go straight in front
        /// of a title; any other id gives an empty prefix with no space.
        /// </summary>
        public string GetTitlePref(int peqtypeid) {
            string titlepref = "";
            if (peqtypeid == 5) {
                titlepref = App.Dict.GetValue("RPH_SPT", "", false) + " ";
            }
            if (peqtypeid == 6) {
                titlepref = App.Dict.GetValue("RPH_GOST", "", false) + " ";
            }
            return titlepref;
        }

        /// <summary>
        /// Looks up the equipment of every test at the test place, in a nested subquery. Each row
        /// overwrites the result, so with several rows the last one returned wins, and with none
        /// the method returns 0.
        /// </summary>
        public int GetEquipTypeId(int ptpid) {
            int equipmentTypeId = 0;

            string sqlstring = "select link_equiptypes from equipment where id in (select t.link_equipment"
              + " from tests t"
              + " join testplaces tp on t.link_testplaces = tp.id"
              + " where tp.id = @p1)";

            DBUtil.ResultData rd = App.db.OpenSQLP(sqlstring, new object[] { ptpid }, false, true);
            foreach (DataRow dr in rd.Data.Rows) {
                equipmentTypeId = (int)dr["link_equiptypes"];
            }
            return equipmentTypeId;
        }
    }
}
