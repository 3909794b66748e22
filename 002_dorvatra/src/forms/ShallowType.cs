/*
 * Builds a named record, tagged with a method value, that holds lists of sections and drains, each
 * stored as a name plus a type value. ShallowType starts with empty observable collections, and
 * its add methods append to them, so anything watching the lists is notified of each addition. No
 * checks are made for null or duplicate entries.
 */
using System;
using System.Collections.ObjectModel;

namespace dorvatra.forms
{
    public class ShallowType
    {
        public String name { get; set; }
        public ObservableCollection<ShallowSection> sectionList { get; set; }
        public ObservableCollection<ShallowDrain> drainList { get; set; }
        public MethodType method;

        /// <summary>
        /// Both lists are created here, so the add methods work on a new instance unless a caller
        /// replaces a list through its public setter.
        /// </summary>
        public ShallowType(MethodType pMethod, String pName)
        {
            method = pMethod;
            name = pName;
            sectionList = new ObservableCollection<ShallowSection>();
            drainList = new ObservableCollection<ShallowDrain>();
        }

        public void AddSection (ShallowSection pSection)
        {
            sectionList.Add(pSection);
        }

        public void AddDrain(ShallowDrain pDrain)
        {
            drainList.Add(pDrain);
        }
    }

    public class ShallowDrain
    {
        /// <summary>
        /// Name can only be set by the constructor, while Type is a public field and stays writable
        /// afterwards.
        /// </summary>
        public String Name { get; private set; }
        public DrainType Type;
        public ShallowDrain(String pName, DrainType pType)
        {
            Name = pName; Type = pType;
        }
    }

    public class ShallowSection
    {
        public String Name { get; private set; }
        public SectionType Type;
        public ShallowSection(String pName, SectionType pType)
        {
            Name = pName; Type = pType;
        }
    }
}
