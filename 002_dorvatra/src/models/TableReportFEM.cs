/*
 * Stores finite-element foundation reports in the database and reloads them. UploadReport keeps
 * the visualization and the two byte arrays in fields and sets a label key by task type. It then
 * inserts a report_fem row through UploadReportFEM and, for elastic and slope tasks, a linked
 * fem_task_info row. DownloadFEMReport reads report_fem back and builds a RecReportFEM from its
 * final row.
 */
using System;
using DBUtil;
using dorvatra.common;

namespace dorvatra.models
{
    #region FEM - Фундамент как плита
    public class TableReportFEM
    {
        /// <summary>
        /// Set by UploadReport and read inside UploadReportFEM, so UploadReportFEM works only after
        /// UploadReport has assigned it.
        /// </summary>
        private GeoVisualization visualization;
        private byte[] cut,  section;
        /// <summary>
        /// Label key written to report_fem.tasktype; it stays empty until UploadReport handles one
        /// of the listed FeaType values.
        /// </summary>
        private string typenum = "";

        /// <summary>
        /// Выгрузка последней записи report_fem для отображения во вкладке отчет
        /// </summary>
        public RecReportFEM DownloadFEMReport()
        {
            // Every field comes from the final DataTable row. With an empty table, Count - 1 is -1
            // and the row access throws. A DBNull in cut or section makes the byte[] cast throw
            // InvalidCastException.
            ResultData rd = App.db.OpenSQLP("SELECT * FROM report_fem", null, false, true);
            RecReportFEM row = new RecReportFEM(
                DBUtil.Helper.getInt(rd.Data.Rows[rd.Data.Rows.Count - 1]["id"].ToString()),
                rd.Data.Rows[rd.Data.Rows.Count - 1]["tasktype"].ToString(),
                (byte[])rd.Data.Rows[rd.Data.Rows.Count - 1]["cut"],
                DBUtil.Helper.getDbl(rd.Data.Rows[rd.Data.Rows.Count - 1]["stepx"].ToString()),
                DBUtil.Helper.getDbl(rd.Data.Rows[rd.Data.Rows.Count - 1]["stepy"].ToString()),
                DBUtil.Helper.getDbl(rd.Data.Rows[rd.Data.Rows.Count - 1]["stepz"].ToString()),
                DBUtil.Helper.getDbl(rd.Data.Rows[rd.Data.Rows.Count - 1]["marginx"].ToString()),
                DBUtil.Helper.getDbl(rd.Data.Rows[rd.Data.Rows.Count - 1]["marginy"].ToString()),
                DBUtil.Helper.getDbl(rd.Data.Rows[rd.Data.Rows.Count - 1]["marginz"].ToString()),
                (byte[])rd.Data.Rows[rd.Data.Rows.Count - 1]["section"]);
            return row;
        }

        public void UploadReport(GeoVisualization pvisualization, byte[] pcut, byte[] psection)
        {
            int id_report;
            visualization = pvisualization;
            cut = pcut;
            section = psection;
            // Each case sets typenum before calling UploadReportFEM, because that method writes
            // it. A FeaType not listed here inserts nothing.
            switch (visualization.FeaType)
            {
                case FeaType.ClFeaElastic:
                    typenum = "LBL_ELASTICFOUNDATIONTASK";
                    id_report = UploadReportFEM(cut, section);
                    // The new report id goes into task_link to join these parameters to the
                    // report. For the elastic task, param1 holds Currq minus qStep, param4 is 0,
                    // and GammaNeeded is stored through Convert.ToInt32.
                    App.db.ExecSQLP("insert into fem_task_info (task_link, param1, param2, param3, param4, use_gamma)" +
                        " values(@p1, @p2, @p3, @p4, @p5, @p6)",
                        new object[] { id_report, visualization.Currq - visualization.qStep,
                        visualization.qMin,
                        visualization.qStep, 0, Convert.ToInt32(visualization.GammaNeeded)}, true, true);
                    break;

                case FeaType.ClFeaSlope:
                    typenum = "LBL_SLOPESTABILITYTASK";
                    id_report = UploadReportFEM(cut, section);
                    // For the slope task, param1 to param4 hold the fracture surface left bound,
                    // right bound, step and depth.
                    App.db.ExecSQLP("insert into fem_task_info (task_link, param1, param2, param3, param4, use_gamma)" +
                        " values(@p1, @p2, @p3, @p4, @p5, @p6)",
                        new object[] { id_report, visualization.FractureSurfaceLeftBound,
                        visualization.FractureSurfaceRightBound,
                        visualization.FractureSurfaceStep, visualization.FractureSurfaceDepth, Convert.ToInt32(visualization.GammaNeeded)}, true, true);
                    break;

                case FeaType.SmithP63:
                    typenum = "LBL_NONLINEARFOUNDATIONTASK";
                    // The nonlinear task records only the report_fem row, with no fem_task_info
                    // parameters.
                    id_report = UploadReportFEM(cut, section);
                    break;
            }
        }

        private int UploadReportFEM(byte[] cut, byte[] section)
        {
            int id = 0;
            if (id == 0)
                id = App.db.GetId("report_fem", false, true);
            App.db.ExecSQLP("insert into report_fem (id, tasktype, cut, stepx, stepy, stepz, marginx, marginy, marginz, section)" +
                " values(@p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10)",
                new object[] { id,
                        this.typenum,
                        cut,
                        visualization.StepX,
                        visualization.StepY,
                        visualization.StepZ,
                        visualization.XMargin,
                        visualization.YMargin,
                        visualization.ZMargin,
                        section
                        }, true, true);
            return id;
        }
    }
    #endregion
}
