/*
 * A window for editing equipment. It lists the equipment of one test type in a tree grouped by
 * equipment type, and edits the selected item's name, parameters, dynamic type and photo.
 * Selecting a tree node calls LoadData, which calls AddParamFields to rebuild the input controls
 * into the tbs and cbs dictionaries, keyed by parameter name, and then fills them from the
 * Equipment record. SaveData and NewData read those same dictionaries back into parameter lists.
 * EquipId holds the id of the loaded item, or null when none is loaded, and the save, delete and
 * photo actions check it. The Equiptypesdynamic_select flag stays false while LoadData sets the
 * combo selections, so the dynamic-type handler saves only on choices made by the user.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using dorvatra.models;
using DBUtil;

namespace dorvatra.forms
{
    /// <summary>
    /// Логика взаимодействия для Equipment_FormList.xaml
    /// </summary>
    public partial class Equipment_FormList : Window
    {
        /// <summary>
        /// Id of the equipment type node selected last, taken from a "t|" tag; NewData writes it as
        /// the new record's type.
        /// </summary>
        private string EquipTypeId;  
        /// <summary>
        /// Id of the loaded equipment as text, or null after a type node is selected; the OK, save,
        /// delete and photo handlers act only when it is not null.
        /// </summary>
        private string EquipId;  
        /// <summary>
        /// Kept as text because it is passed straight into the query parameters and compared with
        /// "1" to "6" when choosing the help page.
        /// </summary>
        private string TestTypeId;
        /// <summary>
        /// True only between the end of LoadData and the next user change of the dynamic-type
        /// combo, so setting SelectedIndex in code does not save.
        /// </summary>
        private bool Equiptypesdynamic_select;

        /// <summary>
        /// ttl is a dictionary key, not literal text; the translated title is copied into FormTitle
        /// so LoadData can restore it when the dynamic type is neither of the two special ids.
        /// </summary>
        public Equipment_FormList(int PTestTypeId = 0, string ttl = "")
        {
            InitializeComponent();
            Title = App.Dict.GetValue(ttl).ToString();
            FormTitle = Title;
            TestTypeId = PTestTypeId.ToString();
            FillTreeView(TestTypeId);
        }
 
        /// <summary>
        /// Rebuilds the whole tree: a bold root node, one node per type from v_equiptypes, and
        /// under each type its equipment ordered by name. Each Tag has the form "kind|id" with kind
        /// r, t or e, which TrvEquip_SelectedItemChanged splits to decide what to load. It runs one
        /// equipment query per type.
        /// </summary>
        private void FillTreeView(string TestType)
        {
            EqImg.Children.Clear();
            TrvEquip.Items.Clear();
            TreeViewItem EquipItem = new TreeViewItem();
            EquipItem.Header = App.Dict.GetValue("EQ_TRV_HDR").ToString();
            EquipItem.FontWeight = FontWeights.Bold;
            // The root also carries two parts so that splitting its tag still yields s[1]; kind
            // "r" matches neither branch of the selection handler, so selecting the root only
            // clears the photo.
            EquipItem.Tag = "r|0";
            TrvEquip.Items.Add(EquipItem);
            ResultData db = App.db.OpenSQLP("select id, nm from v_equiptypes where testtype = @p1", new string[] { TestType });
            foreach (DataRow row in db.Data.Rows)
            {
                TreeViewItem TypeItem = new TreeViewItem();
                TypeItem.Header = row["nm"].ToString();
                TypeItem.Tag = "t|" + row["id"].ToString();
                // Equipment is filtered by both the test type and the equipment type, so each item
                // appears under the node of its own type.
                ResultData dbe = App.db.OpenSQLP("select id, nm from equipment where link_testtypes = @p1 and link_equiptypes = @p2 order by nm", new string[] { TestType, row["id"].ToString() });
                foreach (DataRow rowe in dbe.Data.Rows)
                {
                    TreeViewItem EquipmentItem = new TreeViewItem();
                    EquipmentItem.Header = rowe["nm"].ToString();
                    EquipmentItem.Tag = "e|" + rowe["id"].ToString();
                    TypeItem.Items.Add(EquipmentItem);
                }
                TrvEquip.Items.Add(TypeItem);
                // Expanded after being added, so all equipment is visible without clicking each
                // type.
                TypeItem.ExpandSubtree();
            }
        }

        /// <summary>
        /// Map each control's Name to the control. The keys are parameter names plus "EquipNm" and
        /// "EquipTypesDynamic", so a parameter nm that repeats would make Add throw.
        /// </summary>
        private Dictionary<String, TextBox> tbs = new Dictionary<string, TextBox>();
        private Dictionary<String, ComboBox> cbs = new Dictionary<string, ComboBox>();

        /// <summary>
        /// Добавление элементов ввода параметров для оборудования
        /// </summary>
        private void AddParamFields(string TestType, string idEq)
        {
            // Cleared first so that each load holds only the current item's controls and Add does
            // not meet keys left from the previous item.
            tbs.Clear();
            cbs.Clear();
            GbData.Children.Clear();
            #region Equipment NM
            Grid grid = new Grid();
            Label lNameEq = new Label();
            lNameEq.Content = App.Dict.GetValue("LBL_EQUIPMENT_NM").ToString();
            lNameEq.Name = "LBL_EQUIPMENT_NM";
            lNameEq.Width = 250;
            lNameEq.HorizontalAlignment = HorizontalAlignment.Left;
            lNameEq.VerticalAlignment = VerticalAlignment.Center;
            lNameEq.FontWeight = FontWeights.Normal;
            grid.Children.Add(lNameEq);
            TextBox tb = new TextBox();
            tb.Name = "EquipNm";
            tb.Width = 200;
            tb.HorizontalAlignment = HorizontalAlignment.Right;
            tb.TextWrapping = System.Windows.TextWrapping.Wrap;
            tb.Text = "";
            tb.VerticalAlignment = VerticalAlignment.Center;
            tb.Tag = "";
            tb.TabIndex = 1;
            tb.Width = 200;
            tb.Margin = new Thickness(10, 0, 50, 0);
            tb.FontWeight = FontWeights.Normal;
            grid.Children.Add(tb);
            tbs.Add(tb.Name, tb);
            GbData.Children.Add(grid);
            #endregion
            #region Dynamic Type + for nakonechnik only
            // Only test type "2" gets the dynamic-type combo. It shows mnemo text, while each
            // row's id goes into lEquiptypesdynamic, which LoadData and cbDynType_SelectionChanged
            // use to convert between combo position and stored id.
            if (TestType == "2")
            {
                grid = new Grid();
                Label lDynamicType = new Label();
                lDynamicType.Content = App.Dict.GetValue("LBL_DYNAMIC_TYPE").ToString();
                lDynamicType.Name = "LBL_DYNAMIC_TYPE";
                lDynamicType.Width = 250;
                lDynamicType.HorizontalAlignment = HorizontalAlignment.Left;
                lDynamicType.VerticalAlignment = VerticalAlignment.Center;
                lDynamicType.FontWeight = FontWeights.Normal;
                grid.Children.Add(lDynamicType);
                ComboBox cb = new ComboBox();
                cb.Name = "EquipTypesDynamic";
                cb.Width = 80;
                cb.HorizontalAlignment = HorizontalAlignment.Right;
                cb.SelectionChanged += cbDynType_SelectionChanged;
                // Rows are limited to the current interface language through App.idLng.
                ResultData rl = App.db.OpenSQLP("select id, mnemo from V_EQUIPTYPESDYNAMIC where lng = @p1", new object[] { App.idLng });
                foreach (DataRow r in rl.Data.Rows)
                {
                    cb.Items.Add(r["mnemo"].ToString());
                    lEquiptypesdynamic.Add(DBUtil.Helper.getInt(r["id"].ToString()));
                    cb.VerticalAlignment = VerticalAlignment.Center;
                    cb.Tag = "";
                    cb.TabIndex = 2;
                    cb.Margin = new Thickness(10, 0, 50, 0);
                    cb.FontWeight = FontWeights.Normal;
                }
                grid.Children.Add(cb);
                cbs.Add(cb.Name, cb);
                GbData.Children.Add(grid);
            }

            #endregion
            #region EPR.DrillingSysEff
            // The group box and wrap panel are created lazily, on the first parameter whose mnemo
            // contains EPR_DRILLINGSYSEFF; all such parameters then share this one panel instead
            // of getting their own grid rows.
            System.Windows.Controls.GroupBox GBDSE = null;
            System.Windows.Controls.WrapPanel WPDSE = null;
            bool DSE = false;
            #endregion
            #region Params   
            // Gets the parameter types linked to the equipment's type through
            // rmm_eqtypes_eqptypes, limited to this test type and ordered by ord, which sets the
            // order of the rows on screen.
            string Query = @"select et.id, et.nm, et.mnemo, et.unitsmnemo, et.datatype from eqparamtypes et join rmm_eqtypes_eqptypes ree on et.id = ree.link_eqptypes join equipment eq on eq.link_equiptypes = ree.link_eqtypes where et.link_testtypes = @p1 and eq.id = @p2 order by ord";
            ResultData r2 = App.db.OpenSQLP(Query, new object[] { TestType, idEq });
            foreach (DataRow row in r2.Data.Rows)
            {
                grid = new Grid();
                grid.Name = row["nm"].ToString() + "grid";
                // DSE is worked out again for every row, so normal and drilling-efficiency
                // parameters can alternate in any order.
                if (row["mnemo"].ToString().IndexOf("EPR_DRILLINGSYSEFF") >= 0)
                {
                    DSE = true;
                }
                else
                {
                    DSE = false;
                }

                if (DSE && GBDSE == null)
                {
                    GBDSE = new System.Windows.Controls.GroupBox();
                    GBDSE.Header = App.Dict.GetValue("EPR_DRILLINGSYSEFFG").ToString();
                    WPDSE = new System.Windows.Controls.WrapPanel();
                    GBDSE.Content = WPDSE;
                    GbData.Children.Add(GBDSE);
                }
                Label lLabel = new Label();
                lLabel.Content = App.Dict.GetValue(row["mnemo"].ToString()).ToString();
                lLabel.Name = row["nm"].ToString() + "Lbl";
                lLabel.Width = 250;
                lLabel.HorizontalAlignment = HorizontalAlignment.Left;
                lLabel.VerticalAlignment = VerticalAlignment.Center;
                lLabel.FontWeight = FontWeights.Normal;
                if (!DSE)
                {
                    grid.Children.Add(lLabel);
                }
                else
                {
                    // NaN is WPF's Auto width, so inside the wrap panel the label sizes to its
                    // text instead of taking the fixed 250.
                    lLabel.Width = Double.NaN;
                    WPDSE.Children.Add(lLabel);
                }
                // For drilling-efficiency rows the grid holding this unit label is not added to
                // GbData (see the final check of the loop), so their unit is not displayed.
                Label label = new Label();
                label.Content = App.Dict.GetValue(row["unitsmnemo"].ToString()).ToString();
                label.Name = row["nm"].ToString() + "LblUnit";
                label.Width = 50;
                label.HorizontalAlignment = HorizontalAlignment.Right;
                label.VerticalAlignment = VerticalAlignment.Center;
                label.FontWeight = FontWeights.Normal;
                grid.Children.Add(label);

                // datatype is a "|"-separated code. A single "S", "F" or "I" gives a text box,
                // while "I" followed by dictionary keys gives a combo. For example, "I|K1|K2"
                // builds a combo with the translations of K1 and K2, and "F" builds a text box.
                // Any other shape, such as "F|x", builds no input.
                string[] ss = row["datatype"].ToString().Split('|');
                if (ss[0] == "S" || ss[0] == "F" || ss[0] == "I")
                {
                    if (ss.Length == 1)
                    {
                        TextBox t = new TextBox();
                        t.Name = row["nm"].ToString();
                        tbs.Add(row["nm"].ToString(), t);
                        t.Text = "";
                        t.Width = 80;
                        t.HorizontalAlignment = HorizontalAlignment.Right;
                        t.VerticalAlignment = VerticalAlignment.Center;
                        t.Margin = new Thickness(0, 0, 50, 0);
                        t.FontWeight = FontWeights.Normal;
                        if (!DSE)
                        {
                            grid.Children.Add(t);
                        }
                        else
                        {
                            t.Margin = new Thickness(2);
                            t.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                            WPDSE.Children.Add(t);
                        }
                    }
                }
                if (ss[0] == "I" && ss.Length > 1)
                {
                    ComboBox cb = new ComboBox();
                    // Every token except the leading "I" becomes an option, so an option's
                    // position is the index that SaveData stores and LoadData restores.
                    foreach (string t in ss)
                    {
                        if (t != "I")
                        {
                            cb.Items.Add(App.Dict.GetValue(t).ToString());
                        }
                    }
                    cb.Name = row["nm"].ToString();
                    cbs.Add(row["nm"].ToString(), cb);
                    cb.Width = 80;
                    cb.Margin = new Thickness(0, 0, 50, 0);
                    cb.HorizontalAlignment = HorizontalAlignment.Right;
                    cb.VerticalAlignment = VerticalAlignment.Center;
                    cb.FontWeight = FontWeights.Normal;
                    if (!DSE)
                    {
                        grid.Children.Add(cb);
                    }
                    else
                    {
                        cb.Margin = new Thickness(2);
                        cb.HorizontalAlignment = HorizontalAlignment.Left;
                        WPDSE.Children.Add(cb);
                    }
                    // This handler also fires when LoadData sets SelectedIndex from stored data,
                    // not only on user changes.
                    cb.SelectionChanged += this.cb_SelectionChanged;

                }
                // Only normal parameters get their own row; drilling-efficiency inputs already sit
                // in WPDSE.
                if (!DSE)
                {
                    GbData.Children.Add(grid);
                }
            }
            #endregion
        }
        /// <summary>
        /// Событие при выборе типа оборудования: заполнение удельной энергии удара, массы молота и высоты падения
        /// </summary>
        private void cb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Fills presets only for the combo named "TypeEquip", and requires the text boxes
            // SpecBlowEnergy, HmWeight and Flight to exist in tbs. Index 0 gives 280/30/40, 1
            // gives 1120/60/80 and 2 gives 2800/120/100. Any other index, including the -1 set
            // while resetting, leaves the text boxes unchanged. Because LoadData also sets this
            // index, the values finally shown depend on whether TypeEquip comes before or after
            // those three parameters in eq.EqParams.
            var nm = (ComboBox)sender;
            if (nm.Name == "TypeEquip")
            {
                if (nm.SelectedIndex == 0)
                {
                    tbs["SpecBlowEnergy"].Text = "280";
                    tbs["HmWeight"].Text = "30";
                    tbs["Flight"].Text = "40";
                }
                if (nm.SelectedIndex == 1)
                {
                    tbs["SpecBlowEnergy"].Text = "1120";
                    tbs["HmWeight"].Text = "60";
                    tbs["Flight"].Text = "80";
                }
                if (nm.SelectedIndex == 2)
                {
                    tbs["SpecBlowEnergy"].Text = "2800";
                    tbs["HmWeight"].Text = "120";
                    tbs["Flight"].Text = "100";
                }
            }
        }
        /// <summary>
        /// Событие при выборе типа конуса / штанги
        /// </summary>
        private void cbDynType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The flag is cleared first and restored only at the end of LoadData. The selected
            // position is converted to an id through lEquiptypesdynamic and saved on the static eq
            // with Save, and the form is then reloaded so the title and fields follow the new
            // type.
            if (Equiptypesdynamic_select)
            {
                Equiptypesdynamic_select = false;
                ComboBox cb = (ComboBox)sender;
                if (EquipId != null)
                {
                    eq.link_eqtypes_dynamic = lEquiptypesdynamic[cb.SelectedIndex].ToString();
                    eq.Save();
                    LoadData(eq.id.ToString());
                }
            }
        }

        /// <summary>
        /// Holds dynamic-type ids in the same order as they were added to the combo, so a combo
        /// index can be turned into an id and back.
        /// </summary>
        List<int> lEquiptypesdynamic = new List<int>();        

        /// <summary>
        /// The title set by the constructor, restored when equipment has no special dynamic type.
        /// </summary>
        private String FormTitle = "";

        /// <summary>
        /// Загрузка данных в форму с указанным Id
        /// </summary>
        private void LoadData(string id)
        {
            // Lowered before the controls are rebuilt and filled, so that SelectionChanged events
            // raised while filling do not save anything.
            Equiptypesdynamic_select = false;

            AddParamFields(TestTypeId.ToString(), id);
            foreach (TextBox t in tbs.Values)
            {
                t.Text = "";
            }
            foreach (ComboBox cb in cbs.Values)
            {
                cb.SelectedIndex = -1;
            }
            // "0" means a type node is selected: there is no record to read, so only the name and
            // FileFormat are cleared.
            if (id != "0")
            {
                EquipId = id;
                // Stored in the static eq, which cbDynType_SelectionChanged later changes and
                // saves.
                eq = Equipment.Select(id, true);
                tbs["EquipNm"].Text = eq.nm;
                tb_eq_img.Text = eq.imgfn;
                if (eq.testtype == "2")
                {
                    // IndexOf returns -1 when the stored id is not in the list, which leaves the
                    // combo box with no selection, as for new equipment, which has none stored.
                    cbs["EquipTypesDynamic"].SelectedIndex = lEquiptypesdynamic.IndexOf(DBUtil.Helper.getInt(eq.link_eqtypes_dynamic));
                    if (eq.link_eqtypes_dynamic == "1") //штанга
                    {
                        Title = App.Dict.GetValue("TTL_SAMPLERTEST").ToString();
                    }
                    else if (eq.link_eqtypes_dynamic == "2") //конус
                    {
                        Title = App.Dict.GetValue("TTL_CONETEST").ToString();
                    }
                    else
                    {
                        Title = FormTitle;
                    }
                }
                ShowEqImg();
                // Single-character types fill a text box according to the type, and longer types
                // set the combo index from intval. The empty catch blocks skip parameters that
                // have no control in tbs or cbs, so such a parameter leaves the form as it is.
                foreach (EquipParams p in eq.EqParams)
                {
                    if (p.datatype.Length == 1)
                    {
                        if (p.datatype == "F")
                        {
                            try
                            {
                                tbs[p.nm].Text = p.dblval.ToString();
                            }
                            catch
                            {
                            }
                        }
                        else if (p.datatype == "I")
                        {
                            try
                            {
                                tbs[p.nm].Text = p.intval.ToString();
                            }
                            catch
                            {
                            }
                        }
                        else if (p.datatype == "S")
                        {
                            try
                            {
                                tbs[p.nm].Text = p.strval.ToString();
                            }
                            catch
                            {
                            }
                        }
                    }
                    else
                    {
                        try
                        {
                            // intval is the index that SaveData wrote from SelectedIndex, for
                            // example 1 for the second option.
                            this.cbs[p.nm].SelectedIndex = p.intval;
                        }
                        catch
                        {
                        }
                    }
                }

            }
            else
            {
                EquipId = null;
                tbs["EquipNm"].Text = "";
                FileFormat.Text = "";
            }
            // Raised only after every selection has been set, so the next change to the
            // dynamic-type combo comes from the user.
            Equiptypesdynamic_select = true;
        }
        /// <summary>
        /// Сохранение данных
        /// </summary>
        private void SaveData(string Id)
        {
            // Builds a new Equipment with only the id, the name and the parameters, and calls
            // SavePart. The dynamic-type combo is skipped because its value is saved on its own in
            // cbDynType_SelectionChanged, and EquipNm is skipped because it is nm. Combo values
            // are stored as index text, "-1" when nothing is selected.
            if (Id != "0")
            {
                Equipment eq = new Equipment();
                eq.id = int.Parse(Id);
                eq.nm = tbs["EquipNm"].Text;
                eq.EqParams = new List<EquipParams>();
                foreach (ComboBox cb in this.cbs.Values)
                {
                    if (cb.Name != "EquipTypesDynamic")
                        eq.AddParam(cb.Name, cb.SelectedIndex.ToString());
                }
                foreach (TextBox t in tbs.Values)
                {
                    if (t.Name != "EquipNm")
                        eq.AddParam(t.Name, t.Text);
                }
                eq.SavePart();
            }
        }
        private void DelData(string Id)
        {
            // Id "0" stands for no equipment, so nothing is deleted for it.
            if (Id != "0")
            {
                Equipment eq = new Equipment();
                eq.id = int.Parse(Id);
                eq.Delete();
            }
        }
        private void NewData()
        {
            // The new id comes from App.db.GetId, and the type from the type node last selected,
            // since EquipTypeId is set only on type nodes. The parameters are read from whatever
            // controls LoadData("0") built.
            Equipment eq = new Equipment();
            eq.id = App.db.GetId("equipment");
            eq.nm = tbs["EquipNm"].Text;
            eq.testtype = TestTypeId;
            eq.equiptype = EquipTypeId;
            eq.EqParams = new List<EquipParams>();
            foreach (ComboBox cb in this.cbs.Values)
            {
                if (cb.Name != "EquipTypesDynamic")
                    eq.AddParam(cb.Name, cb.SelectedIndex.ToString());
            }
            foreach (TextBox t in tbs.Values)
            {
                if (t.Name != "EquipNm")
                    eq.AddParam(t.Name, t.Text);
            }
            eq.Create();
        }

        /// <summary>
        /// Static, so it is shared by every open instance of this window; LoadData sets it and the
        /// dynamic-type handler saves it.
        /// </summary>
        public static Equipment eq;
        public static EquipParams ep;

        /// <summary>
        /// Событие при выборе элемента в дереве оборудования
        /// </summary>
        private void TrvEquip_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // NewValue is null when FillTreeView clears the tree, and that case is skipped.
            TreeViewItem TvItem = (TreeViewItem)e.NewValue;
            if (TvItem != null)
            {
                EqImg.Children.Clear();
                string[] s = TvItem.Tag.ToString().Split('|');
                string sId = s[1];
                string sType = s[0];
                // On equipment nodes delete and save are shown, and on type nodes only new is
                // shown; for the root the buttons stay as they were.
                if (sType == "e")
                {
                    BTN_DEL.Visibility = Visibility.Visible;
                    BTN_SAV.Visibility = Visibility.Visible;
                    BTN_NEW.Visibility = Visibility.Hidden;
                    LoadData(sId);
                }
                else if (sType == "t")
                {
                    BTN_DEL.Visibility = Visibility.Hidden;
                    BTN_SAV.Visibility = Visibility.Hidden;
                    BTN_NEW.Visibility = Visibility.Visible;
                    LoadData("0");
                    // Set after LoadData("0"), which itself sets EquipId to null, so the form is
                    // then ready for NewData.
                    EquipTypeId = sId;
                }
            }
        }


        #region Обработчики втавленных в форму кнопок

        private void BTN_CANCEL_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        private void BTN_OK_Click(object sender, RoutedEventArgs e)
        {
            // Saves only when equipment is loaded, and closes in either case.
            if (EquipId != null)
            {
                SaveData(EquipId);
            }
            this.Close();
        }
        private void BTN_SAV_Click(object sender, RoutedEventArgs e)
        {
            if (EquipId != null)
            {
                SaveData(EquipId);
            }
        }
        private void BTN_NEW_Click(object sender, RoutedEventArgs e)
        {
            // The tree is rebuilt so the new item appears; its selection is cleared, so the user
            // must pick a node again.
            NewData();
            FillTreeView(TestTypeId);
        }
        private void BTN_DEL_Click(object sender, RoutedEventArgs e)
        {
            // The same dictionary text is used for both the message and the caption; only Yes with
            // equipment loaded deletes and rebuilds the tree.
            MessageBoxResult MBR = MessageBox.Show(App.Dict.GetValue("MSG_DEL").ToString(), App.Dict.GetValue("MSG_DEL").ToString(), MessageBoxButton.YesNo);
            switch (MBR)
            {
                case MessageBoxResult.Yes:
                    if (EquipId != null)
                    {
                        DelData(EquipId);
                        FillTreeView(TestTypeId);
                    }
                    break;
                case MessageBoxResult.No:
                    break;
            }
        }

        #endregion 
        /// <summary>
        /// Загрузка файла с фотографией оборудования
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog _Dlg = new OpenFileDialog();
            _Dlg.Filter = "*.jpg, *.png, *.bmp|*.jpg;*.jpeg;*.png;*.bmp";
            // The dialog opens only when equipment is loaded, because AddEqImg writes to the row
            // with id EquipId.
            if (EquipId != null)
            {
                if ((bool)_Dlg.ShowDialog())
                    AddEqImg(_Dlg.FileName);
            }
        }
        /// <summary>
        /// Добавление файла с фотографией в БД
        /// </summary>
        /// <param name="fn"></param>
        private void AddEqImg(string fn)
        {
            // The full path is passed for @p1 and the bare file name for @p2, and the picture is
            // then read back from the database with ShowEqImg rather than from the file.
            App.db.PutFileToBlob("update equipment set img = @p1, imgfn = @p2 where id = @p3", new string[] { fn, System.IO.Path.GetFileName(fn), EquipId }, true, true);
            ShowEqImg();
        }
        /// <summary>
        /// Загрузка файла с фотографией оборудования в форму
        /// </summary>
        private void ShowEqImg()
        {
            // Reads the stored picture of EquipId; when the column is DBNull the panel is left
            // empty after being cleared.
            ResultData rd = App.db.OpenSQLP("select img from equipment where id = @p1", new string[] { EquipId });
            EqImg.Children.Clear();
            foreach (DataRow row in rd.Data.Rows)
            {
                if (row["img"] != DBNull.Value)
                {
                    byte[] imgs = (byte[])row["img"];
                    MemoryStream ms = new MemoryStream(imgs);
                    BitmapImage source = new BitmapImage();
                    source.BeginInit();
                    source.StreamSource = ms;
                    source.EndInit();
                    Image image = new Image();
                    image.Source = source;
                    // Stretch.Fill sized to EqImg's own Width and Height, so the picture fills the
                    // panel without keeping its aspect ratio.
                    image.Stretch = Stretch.Fill;
                    image.Width = EqImg.Width;
                    image.Height = EqImg.Height;
                    EqImg.Children.Add(image);
                }
            }
        }

        private void BTN_HELP_Click(object sender, RoutedEventArgs e)
        {
            App.OpenHelp("#_Toc506739922");
        }

        private void Help_Click(object sender, RoutedEventArgs e)
        {
            // The splash is shown while the help form is built and closed just before the modal
            // dialog opens. Test types 1 to 6 choose the page "Equipment_FormList" plus the
            // number, and any other value keeps the form made without arguments.
            SplashScreen ss = new SplashScreen("Resources/SplashScreen.png");
            ss.Show(false);

            info_help_Form fHelp = new info_help_Form();
            if (TestTypeId == "1")
            {
                fHelp = new info_help_Form("Equipment_FormList1", 1);            
            }
            if (TestTypeId == "2")
            {
                fHelp = new info_help_Form("Equipment_FormList2", 1);            
            }
            if (TestTypeId == "3")
            {
                fHelp = new info_help_Form("Equipment_FormList3", 1);                   
            }
            if (TestTypeId == "4")
            {
                fHelp = new info_help_Form("Equipment_FormList4", 1);                   
            }
            if (TestTypeId == "5")
            {
                fHelp = new info_help_Form("Equipment_FormList5", 1);                   
            }
            if (TestTypeId == "6")
            {
                fHelp = new info_help_Form("Equipment_FormList6", 1);                   
            }
            ss.Close(TimeSpan.Zero);
            fHelp.ShowDialog();
            fHelp = null;
        }        

        /// <summary>
        /// Удаление фото оборудования
        /// </summary>
        private void DelEqImg(object sender, RoutedEventArgs e)
        {
            if (EquipId != "")
            {
                // Sets both img and imgfn to null, and ShowEqImg then finds DBNull and leaves the
                // panel empty.
                App.db.ExecSQLP("update equipment set img = @p1, imgfn = @p2 where id = @p3", new object[] { null, null, EquipId }, true, true);
                ShowEqImg();
            }
        }
    }
}
