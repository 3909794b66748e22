/*
 * Describes how an equipment data file is laid out: header lines to skip, delimiter, filter, depth
 * column and units, depth step, averaging interval, and one detail per parameter column. Loading
 * by id reads the header row and builds every detail from its own id. Save upserts the header and
 * then each detail. depthk is never stored; CalcK or CalcK1 must be called to derive it from
 * depthunt. BindToEquip links the structure to one equipment row.
 */
using DBUtil;
using dorvatra.common;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace dorvatra.models
{
    public class EqFileStruct
    {
        public Int32 id { get; set; }
        public Int32 headerlines { get; set; }
        public String delimiter { get; set; }
        public String filter { get; set; }
        public String depthunt { get; set; }
        public Int32 depthcolnum { get; set; }
        /// <summary>
        /// Conversion factor for depth values, set only by CalcK or CalcK1 and not persisted.
        /// </summary>
        public double depthk { get; set; }
        public double depthstep { get; set; }
        public Int32 avgint { get; set; }
        public List<EqFileStructDetl> detl { get; set; }

        public EqFileStruct(int pid)
        {
            id = pid;
            ResultData rd = App.db.OpenSQLP("select * from eqfilestruct where id = @p1", new object[] { id});
            // A missing id leaves all header fields at their defaults; details are still queried.
            foreach (DataRow dr in rd.Data.Rows)
            {
                headerlines = int.Parse(dr["headerlines"].ToString());
                delimiter = dr["delimiter"].ToString();
                filter = dr["filt"].ToString();
                depthcolnum = DBUtil.Helper.getInt(dr["depthcolnum"].ToString());
                depthunt = dr["depthunt"].ToString();
                depthstep = DBUtil.Helper.getDbl(dr["depthstep"].ToString());
                avgint = DBUtil.Helper.getInt(dr["avgint"].ToString());
            }
            detl = new List<EqFileStructDetl>();
            rd = App.db.OpenSQLP("select id from eqfilestructdetl where link_eqfilestruct = @p1", new object[] { id});
            foreach (DataRow dr in rd.Data.Rows)
            {
                EqFileStructDetl d = new EqFileStructDetl(int.Parse(dr["id"].ToString()));
                detl.Add(d);
            }
        }

        public EqFileStruct(int pheaderlines, String pdelimiter, String pfilter, String pdepthunt, Int32 pdepthcolnum, double pdepthstep, Int32 pavgint)
        {
            // Allocates a new id at construction, so details added afterwards carry it as their
            // link.
            id = App.db.GetId("eqfilestruct");
            headerlines = pheaderlines;
            delimiter = pdelimiter;
            filter = pfilter;
            depthunt = pdepthunt;
            depthcolnum = pdepthcolnum;
            depthstep = pdepthstep;
            avgint = pavgint;
            detl = new List<EqFileStructDetl>();
        }

        public void Save()
        {
            App.db.ExecSQLP("update or insert into eqfilestruct (id, headerlines, delimiter, filt, depthunt, depthcolnum, depthstep, avgint) values(@p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8)",
                    new Object[] { id, headerlines, delimiter, filter, depthunt, depthcolnum, depthstep, avgint });
            foreach (EqFileStructDetl t in detl)
            {
                t.Save();
            }
        }

        /// <summary>
        /// Deletes the row for the given id, not necessarily this object's id, and leaves its
        /// detail rows.
        /// </summary>
        public void Delete(int pid)
        {
            App.db.ExecSQLP("delete from eqfilestruct where id = @p1", new Object[] { pid });
        }

        /// <summary>
        /// Removes this structure's stored detail rows and empties the list; a following AddDetl
        /// and Save rebuild them.
        /// </summary>
        public void ClearDetl(int pid)
        {
            App.db.ExecSQLP("delete from eqfilestructdetl where link_eqfilestruct = @p1", new Object[] { id });
            detl.Clear();
        }

        public void AddDetl(int plink_paramtypes, String punt, Int32 pcolnum, String putfnm, String porigunt)
        {
            // The detail is linked to this structure's id and is written only when Save runs.
            EqFileStructDetl newDetl = new EqFileStructDetl(plink_paramtypes,id, punt, pcolnum, putfnm, porigunt);
            detl.Add(newDetl);
        }

        /// <summary>
        /// Returns the first detail for the parameter type, or null when none is mapped.
        /// </summary>
        public EqFileStructDetl GetDetl(int plink_paramtypes)
        {
            foreach (EqFileStructDetl t in detl)
            {
                if (t.link_paramtypes == plink_paramtypes)
                {
                    return t;
                }
            }
            return null;
        }

        public void BindToEquip(int eqid)
        {
            App.db.ExecSQLP(@"update equipment eq set eq.link_eqfilestruct = @p1 where id = @p2", new object[] { id, eqid });
            
        }

        public void CalcK()
        {
            // Factor from the file's depth unit to UNT_M.
            this.depthk = GeoUtils.GetUnitK(this.depthunt, "UNT_M");
        }

        public void CalcK1() {
            // Same as CalcK but converts to UNT_S, overwriting the same depthk.
            this.depthk = GeoUtils.GetUnitK(this.depthunt, "UNT_S");
        }
    }
}
