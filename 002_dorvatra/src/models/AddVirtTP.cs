using System.Collections.Generic;
using System.Linq;
using dorvatra.common;

namespace dorvatra.models
{
    /// <summary>
    /// Adds virtual test places around a building (centre, corners, sides) and fills each with
    /// data interpolated from the real test places nearby; the model of
    /// Settlements_AddTestPlaces_Form.
    /// </summary>
    public class AddVirtTP
    {
        private Building bld;

        /// <summary>
        /// Place test places at the four corners of the building.
        /// </summary>
        public bool FourCorners { get; set; }
        /// <summary>
        /// Place test places at the middles of the four sides.
        /// </summary>
        public bool FourSides { get; set; }
        /// <summary>
        /// Existing test places stand for the nearest new positions.
        /// </summary>
        public bool UseExisting { get; set; }
        /// <summary>
        /// Give the new places different colours.
        /// </summary>
        public bool UseMultiColor { get; set; }
        /// <summary>
        /// How many of the nearest real test places give the data.
        /// </summary>
        public int NearestCount { get; set; }
        /// <summary>
        /// Depth step of the virtual data, m.
        /// </summary>
        public double DepthStep { get; set; }
        /// <summary>
        /// Interpolation methods to choose from.
        /// </summary>
        public List<GeomApproxyType> ApprTypes { get; private set; }
        /// <summary>
        /// Chosen interpolation method.
        /// </summary>
        public GeomApproxyType apprType { get; set; }
        /// <summary>
        /// The test places added by the last ADDTestPlaces.
        /// </summary>
        public List<TestPlace> Added { get; private set; }

        public string BuildingName
        {
            get { return bld != null ? bld.nm : ""; }
        }

        public AddVirtTP(Building pbld)
        {
            bld = pbld;
            FourCorners = true;
            FourSides = false;
            UseExisting = true;
            UseMultiColor = false;
            NearestCount = 4;
            DepthStep = 0.05;
            Added = new List<TestPlace>();

            ApprTypes = new List<GeomApproxyType>();
            GeomApproxyType shepard = new GeomApproxyType(0, App.Dict.GetValue("APPR_TYPE_SHEPARD_3D", "Шепард"));
            shepard.ShepardNum = NearestCount;
            ApprTypes.Add(shepard);
            GeomApproxyType kriging = new GeomApproxyType(3, App.Dict.GetValue("APPR_TYPE_KRIGING3D", "Кригинг 3D"));
            // The form edits this variogram, so it is a copy of the default one.
            ApproxyVariogramType vt = App.approxyVariogramList != null ? App.approxyVariogramList.FirstOrDefault() : null;
            if (vt != null)
            {
                kriging.variogramType = new ApproxyVariogramType(vt.Code, vt.Nm, vt.C0, vt.C1, vt.a, vt.k, vt.m, vt.minVal, vt.maxVal);
            }
            ApprTypes.Add(kriging);
            ApprTypes.Add(new GeomApproxyType(4, App.Dict.GetValue("APPR_TYPE_NONE", "Ближайшая точка")));
            apprType = shepard;
        }

        /// <summary>
        /// Creates the test places on the building plan and fills them with virtual data.
        /// </summary>
        public void ADDTestPlaces()
        {
            Added.Clear();
            if (bld == null)
            {
                return;
            }
            List<int> before = bld.TestPlaces.Select(t => t.id).ToList();
            bld.AddTestPlaces(FourCorners, FourSides, UseExisting, UseMultiColor);
            Added = bld.TestPlaces.Where(t => !before.Contains(t.id)).ToList();
            if (Added.Count == 0)
            {
                return;
            }
            // Without any real test place with data there is nothing to interpolate from.
            bool hasData = App.prj.Buildings.SelectMany(b => b.TestPlaces)
                .Any(x => !x.isVirtual && !Added.Contains(x) && x.GetTest().layers.Count > 0);
            if (!hasData)
            {
                System.Windows.MessageBox.Show(App.Dict.GetValue("MSG_NO_TESTPLACES", "Нет данных для виртуальной выработки"));
            }
            if (apprType != null && (apprType.code == 0 || apprType.code == 1))
            {
                apprType.ShepardNum = NearestCount;
            }
            foreach (TestPlace t in Added)
            {
                if (App.prj.PrjSurface != null)
                {
                    t.z = App.prj.PrjSurface.GetHeight(t.x, t.y);
                }
                t.isVirtual = true;
                t.Save();
                t.PrepareTP();
                if (hasData)
                {
                    new ImportVirtualData(t, NearestCount, DepthStep, apprType).DoImport();
                }
            }
        }
    }
}
