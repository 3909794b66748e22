using System.Collections.Generic;

namespace dorvatra.models
{
    /// <summary>
    /// The calculation methods chosen at one test place for the characteristics of one soil
    /// class.
    /// </summary>
    public class TPCalcMethodsList
    {
        private TestPlace owner;

        public int tpid { get; set; }
        public SoilTypeClass soiltypeclass { get; set; }
        public List<TPCalcMethod> TPCalcMethods { get; set; }

        public string soiltypeclassmnemo
        {
            get { return soiltypeclass != null ? soiltypeclass.mnemo : ""; }
        }

        public TPCalcMethodsList(TestPlace powner, SoilTypeClass psoiltypeclass)
        {
            owner = powner;
            tpid = powner != null ? powner.id : 0;
            soiltypeclass = psoiltypeclass;
            TPCalcMethods = new List<TPCalcMethod>();
        }

        /// <summary>
        /// Replaces the stored choices of the test place for this soil class with the list.
        /// </summary>
        public void Save()
        {
            if (soiltypeclass == null)
            {
                return;
            }
            App.db.ExecSQLP("delete from rmm_tp_calcmethods where link_testplaces = @p1 and link_soiltypeclasses = @p2", new object[] { tpid, soiltypeclass.id });
            foreach (TPCalcMethod m in TPCalcMethods)
            {
                if (m.cmid > 0 && m.chartype != null)
                {
                    App.db.ExecSQLP("insert into rmm_tp_calcmethods (id, link_testplaces, link_soiltypeclasses, link_chartypes, link_calcmethods) values (@p1, @p2, @p3, @p4, @p5)",
                        new object[] { App.db.GetId("rmm_tp_calcmethods"), tpid, soiltypeclass.id, m.chartype.id, m.cmid });
                }
            }
            // The test place reads its choices again on next use.
            TestPlace tp = owner ?? (App.prj != null ? App.prj.GetTestPlace(tpid) : null);
            if (tp != null)
            {
                tp.ReloadTPCM();
            }
        }
    }
}
