/*
 * Holds one regulation option row: a name, a calculation method id, a type name resolved through
 * the dictionary, and four numeric coefficients with string wrappers for text binding. Values
 * arrive only through the constructor. Save always inserts a new regoptions row and never updates,
 * so the caller must clear the table first, as RegOptions.Save does.
 */
using System;
using DBUtil;

namespace dorvatra.models
{
    public class RegOption
    {
        public string nm { get; set; }
        public int cmid { get; set; }
        private string cmnm { get; set; }
        private string ctnm { get; set; }
        /// <summary>
        /// Resolves ctnm through App.Dict on every read; the empty setter discards any assigned
        /// value.
        /// </summary>
        public string ctnmst
        {
            get
            {
                return App.Dict.GetValue(ctnm, "", false).ToString();
            }
            set { }
        }
        private string chkd { get; set; }
        /// <summary>
        /// True only when chkd is exactly "1"; any other text, including null, gives false.
        /// </summary>
        private Boolean ischkd
        {
            get
            {
               return chkd == "1";
            }
        }
        public Double a { get; set; }
        public Double b { get; set; }
        public Double w { get; set; }
        public Double gammaz { get; set; }

        /// <summary>
        /// Text views of the coefficients: getters use double.ToString with the current culture,
        /// and setters parse the text back through Helper.getDbl.
        /// </summary>
        public string ast
        {
            get { return a.ToString(); }
            set { a = Helper.getDbl(value); }
        }
        public string bst
        {
            get { return b.ToString(); }
            set { b = Helper.getDbl(value); }
        }
        public string wst
        {
            get { return w.ToString(); }
            set { w = Helper.getDbl(value); }
        }
        public string gammazst
        {
            get { return gammaz.ToString(); }
            set { gammaz = Helper.getDbl(value); }
        }

        public string equation { get; set; }

        public RegOption(string pnm, string pctnm, int pcmid, string pcmnm, string pchkd, Double pa, Double pb, Double pw, Double pgammaz, string pequation)
        {
            nm = pnm;
            ctnm = pctnm;
            cmid = pcmid;
            cmnm = pcmnm;
            chkd = pchkd;
            a = pa;
            b = pb;
            w = pw;
            gammaz = pgammaz;
            equation = pequation;
        }

        /// <summary>
        /// Writes cmid to link_calcmethods and chkd as its stored string, along with nm and the
        /// four coefficients; cmnm, ctnm and equation are not persisted.
        /// </summary>
        public void Save()
        {
            App.db.ExecSQLP("insert into regoptions (link_calcmethods, nm, checked, a, b, w, gammaz) values (@p1, @p2, @p3, @p4, @p5, @p6, @p7)", new object[] { cmid, nm, chkd, a, b, w, gammaz}, true, true);
        }
    }
}
