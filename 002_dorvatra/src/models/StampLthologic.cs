/*
 * Holds one lithologic layer record (thickness, v, p and a soil type) for editing. Its
 * string-typed …Frm properties format values with ToString and parse input with Helper.getDbl.
 * Both constructors fill STItems from the global GOST soil type table, labelling each entry
 * through App.Dict, before choosing the selected item.
 */
using System.Collections.ObjectModel;
using DBUtil;
using System.Data;


namespace dorvatra.models
{
    public class StampLithologic
    {
        public int id;
        public int soiltype_gost;
        public double thickness { get; set; }
        public double v { get; set; }
        public double p { get; set; }

        public ObservableCollection<SoilTypeItem> STItems { get; private set; }

        SoilTypeItem sti { get; set; }

        public SoilTypeItem stiFrm
        {
            get
            {
                return sti;
            }
            set
            {
                sti = value;
            }
        }

        public string thicknessFrm
        {
            get
            {
                return thickness.ToString();
            }
            set
            {
                thickness = Helper.getDbl(value);
            }
        }

        public string vFrm
        {
            get
            {
                return v.ToString();
            }
            set
            {
                v = Helper.getDbl(value);
            }
        }

        public string pFrm
        {
            get
            {
                return p.ToString();
            }
            set
            {
                p = Helper.getDbl(value);
            }
        }

        /// <summary>
        /// A new record takes its id from App.db.GetId for stamp_lithologic and defaults to the
        /// first soil type, so STItems must not be empty.
        /// </summary>
        public StampLithologic()
        {
            id = App.db.GetId("stamp_lithologic", false, true);

            cblit_load();
            soiltype_gost = STItems[0].Id;
            sti = STItems[0];
        }

        public StampLithologic(int pid, double pthickness, int psoiltype_gost, double pv, double pp)
        {
            id = pid; thickness = pthickness; soiltype_gost = psoiltype_gost; v = pv; p = pp;
            cblit_load();
            // The soil type value is used as a position in STItems rather than matched against
            // item Ids, so it must lie in 0..Count−1.
            stiFrm = STItems[psoiltype_gost];
        }

        /// <summary>
        /// Rebuilds STItems on each call, in table order.
        /// </summary>
        void cblit_load()
        {
            STItems = new ObservableCollection<SoilTypeItem>();

            foreach (RecGostSoilTypes r in App.TableGostSoiltypes.items)
            {
                STItems.Add(new SoilTypeItem(Helper.getInt(r.Id.ToString()), App.Dict.GetValue(r.Mnemo, "", false).ToString(), r.color));
            }
        }
    }

    public class SoilTypeItem
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Color { get; set; }

        public SoilTypeItem(int pId, string pName, string pColor)
        {
            Id = pId;
            Name = pName;
            Color = pColor;
        }
    }
}
