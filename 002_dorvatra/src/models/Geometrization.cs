using System.Collections.Generic;
using dorvatra.common;

namespace dorvatra.models
{
    /// <summary>
    /// A geometrization of a geological section: the map of one soil parameter or characteristic
    /// along the section (table geometrization), with its interpolation method and colour bands
    /// (table geometrizationcolor).
    /// </summary>
    public class Geometrization
    {
        /// <summary>
        /// Identifier
        /// </summary>
        public int id { get; set; }
        /// <summary>
        /// Name
        /// </summary>
        public string nm { get; set; }
        /// <summary>
        /// Section the map is drawn on
        /// </summary>
        public GeoSection section { get; set; }
        /// <summary>
        /// Mapped parameter; null when a characteristic is mapped
        /// </summary>
        public Paramtype paramType { get; set; }
        /// <summary>
        /// Mapped characteristic; used only when paramType is null
        /// </summary>
        public Chartype charType { get; set; }
        /// <summary>
        /// Unit of the mapped values
        /// </summary>
        public Unit unit { get; set; }
        /// <summary>
        /// Interpolation method (with its variogram for Kriging)
        /// </summary>
        public GeomApproxyType apprType { get; set; }
        /// <summary>
        /// Number of colour bands
        /// </summary>
        public int colorsNum { get; set; }
        /// <summary>
        /// Resolution of the drawing (number of raster points)
        /// </summary>
        public double resolution { get; set; }
        /// <summary>
        /// Number of nearest points for the Shepard methods
        /// </summary>
        public int shepardN { get; set; }
        /// <summary>
        /// Colour bands
        /// </summary>
        public List<GeometrizationColor> GeometrizationColors { get; set; }
        /// <summary>
        /// Visualization built by Init
        /// </summary>
        public GeoVisualization Visualization { get; private set; }

        /// <summary>
        /// Name of the mapped parameter or characteristic (for titles)
        /// </summary>
        public string charNm
        {
            get
            {
                if (paramType != null) return paramType.Name;
                if (charType != null) return charType.Name;
                return nm;
            }
        }

        public Geometrization()
        {
            nm = "";
            GeometrizationColors = new List<GeometrizationColor>();
        }

        /// <summary>
        /// Builds Visualization from this geometrization: the model settings (data source,
        /// interpolation, colours, resolution, the section and its buildings), then the section
        /// line and the buildings of the section; colour bands are prepared when none are given.
        /// Must run before Visualization is used.
        /// </summary>
        public void Init()
        {
            GeoModelSettings settings = new GeoModelSettings(null);
            settings.SrcValType = (paramType == null) ? (IGeoModelSrcData)charType : paramType;
            if (apprType != null)
            {
                settings.ApproxyType = apprType;
                if (apprType.variogramType != null) settings.VariogramType = apprType.variogramType;
            }
            settings.ApproxyType.ShepardNum = shepardN;
            if (resolution > 0) settings.Resolution = (int)resolution;
            settings.Colors = GeometrizationColors;
            settings.UnitMnemo = (unit != null) ? unit.mnemo : "";

            Visualization = settings.Visualization;
            if (section != null)
            {
                settings.SectionGuids.Add(section.guid);
                foreach (int f in section.bldIds)
                {
                    Building b = App.prj.GetBuilding(f);
                    if (b == null) continue;
                    settings.ObjectGuids.Add(b.guid);
                    Visualization.ObjectList.Add(b);
                }
                foreach (GeoSectionTPInfo f in section.section)
                    Visualization.ModelSection.AddPoint(f.planPoint);
            }
            if (Visualization.ColorsList.Count == 0)
                Visualization.PrepareColors(false);
        }
    }
}
