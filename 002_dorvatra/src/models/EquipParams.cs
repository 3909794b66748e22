/*
 * Holds one named parameter value of a piece of equipment, with datatype deciding which of dblval,
 * intval or strval is meaningful. The three-argument constructor parses a raw string after looking
 * up the parameter's type in eqparamtypes. Select reads a stored value from v_equipparams through
 * ReadResulData, and Save passes every field to the epupd procedure.
 */
using System;
using System.Linq;
using DBUtil;
namespace dorvatra.models
{
    public class EquipParams
    {
        public int equipid { get; set; }
        public string nm { get; set; }
        public double dblval { get; set; }
        public int intval { get; set; }
        public string strval { get; set; }
        public string datatype { get; set; }

        public EquipParams() { }
        public EquipParams(int pequipid, string pnm, string pval)
        {
            this.equipid = pequipid;
            this.nm = pnm;
            // An empty pval skips the type lookup, leaving datatype and strval null and both
            // numbers at 0.
            if (pval != "")
            {
                this.datatype = App.db.GetOneIdP("select datatype from eqparamtypes where nm = @p1", new object[] { nm }, false, true).ToString();
                // Datatype I, or any datatype string longer than one character, is parsed as an
                // integer, with negatives clamped to 0, so "-5" stores 0; non-numeric text throws
                // here.
                if( this.datatype.Length > 1 || this.datatype == "I" ){
                    this.intval = Int32.Parse(pval);
                    if (this.intval < 0)
                    {
                        this.intval = 0;
                    }
                } else if (this.datatype == "F")
                {
                    this.dblval = DBUtil.Helper.getDbl(pval);
                    if (this.dblval < 0)
                    {
                        this.dblval = 0;
                    }
                }
                else
                {
                    this.strval = pval;
                }
            }
        }

        /// <summary>
        /// Reads only the first row. Any exception, including an empty result, turns into a null
        /// return, so callers of Select must check for null.
        /// </summary>
        private static EquipParams ReadResulData(DBUtil.ResultData res)
        {
            try
            {
                EquipParams p = new EquipParams();
                p.equipid = Convert.ToInt32(res.Data.Rows[0]["link_equipment"]);
                p.nm = res.Data.Rows[0]["nm"].ToString();
                // An empty val or val_int leaves dblval or intval at 0, while val_str is copied as
                // it is.
                if (res.Data.Rows[0]["val"].ToString() != "")
                {
                    p.dblval = DBUtil.Helper.getDbl(res.Data.Rows[0]["val"].ToString());
                }
                p.strval = (res.Data.Rows[0]["val_str"].ToString().ToString());
                if (res.Data.Rows[0]["val_int"].ToString() != "")
                {
                    p.intval = Int32.Parse(res.Data.Rows[0]["val_int"].ToString());
                }
                p.datatype = res.Data.Rows[0]["datatype"].ToString();
                return p;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Builds the object from already split column strings without querying the database; empty
        /// number strings leave the value at 0.
        /// </summary>
        public EquipParams(int pequipid, string pnm, string pdblval, string pstrval, string pintval, string pdatatype)
        {
            this.equipid = pequipid;
            this.nm = pnm;
            this.datatype = pdatatype;            
            if (pdblval != "")
            {
                this.dblval = DBUtil.Helper.getDbl(pdblval);
            }
            this.strval = pstrval;
            if (pintval != "")
            {
                this.intval = Int32.Parse(pintval);
            }
        }

        public static EquipParams Select(string eid, string epnm)
        {
            DBUtil.ResultData res = App.db.OpenSQLP("select link_equipment, nm, val, val_str, val_int, datatype from v_equipparams where link_equipment = @p1 and nm = @p2", new string[] { eid, epnm });
            EquipParams t = EquipParams.ReadResulData(res);
            return t;
        }

        public void Save()
        {
            // All three value fields are sent whatever the datatype, so the procedure also
            // receives the unused zeros or null.
            App.db.ExecProcP("epupd(@p1, @p2, @p3, @p4, @p5)", new object[] { this.equipid, this.nm, this.dblval, this.intval, this.strval });
        }
    }
}
