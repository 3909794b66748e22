namespace dorvatra.models
{
    /// <summary>
    /// Display options for an isoline section view, passed from the settings to the drawing code.
    /// </summary>
    public class IsoBarSettings
    {
        /// <summary>
        /// Глубина горизонтального разреза (-1 - поверхность)
        /// </summary>
        public double HorSectDepth { get; set; }

        /// <summary>
        /// Ширина участка планшета
        /// </summary>
        public double PlanWidth { get; set; }

        /// <summary>
        /// Высота участка планшета
        /// </summary>
        public double PlanHeight { get; set; }

        /// <summary>
        /// Ширина канвы
        /// </summary>
        public double CanvWidth { get; set; }

        /// <summary>
        /// Высота канвы
        /// </summary>
        public double CanvHeight { get; set; }


        /// <summary>
        /// Отображать ли заголовки разрезов?
        /// </summary>
        public bool NeedTitles { get; set; }


        /// <summary>
        /// Отображать ли УГВС?
        /// </summary>
        public bool NeedGroundWaters { get; set; }

        /// <summary>
        /// Отображать ли изолинии?
        /// </summary>
        public bool NeedIsolines { get; set; }

        /// <summary>
        /// Заливать ли изообласти?
        /// </summary>
        public bool RasterFill { get; set; }

        /// <summary>
        /// Отображать ли числа изолиний?
        /// </summary>
        public bool NeedIsolineNums { get; set; }

        /// <summary>
        /// Подписывать ли изолинии значениями
        /// </summary>
        public bool NeedIsolineText { get; set; }

        /// <summary>
        /// Отображать ли узлы?
        /// </summary>
        public bool IsNode { get; set; }

        /// <summary>
        /// Является ли текущее отображение горизонтальным разрезом?
        /// </summary>
        public bool IsSurface { get; set; }

        /// <summary>
        /// Является ли текущее отображение отчетом?
        /// </summary>
        public bool IsReport { get; set; }

        /// <summary>
        /// Показывать ли сетку?
        /// </summary>
        public bool IsGrid { get; set; }

        /// <summary>
        /// Defaults to true in the constructor, unlike the other display switches.
        /// </summary>
        public bool IsColor { get; set; }


        /// <summary>
        /// NeedTitles, NeedIsolines, RasterFill, NeedIsolineNums, PlanWidth and PlanHeight are not
        /// set here and keep false or zero.
        /// </summary>
        public IsoBarSettings()
        {
            IsSurface = false;
            IsReport = false;
            IsNode = false;
            IsGrid = false;
            IsColor = true;
            NeedGroundWaters = true;
            NeedIsolineText = false;
            // Zero canvas sizes mean no size has been given yet; drawing code must set them before
            // use.
            CanvHeight = 0;
            CanvWidth = 0;
            // -1 marks the surface rather than a real depth, matching the HorSectDepth
            // description.
            HorSectDepth = -1;
        }
    }
}
