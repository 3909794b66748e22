/*
 * Builds an edit window at runtime by reflecting over the public instance fields of a Model. It
 * creates one labelled TextBox per field, skipping "id" and any name in hiddenControls, and keeps
 * each box in a dictionary keyed by the field name. The constructor calls model.Select(id) before
 * CreateUI, so the boxes show whatever the fields hold after that call. On save, getData writes
 * the text back into int, double and string fields. The model is then saved under its id, or
 * created when the id is 0 or less.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DBUtil;
using ClosedXML.Excel;
using dorvatra.models;
using System.Data.SqlClient;
using System.IO;
using Microsoft.Win32;

namespace dorvatra.common
{
    /// <summary>
    /// Interaction logic for Dictionary_Form.xaml
    /// </summary>
    public partial class Dictionary_Form : Window
    {
        /// <summary>
        /// TextBoxes keyed by the exact field name; getData matches these keys against field names,
        /// so the two must stay identical.
        /// </summary>
        Dictionary<string, FrameworkElement> controls = new Dictionary<string, FrameworkElement>();
        Model model;
        int id;
        string[] hiddenControls;
        /// <summary>
        /// id_ defaults to 0, which btnSave_Click treats as a new record; p_hiddenControls may be
        /// null.
        /// </summary>
        public Dictionary_Form(string s_Title, Model model_, int id_ = 0, string[] p_hiddenControls = null)
        {
            InitializeComponent();
            this.Title = s_Title; this.model = model_; this.id = id_;
            this.model.Select(id);
            this.hiddenControls = p_hiddenControls;
            CreateUI();
        }

        public void CreateUI()
        {
            Type type = this.model.GetType();

            var StkPnl = new StackPanel();
            StkPnl.Orientation = Orientation.Vertical;
            StkPnl.Margin = new Thickness(10, 0, 10, 0);
            StkPnl.VerticalAlignment = VerticalAlignment.Stretch;
            StkPnl.HorizontalAlignment = HorizontalAlignment.Stretch;

            try
            {
                // Only public instance fields are shown; properties and non-public fields get no
                // control.
                FieldInfo[] myFieldInfo = type.GetFields(BindingFlags.Public | BindingFlags.Instance);
                for (int i = 0; i < myFieldInfo.Length; i++)
                {
                    // The id field is never editable; the comparison ignores case, so "Id" and
                    // "ID" are skipped as well.
                    if (!myFieldInfo[i].Name.ToLower().Equals("id"))
                    {

                        // Field names found in hiddenControls, matched without regard to case, get
                        // no row and no dictionary entry, so getData leaves them unchanged.
                        if (this.hiddenControls != null)
                        {
                            bool BREAK = false;
                            foreach (var control in this.hiddenControls)
                            {
                                if (myFieldInfo[i].Name.ToLower().Equals(control.ToLower()))
                                {
                                    BREAK = true;
                                    break;
                                }
                            }
                            if (BREAK) continue;
                        }

                        var StkPnl_ = new StackPanel();
                        StkPnl_.Orientation = Orientation.Horizontal;
                        StkPnl_.Margin = new Thickness(1, 1, 1, 1);
                        StkPnl_.HorizontalAlignment = HorizontalAlignment.Stretch;

                        var label = new Label();
                        label.Width = 150;
                        label.Content = myFieldInfo[i].Name;
                        label.HorizontalAlignment = HorizontalAlignment.Left;
                        label.VerticalAlignment = VerticalAlignment.Center;
                        StkPnl_.Children.Add(label);

                        var txtBox_ = new TextBox();
                        txtBox_.Width = 200;

                        // The box name doubles as the dictionary key below.
                        txtBox_.Name = myFieldInfo[i].Name;
                        txtBox_.HorizontalAlignment = HorizontalAlignment.Right;
                        txtBox_.VerticalAlignment = VerticalAlignment.Center;
                        // Type.ToString gives the full type name, so double and float fields take
                        // this branch; the value is widened to double and passed to Helper.DblToSt
                        // with 2.
                        if (myFieldInfo[i].FieldType.ToString() == "System.Double" || myFieldInfo[i].FieldType.ToString() == "System.Single")
                        {
                            txtBox_.Text = Helper.DblToSt(Convert.ToDouble(myFieldInfo[i].GetValue(this.model)), 2);
                        }
                        else
                        {
                            // Convert.ToString turns a null field into an empty string.
                            txtBox_.Text = Convert.ToString(myFieldInfo[i].GetValue(this.model));
                        }
                        controls.Add(txtBox_.Name, txtBox_);
                        StkPnl_.Children.Add(txtBox_);
                        StkPnl.Children.Add(StkPnl_);
                    }
                }

                // The whole field list sits in a ScrollViewer so long models stay reachable; the
                // viewer is added to the XAML grid only if every step above succeeded.
                var g = new ScrollViewer();
                g.Content = StkPnl;
                grid.Children.Add(g);

            }
            catch (Exception e)
            {
                // Any failure while building is only written to the console, so the window can
                // open with no fields.
                Console.WriteLine("Exception : {0}", e.Message);
            }
        }

        /// <summary>
        /// Copies each box's text back into the field of the same name. Only Int32, Double and
        /// String fields are written, so a float field is shown but never updated. int.Parse throws
        /// FormatException on text such as "" or "abc", and fields handled earlier in the loop keep
        /// their new values.
        /// </summary>
        public void getData()
        {
            Type type = this.model.GetType();
            FieldInfo[] myFieldInfo = type.GetFields(BindingFlags.Public | BindingFlags.Instance);
            foreach (var c in this.controls)
            {
                for (int i = 0; i < myFieldInfo.Length; i++)
                {
                    if (myFieldInfo[i].Name.Equals(c.Key))
                    {
                        var txtBox_ = (TextBox)c.Value;
                        var myValue = myFieldInfo[i].FieldType.ToString();
                        if (myValue == "System.Int32")
                        {
                            myFieldInfo[i].SetValue(this.model, int.Parse(txtBox_.Text));
                        }
                        if (myValue == "System.Double")
                        {
                            myFieldInfo[i].SetValue(this.model, Helper.getDbl(txtBox_.Text));
                        }
                        if (myValue == "System.String")
                        {
                            myFieldInfo[i].SetValue(this.model, txtBox_.Text);
                        }
                    }
                }
            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A parse failure stops the save, so neither Save nor Create runs.
                getData();
            }
            catch (FormatException)
            {
                MessageBox.Show("An integer field contains a value that is not a valid number.", this.Title);
                return;
            }

            // A positive id means the form was opened for an existing row; 0, the default, creates
            // a new one.
            if (this.id > 0)
            {
                this.model.Save(this.id);
            }
            else {
                this.model.Create();
            }
            // Setting DialogResult tells the caller of ShowDialog that the record was stored.
            DialogResult = true;
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            this.Close();
        }
    }
}
