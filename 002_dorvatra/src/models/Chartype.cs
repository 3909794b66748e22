/*
 * Describes a characteristic type with its units and localized name, and persists only
 * user-defined ones. The constructor takes an id of 0 to mean "new" and draws a fresh id from the
 * chartypes sequence. Save writes the chartypes row, then stores the display name in the
 * dictionary table for the current language and reloads App.Dict, so later lookups through that
 * dictionary see the new name. Rows that are not user characteristics are never written or deleted
 * here.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace dorvatra.models
{
    public class Chartype : IGeoModelSrcData
    {
        public int id { get; private set; }
        public string charnm { get; set; }
        public string utfnm { get; set; }
        public string nm { get; set; }
        public string mnemo { get; set; }
        public bool userChar { get; private set; }
        public bool geomUse { get; private set; }
        public string paramNM { get; private set; }

        public string unitsMnemo { get; set; }
        public String unitsName
        {
            get { return this.unitsNm; }
        }
        public String unitsNm
        {
            // Resolves the units mnemonic to its text through App.Dict on every read, so it
            // reflects the dictionary as last loaded.
            get { return App.Dict.GetValue(unitsMnemo, "", false).ToString(); }
        }
        
        public String Name
        {
            get { return charnm; }
        }

        public List<Unit> unitList { get { return App.UnitList; } }

        public Chartype(int pid, string pcharnm, string putfnm, string pnm, string pmnemo, string punitsMnemo, bool puserChar = true, bool pgeomUse = false, string pparamNM = "")
        {
            id = pid;
            // Passing 0 as pid allocates a new id, so the object can be saved as a new row.
            if (id == 0)
            {
                id = App.db.GetId("chartypes", false, true);
            }
            charnm = pcharnm;
            utfnm = putfnm;
            nm = pnm;
            mnemo = pmnemo;
            unitsMnemo = punitsMnemo;
            userChar = puserChar;
            geomUse = pgeomUse;
            paramNM = pparamNM;
        }

        public void Save()
        {
            // Non-user characteristics are left untouched: the whole save is skipped for them.
            if (userChar)
            {
                String ui = "1";
                App.db.ExecSQLP("update or insert into chartypes (id, nm, mnemo, unitsmnemo, utfnm, user_char) values(@p1, @p2, @p3, @p4, @p5, @p6)",
                    new Object[] { id, nm, mnemo, unitsMnemo, utfnm, ui }, true, true);
                // An empty name skips the dictionary write and reload, so no blank dictionary
                // entry is created.
                if (charnm != "")
                {
                    // The dictionary row is matched on mnemo plus language, so saving again in the
                    // same language overwrites the name rather than adding a duplicate.
                    App.db.ExecSQLP("update or insert into dictionary (mnemo, link_languages, shortname) values (@p1, @p2, @p3) matching (mnemo, link_languages) ", new Object[] { mnemo, App.idLng, charnm }, true, true);
                    App.Dict.Load();
                }
            }

        }
        public void Delete()
        {
            // Deletes only the chartypes row; the dictionary name written by Save stays in place.
            if (userChar)
            {
                App.db.ExecSQLP("delete from chartypes where id = @p1", new Object[] { id }, true, true);
            }
        }
    }
}
