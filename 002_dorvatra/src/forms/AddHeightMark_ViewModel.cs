/*
 * Keeps editable copies of a BuildingRelief height mark's X, Y, Z, Nm and ParentId so a form can
 * bind to them. The original object changes only when Save passes these values to its Update
 * method. Save, Cancel and Delete set the MustSave and MustDel pair, which the caller reads after
 * the form closes to decide whether to keep or remove the mark.
 */
using System;
using System.Windows;
using dorvatra.models;

namespace dorvatra.forms
{
    public class AddHeightMark_ViewModel
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public String Nm { get; set; }
        public Boolean MustSave { get; private set; }
        public Boolean MustDel { get; private set; }
        public int ParentId { get; set; }

        public Visibility IsDelVisible
        {
            get
            {
                // IsNewRec is set once by the constructor, so a new record never shows the delete
                // control.
                if (IsNewRec) return Visibility.Collapsed;

                return Visibility.Visible;
            }
            
        }

        public BuildingRelief HeightMark { get; private set; }

        private Boolean IsNewRec;

        public AddHeightMark_ViewModel(BuildingRelief pHeightMark, Boolean pIsNewRec)
        {
            this.HeightMark = pHeightMark;
            this.X = HeightMark.X;
            this.Y = HeightMark.Y;
            this.Z = HeightMark.Z;
            this.Nm = HeightMark.Nm;
            this.ParentId = HeightMark.ParentId;
            this.IsNewRec = pIsNewRec;
        }

        public void Save()
        {
            this.HeightMark.Update(this.X, this.Y, this.Z, this.Nm, this.ParentId);
            this.MustSave = true;
            this.MustDel = false;
        }

        public void Cancel()
        {
            this.MustSave = false;
            this.MustDel = false;
        }

        public void Delete()
        {
            // If the user answers No, both flags keep the values they already had.
            if (MessageBox.Show(App.Dict.GetValue("MSG_DEL", "", false).ToString(), App.Dict.GetValue("MSG_DEL", "", false).ToString(), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                this.MustSave = false;
                this.MustDel = true;
            }
        }
    }
}
