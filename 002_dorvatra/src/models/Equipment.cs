/*
 * Loads and stores one equipment record from the equipment table, with its parameters read from
 * v_equipparams as EquipParams objects. Select and getByTestType build instances, optionally with
 * parameters. Save, SavePart and Create write the row, save every parameter and then call
 * App.update_eqtypes. GetParamVal returns a parameter's value as text according to its datatype
 * letter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DBUtil;
using System.Data;

namespace dorvatra.models
{
    public class Equipment
    {

        public int id { get; set; }
        public string nm { get; set; }
        public string eqfilestruct { get; set; }
        public string cmtmnemo { get; set; }
        public string testtype { get; set; }
        public string equiptype { get; set; }
        public string link_eqtypes_dynamic { get; set; }
        public System.Guid guid { get; set; }
        public string imgfn { get; set; }

        /// <summary>
        /// Reads only the first row. Any failure, including an empty result, a non-integer id or a
        /// malformed guid, returns null instead of throwing. An empty guid gets a new one in
        /// memory, which is not written back here.
        /// </summary>
        static private Equipment ReadResulData(DBUtil.ResultData res)
        {
            try
            {
                Equipment eq = new Equipment();
                eq.id = System.Int32.Parse(res.Data.Rows[0]["id"].ToString());
                eq.nm = res.Data.Rows[0]["nm"].ToString();
                eq.testtype = res.Data.Rows[0]["link_testtypes"].ToString();
                eq.equiptype = res.Data.Rows[0]["link_equiptypes"].ToString();
                eq.eqfilestruct = res.Data.Rows[0]["link_eqfilestruct"].ToString();
                eq.imgfn = res.Data.Rows[0]["imgfn"].ToString();
                eq.link_eqtypes_dynamic = res.Data.Rows[0]["link_eqtypes_dynamic"].ToString();
                if (res.Data.Rows[0]["guid"].ToString() != "")
                {
                    eq.guid = new System.Guid(res.Data.Rows[0]["guid"].ToString());
                }
                else
                {
                    eq.guid = System.Guid.NewGuid();
                }
                return eq;
            }
            catch
            {
                return null;
            }
        }

        public static Equipment Select(string id, bool pIncludeParam = true)
        {
            if (id != "")
            {
                ResultData res = App.db.OpenSQLP("select id, nm, link_testtypes, link_equiptypes, link_eqfilestruct, imgfn, link_eqtypes_dynamic, guid from equipment where id = @p1", new string[] { id });
                Equipment eq = ReadResulData(res);

                // ReadResulData can return null; null is then returned here.
                if (eq == null) return null;
                // With pIncludeParam false, EqParams stays null. Save, SavePart, Create, AddParam
                // and GetParamVal then throw NullReferenceException.
                if (pIncludeParam)
                {
                    ResultData eqparams = App.db.OpenSQLP("select link_equipment, nm, val, val_int, val_str, datatype from v_equipparams where link_equipment = @p1", new object[] { eq.id });
                    List<EquipParams> lsparams = new List<EquipParams>();
                    foreach (DataRow eqparam in eqparams.Data.Rows)
                    {
                        lsparams.Add(new EquipParams(eq.id, eqparam["nm"].ToString(), eqparam["val"].ToString(), eqparam["val_str"].ToString(), eqparam["val_int"].ToString(), eqparam["datatype"].ToString()));
                    }
                    eq.EqParams = lsparams;
                }
                return eq;
            }
            else return null;
        }

        public void Save()
        {
            // Upserts only id, nm, link_eqfilestruct and link_eqtypes_dynamic. Test type,
            // equipment type, image and guid are not written.
            App.db.ExecSQLP("update or insert into equipment (id, nm, link_eqfilestruct, link_eqtypes_dynamic) " +
                "values(@p1, @p2, @p3, @p4)", new string[] { id.ToString(), nm, eqfilestruct, link_eqtypes_dynamic });
            foreach (EquipParams p in EqParams) p.Save();
            App.update_eqtypes();
        }
        public void SavePart()
        {
            // This narrower save writes only id and nm, then the parameters.
            App.db.ExecSQLP("update or insert into equipment (id, nm) " +
                "values(@p1, @p2)", new string[] { id.ToString(), nm});
            foreach (EquipParams p in EqParams) p.Save();
            App.update_eqtypes();
        }

        public void Create()
        {
            // A new guid is made on every call, so calling Create again for an existing id
            // replaces its guid. id must be set beforehand, since it defaults to 0.
            guid = Guid.NewGuid();
            App.db.ExecSQLP("update or insert into equipment (id, nm, link_testtypes, link_equiptypes, link_eqfilestruct, link_eqtypes_dynamic, guid) " +
                "values(@p1, @p2, @p3, @p4, @p5, @p6, @p7)", new string[] { id.ToString(), nm, testtype, equiptype, eqfilestruct, link_eqtypes_dynamic, guid.ToString() });
            foreach (EquipParams p in EqParams) p.Save();
            App.update_eqtypes();
        }

        public void Delete()
        {
            // Removes only the equipment row; parameters are not deleted here.
            App.db.ExecSQLP("delete from equipment where id = @p1", new string[] { id.ToString() });
        }

        public void AddParam(string pnm, string pval)
        {
            // Adds the parameter in memory only. It is stored on the next Save, SavePart or
            // Create.
            EquipParams EP = new EquipParams(id, pnm, pval);
            EqParams.Add(EP);
        }

        public List<EquipParams> EqParams;

        public static List<Equipment> getByTestType(int pType, bool pIncludeParam = true)
        {
            List<Equipment> list = new List<Equipment>();

            string sql = "select id from equipment";
            // A pType of 0 or less lists all equipment. Each id is loaded through Select, so a row
            // that fails ReadResulData adds a null entry to the list.
            if (pType > 0)
            {
                sql = sql + " where link_testtypes = " + pType;
            }

            ResultData res = App.db.OpenSQLP(sql);
            foreach (DataRow row in res.Data.Rows)
            {
                list.Add(Equipment.Select(row["id"].ToString(),pIncludeParam));
            }
            return list;
        }

        public string TableName = "equipment";

        public Equipment()
        {

        }

        public string GetParamVal(string ParamName)
        {
            foreach (EquipParams par in this.EqParams)
            {
                if (par.nm == ParamName)
                {
                    // The first datatype character selects the value, for example "F" returns
                    // dblval as text. A null or empty datatype becomes " " through PadRight,
                    // matches no case, and the search continues with later parameters of the same
                    // name. The method returns null when no parameter yields a value.
                    switch (("" + par.datatype).PadRight(1)[0])
                    {
                        case 'F': return par.dblval.ToString();
                        case 'I': return par.intval.ToString();
                        case 'S': return par.strval;
                    }
                }
            }
            return null;
        }
    }

}
