/*
 * Database model for rows in the soiltypes table that combines the Model overrides for grid and
 * editing with properties shaped for data binding. Color is kept as an "A|R|G|B" string and
 * exposed as a WPF Color through clr. nmin and nmax also have string-facing wrappers, and the
 * display name nm is looked up from mnemo in App.Dict. Select loads one row, Save writes the
 * color, the n range and the guid through an upsert, and Create inserts a new row with mnemo and
 * the icmin/icmax pair.
 */
using System;
using System.Data;
using System.Windows.Media;

namespace dorvatra.models
{
    public class SoilTypes : Model
    {
        public int id { get; set; }
        public string mnemo { get; set; }
        public double icmin { get; set; }
        public double icmax { get; set; }
        public int nmin { get; set; }
        public int nmax { get; set; }
        /// <summary>
        /// String wrappers for binding; the setter parses through DBUtil.Helper.getInt.
        /// </summary>
        public string nminCtrl { get { return nmin.ToString(); } set { nmin = DBUtil.Helper.getInt(value); } }
        public string nmaxCtrl { get { return nmax.ToString(); } set { nmax = DBUtil.Helper.getInt(value); } }
        public int testtype { get; set; }
        public int soiltypeclass { get; set; }
        public int num { get; set; }
        public System.Guid guid { get; set; }
        /// <summary>
        /// Stored form "A|R|G|B"; clr reads and writes this field.
        /// </summary>
        public string color;
        /// <summary>
        /// An empty string reads as White. Example: "255|200|100|0" gives A 255, R 200, G 100, B 0,
        /// and setting that color writes back the same string.
        /// </summary>
        public System.Windows.Media.Color clr { 
            get { 
                if (color != "") {
                    string[] values = color.Split('|');
                    return System.Windows.Media.Color.FromArgb(byte.Parse(values[0]), byte.Parse(values[1]), byte.Parse(values[2]), byte.Parse(values[3])); } 
                    
                    else return System.Windows.Media.Colors.White; } 
            set { 
                color = value.A.ToString()+"|"+value.R.ToString()+"|"+value.G.ToString()+"|"+value.B.ToString();
                } 
        }
        /// <summary>
        /// The setter ignores the value, so the name always comes from mnemo.
        /// </summary>
        public string nm { 
            get { 
                return (App.Dict.GetValue(mnemo, "", false)).ToString();
                
            } 
            set {
                
            }}
        public SoilTypes() { }
        
        public SoilTypes(int pid, double picmin, double picmax, string pcolor, int ptesttype, int pnum, int pnmin, int pnmax, int psoiltypeclass, string pmnemo, string pguid) {
            id = pid;
            icmax = picmax;
            icmin = picmin;
            color = pcolor;
            testtype = ptesttype;
            num = pnum;
            nmin = pnmin;
            nmax = pnmax;
            soiltypeclass = psoiltypeclass;
            mnemo = pmnemo;
            // An empty pguid generates a fresh guid, so each object carries a guid even before it
            // is saved.
            if (pguid != "") guid = new System.Guid(pguid);
            else guid = System.Guid.NewGuid();
          }
        public override DBUtil.ResultData getGridData()
        {
            DBUtil.ResultData rslt;
            rslt = App.db.OpenSQLP("select id, mnemo, icmin, icmax from v_soiltypes where lng = @p1", new object[] { App.idLng }, false, true);
            return rslt;
        }
        /// <summary>
        /// Only mnemo, icmin and icmax are reset. If no row matches, the swallowed exception leaves
        /// color, nmin, nmax and guid with their previous values. A blank guid column is replaced
        /// with a new guid, which Save then stores.
        /// </summary>
        public override void Select(int id_)
        {
            mnemo = "";
            icmin = 0;
            icmax = 0;
            DBUtil.ResultData rslt;
            rslt = App.db.OpenSQLP("select * from soiltypes where id = @p1", new string[] { id_.ToString() }, false, true);
            try
            {
                id = id_;
                mnemo = Convert.ToString(rslt.Data.Rows[0]["mnemo"]);
                icmin = DBUtil.Helper.getDbl(Convert.ToString(rslt.Data.Rows[0]["icmin"]));
                icmax = DBUtil.Helper.getDbl(Convert.ToString(rslt.Data.Rows[0]["icmax"]));
                color = Convert.ToString(rslt.Data.Rows[0]["color"]);
                nmin = DBUtil.Helper.getInt(Convert.ToString(rslt.Data.Rows[0]["nmin"]));
                nmax = DBUtil.Helper.getInt(Convert.ToString(rslt.Data.Rows[0]["nmax"]));
                string g = Convert.ToString(rslt.Data.Rows[0]["guid"]);
                guid = g != "" ? new System.Guid(g) : System.Guid.NewGuid();
            }
            catch 
            {
            }
        }
        /// <summary>
        /// Keyed by the id property; the pid argument is not used. mnemo, icmin and icmax are not
        /// written here, only through Create.
        /// </summary>
        public override void Save(int pid = 0)
        {
            App.db.ExecSQLP("update or insert into soiltypes (id, color,  nmin, nmax, guid) values(@p1, @p2, @p3, @p4, @p5)", new object[] { id, color, nmin, nmax, guid.ToString() }, true, true);
        }
        public override void Delete(int id)
        {
            App.db.ExecSQLP("delete from soiltypes where id = @p1", new object[] { id }, true, true);
        }
        /// <summary>
        /// Writes only mnemo, icmin and icmax; color, nmin, nmax and guid are left to Save.
        /// </summary>
        public override void Create()
        {
            App.db.ExecSQLP("insert into soiltypes (mnemo, icmin, icmax) values(@p1, @p2, @p3)", new object[] { mnemo, icmin, icmax }, true, true);
        }
    }
}
