/*
 * Maps one parameter column in an equipment file to a parameter type and its unit. Loading joins
 * paramtypes to get the parameter's name and native unit (origunt), which are not stored in the
 * detail table. CalcK derives K from the file unit to that native unit.
 */
using DBUtil;
using dorvatra.common;
using System;
using System.Data;
using System.Linq;

namespace dorvatra.models
{
    public class EqFileStructDetl
    {
        public Int32 id { get; set; }
        public Int32 link_paramtypes { get; set; }
        public Int32 link_eqfilestruct { get; set; }
        public String unt { get; set; }
        public String origunt { get; set; }
        public String utfnm { get; set; }
        public Int32 colnum { get; set; }
        public double K { get; set; }

        public EqFileStructDetl(int pid)
        {
            id = pid;
            // utfnm and origunt come from the joined paramtypes row, so they always follow the
            // parameter type's current values.
            ResultData rd = App.db.OpenSQLP("select ed.*, pt.utfnm, pt.unitsmnemo from eqfilestructdetl ed " +
                                            "join paramtypes pt on ed.link_paramtypes = pt.id where ed.id = @p1",
                                                                            new object[] { id });
            foreach (DataRow dr in rd.Data.Rows)
            {
                link_paramtypes = int.Parse(dr["link_paramtypes"].ToString());
                link_eqfilestruct = int.Parse(dr["link_eqfilestruct"].ToString());
                unt = dr["unt"].ToString();
                origunt = dr["unitsmnemo"].ToString();
                colnum = DBUtil.Helper.getInt(dr["colnum"].ToString());
                utfnm = dr["utfnm"].ToString();
            }
        }

        public EqFileStructDetl(Int32 plink_paramtypes, Int32 plink_eqfilestruct, String punt, Int32 pcolnum, String putfnm, String porigunt)
        {
            // A new detail gets its id at once and is written only by Save.
            id = App.db.GetId("eqfilestructdetl");
            link_paramtypes = plink_paramtypes;
            link_eqfilestruct = plink_eqfilestruct;
            unt = punt;
            origunt = porigunt;
            colnum = pcolnum;
            utfnm = putfnm;
        }

        public void Save()
        {
            // Only the link, parameter, file unit and column are saved; utfnm, origunt and K are
            // rebuilt on load or by CalcK.
            App.db.ExecSQLP("update or insert into eqfilestructdetl (id, link_eqfilestruct, link_paramtypes, unt, colnum) values(@p1, @p2, @p3, @p4, @p5)",
                    new Object[] { id, link_eqfilestruct, link_paramtypes, unt, colnum });
        }

        /// <summary>
        /// Deletes by the given id, not by this object's id.
        /// </summary>
        public void Delete(int pid)
        {
            App.db.ExecSQLP("delete from eqfilestructdetl where id = @p1", new Object[] { pid });
        }

        public void CalcK()
        {
            // Conversion factor from the file unit unt to the parameter's native unit origunt;
            // call after load or construction, before using K.
            this.K = GeoUtils.GetUnitK(this.unt, this.origunt);
        }
    }
}
