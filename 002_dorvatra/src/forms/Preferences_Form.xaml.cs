/*
 * Builds a settings editor with two panes: a tree of setting groups, and a panel of controls for
 * the settings in the chosen group. Changing the tree selection first saves the shown controls,
 * then rebuilds the panel from the settings rows of the new group. Each row's datatype code picks
 * the controls it gets. The control dictionaries and ClickMap hold only the current group's
 * controls, are cleared on every rebuild, and are read by SaveData. Colours and image files are
 * saved at once in their handlers. Text, folder, font and choice values are saved only through
 * SaveData, on a group change or OK. If a group has an image, clicking marked spots on it opens
 * the font dialog for the matching setting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;
using System.Windows.Interop;

namespace dorvatra.forms
{
    /// <summary>
    /// Interaction logic for Preferences_Form.xaml
    /// </summary>
    public partial class Preferences_Form : Window
    {
        /// <summary>
        /// Text boxes for the S, F, I, P and T types, keyed by mnemo. Each box's Name equals its
        /// key, and SaveData uses that Name as the setting name.
        /// </summary>
        Dictionary<string, TextBox> tbs = new Dictionary<string, TextBox>();
        /// <summary>
        /// Image-file boxes for type B. Their Name carries a "_fn" suffix, so SaveData uses the key
        /// rather than the Name.
        /// </summary>
        Dictionary<string, TextBox> fbs = new Dictionary<string, TextBox>();//file-box
        Dictionary<string, ComboBox> cbs = new Dictionary<string, ComboBox>();
        /// <summary>
        /// Colour buttons, kept for the shown group. SaveData never reads them, because ChooseColor
        /// saves at once.
        /// </summary>
        Dictionary<string, Button> bts = new Dictionary<string, Button>();

        /// <summary>
        /// Without an id, no group is preselected and the data panel stays empty, since
        /// FillTreeView only fills it for ids above zero.
        /// </summary>
        public Preferences_Form()
        {
            InitializeComponent();
            FillTreeView();
        }
        public Preferences_Form(int id)
        {
            InitializeComponent();
            FillTreeView(id);
        }

        /// <summary>
        /// Loads exactly three levels of settinggroup, namely roots, their children and
        /// grandchildren, with one query per node. Deeper groups never appear. Each node's Tag
        /// holds the id as a string and its Header holds the translated mnemo. The node whose id
        /// equals the argument is selected, and its header is kept in nsg for the panel title.
        /// </summary>
        void FillTreeView(int id=0)
        {
            TrvSettings.Items.Clear();
            string nsg = "";
            var rdResult = App.db.OpenSQLP("select id, mnemo from settinggroup where parent is null");
            foreach (System.Data.DataRow dr in rdResult.Data.Rows)
            {
                TreeViewItem tvi = new TreeViewItem();
                tvi.Header = App.Dict.GetValue(dr["mnemo"].ToString(), "").ToString();
                tvi.Tag = dr["id"].ToString();
                if (dr["id"].ToString() == id.ToString())
                { tvi.IsSelected = true; nsg = tvi.Header.ToString(); }
                var rdResult0 = App.db.OpenSQLP("select id, mnemo from settinggroup where parent = @p1", new string[]{ dr["id"].ToString() });
                foreach (System.Data.DataRow dr0 in rdResult0.Data.Rows)
                {
                    TreeViewItem tvi1 = new TreeViewItem();
                    tvi1.Header = App.Dict.GetValue(dr0["mnemo"].ToString(), "").ToString();
                    tvi1.Tag = dr0["id"].ToString();
                     if (dr0["id"].ToString() == id.ToString())
                      { tvi1.IsSelected = true; nsg = tvi1.Header.ToString(); }
                   var rdResult1 = App.db.OpenSQLP("select id, mnemo from settinggroup where parent = @p1", new string[] { dr0["id"].ToString() });
                    foreach (System.Data.DataRow dr1 in rdResult1.Data.Rows)
                    {
                        TreeViewItem tvi2 = new TreeViewItem();
                        tvi2.Header = App.Dict.GetValue(dr1["mnemo"].ToString(), "").ToString();
                        tvi2.Tag = dr1["id"].ToString();
                        if (dr1["id"].ToString() == id.ToString())
                        { tvi2.IsSelected = true; nsg = tvi2.Header.ToString(); }
                        tvi1.Items.Add(tvi2);
                    }                   
                    tvi.Items.Add(tvi1);                    
                }               
                TrvSettings.Items.Add(tvi);
                // The subtree is expanded only after the node is added, so every loaded level is
                // shown open.
                tvi.ExpandSubtree();
            }
            // If the id matches no node, nsg stays "" and the panel title is blank, but the fields
            // are still built.
            if (id > 0) AddParamFields(id.ToString(),nsg);
        }

            
        
        /// <summary>
        /// The panel and all lookup maps must be cleared together. Otherwise SaveData would save
        /// controls of the previous group, and the Add calls below would throw on a mnemo already
        /// present.
        /// </summary>
        void AddParamFields(string PGroupId,string PGroupName="")
        {           
            StData.Children.Clear();
            StDataGb.Header = PGroupName;
            tbs.Clear();
            cbs.Clear();
            bts.Clear();
            fbs.Clear();
            ClickMap.Clear();

            // The filter on img skips groups without an image. haveClickMap becomes true only if a
            // row comes back.
            var rdRes = App.db.OpenSQLP("select img from settinggroup where id = @p1 and img is not null", new string[] { PGroupId });
            bool haveClickMap = false;
            foreach (System.Data.DataRow draw in rdRes.Data.Rows)
            {
                haveClickMap = true;
                var array = (byte[])draw["img"];
                var memstr = new MemoryStream(array);
                var BI = new BitmapImage();
                BI.BeginInit();
                BI.StreamSource = memstr;
                BI.EndInit();
                var grid = new Grid();
                var im = new Image();
                im.Source = BI;
                // Stretch None shows the image at its natural size. Click positions taken on the
                // Image can then be compared with the stored x and y values without scaling.
                im.Stretch = System.Windows.Media.Stretch.None;
                im.MouseLeftButtonUp += imglbup;
                grid.Children.Add(im);
                StData.Children.Add(grid);
            }
            // Rows are laid out in ord order. Each row gets its own single-cell Grid, where
            // right-aligned controls with different right margins sit side by side to the right of
            // the 250-wide label.
            var rdResult = App.db.OpenSQLP("select id, mnemo, datatype, val, val_int, val_str, x, y, unt_mnemo from settings where link_settinggroup = @p1 order by ord", new string[] { PGroupId });
            foreach (System.Data.DataRow dr in rdResult.Data.Rows)
            {                
                var grid = new Grid();
                // WPF only accepts element names that are valid identifiers, so each mnemo must be
                // usable as a name.
                grid.Name = dr["mnemo"].ToString()+"grid";
                
                //-------------------------------------warning don't move
                var lbl = new Label();
                lbl.Content = App.Dict.GetValue(dr["mnemo"].ToString(), "").ToString();
                lbl.Name = dr["mnemo"].ToString()+"Lbl";
                lbl.Width = 250;                
                lbl.HorizontalAlignment = HorizontalAlignment.Left;
                lbl.VerticalAlignment = VerticalAlignment.Center;
                grid.Children.Add(lbl);
                   
                // The first part of datatype is the type code, and any further parts are option
                // mnemos. For example, "I|low|high" yields a combo box with the translated "low"
                // and "high".
                string[] datatype = dr["datatype"].ToString().Split('|');
                // A plain text box is built only for a bare code. The value comes from a
                // type-specific column: val_str for S and P, val for F, and val_int for I.
                if (datatype[0] == "S" || datatype[0] == "F" || datatype[0]== "I" || datatype[0] == "P")
                {
                    if (datatype.Length == 1)
                    {
                        var textbox = new TextBox();
                        textbox.Name = dr["mnemo"].ToString();
                        tbs.Add(dr["mnemo"].ToString(), textbox);
                        if (datatype[0] == "S")
                        {
                            textbox.Text = dr["val_str"].ToString();
                            textbox.Width = 220;
                            textbox.Margin = new Thickness(0, 0, 10, 0);
                        }
                        if (datatype[0] == "P")
                        {
                            textbox.Text = dr["val_str"].ToString();
                            textbox.Width = 200;
                            textbox.Margin = new Thickness(0, 0, 30, 0);
                            var b = new Button();
                            b.Width = 20;
                            b.HorizontalAlignment = HorizontalAlignment.Right;
                            b.VerticalAlignment = VerticalAlignment.Center;
                            b.Margin = new Thickness(0, 0, 10, 0);
                            b.Name = dr["mnemo"].ToString();
                            b.Content = "...";
                            b.Tag = dr["val_str"].ToString();
                            b.Click += ChooseFolder;
                            grid.Children.Add(b);
                        }
                        if (datatype[0] == "F")
                        {
                            textbox.Text = dr["val"].ToString();
                            textbox.Width = 70;
                            textbox.Margin = new Thickness(0, 0, 160, 0);
                        }
                        if (datatype[0] == "I")
                        {
                            textbox.Text = dr["val_int"].ToString();
                            textbox.Width = 70;
                            textbox.Margin = new Thickness(0, 0, 160, 0);
                        }
                        // The widths and right margins line up the columns. A 70-wide numeric box
                        // at margin 160 leaves room for the unit label at margin 130.
                        textbox.HorizontalAlignment = HorizontalAlignment.Right;
                        textbox.VerticalAlignment = VerticalAlignment.Center;
                        grid.Children.Add(textbox);
                    }                    
                }
                if (datatype[0] == "I" && datatype.Length > 1)
                {
                    var combobox = new ComboBox();
                    // Every part equal to "I" is skipped, so item 0 is the first option. A val_int
                    // of 1 then selects the second option.
                    foreach (string dt in datatype)
                        if (dt != "I")
                            combobox.Items.Add(App.Dict.GetValue(dt, "").ToString());
                    combobox.Name = dr["mnemo"].ToString();
                    cbs.Add(dr["mnemo"].ToString(), combobox);
                    if (dr["unt_mnemo"].ToString()!="")
                    {
                        combobox.Width = 70;
                        combobox.Margin = new Thickness(0, 0, 160, 0);
                    }
                    else
                    {
                        combobox.Width = 200;
                        combobox.Margin = new Thickness(0, 0, 30, 0);
                    }
                    combobox.HorizontalAlignment = HorizontalAlignment.Right;
                    combobox.VerticalAlignment = VerticalAlignment.Center;
                    // An empty val_int leaves the combo box unselected. int.Parse throws on any
                    // other non-numeric text.
                    if (dr["val_int"].ToString() != "") combobox.SelectedIndex = int.Parse(dr["val_int"].ToString());
                    grid.Children.Add(combobox);
                }
                // A unit label is added whenever unt_mnemo is set, for any type.
                if (dr["unt_mnemo"].ToString() != "")
                {
                    var unt_lbl = new Label();
                    unt_lbl.VerticalAlignment = VerticalAlignment.Center;
                    unt_lbl.HorizontalAlignment = HorizontalAlignment.Right;
                    unt_lbl.Margin = new Thickness(0, 0, 130, 0);
                    unt_lbl.Content = App.Dict.GetValue(dr["unt_mnemo"].ToString(), "").ToString();
                    grid.Children.Add(unt_lbl);
                }
                // val_str holds a colour as four decimal bytes "A|R|G|B". For example,
                // "255|0|128|0" gives an opaque green. Each part must parse as 0–255.
                if (datatype[0] == "C" && datatype.Length == 1)
                {
                    var button = new Button();
                    // TryFindResource returns null when the style is missing, and the button then
                    // keeps its default look.
                    button.Style = (Style)Application.Current.TryFindResource("SelectColorButton");  
                    button.Name = dr["mnemo"].ToString();
                    bts.Add(dr["mnemo"].ToString(), button);
                    button.Content = "";
                    button.Width = 70;
                    button.HorizontalAlignment = HorizontalAlignment.Right;
                    button.VerticalAlignment = VerticalAlignment.Center;
                    button.Margin = new Thickness(0, 0, 160, 0);
                    if (dr["val_str"].ToString()!="")
                    {
                        string[] XC = dr["val_str"].ToString().Split('|');
                        Color colr =
                             Color.FromArgb(byte.Parse(XC[0]), byte.Parse(XC[1]), byte.Parse(XC[2]), byte.Parse(XC[3]));
                        button.Background = new SolidColorBrush(colr);
                    }
                    button.Click += ChooseColor;
                    grid.Children.Add(button);
                }

                // Only the button carries the bare mnemo. LoadFile uses it to find the "_fn" box
                // in fbs. The box is not in tbs, so its text is never saved as a value.
                if (datatype[0] == "B" && datatype.Length == 1)
                {                    
                    var textbox = new TextBox();
                    textbox.Name = dr["mnemo"].ToString()+"_fn";
                    fbs.Add(dr["mnemo"].ToString(),textbox);
                    if (dr["val_str"].ToString()!="")
                        textbox.Text = dr["val_str"].ToString();
                    else textbox.Text = "";
                    textbox.Width = 200;
                    textbox.HorizontalAlignment = HorizontalAlignment.Right;
                    textbox.VerticalAlignment = VerticalAlignment.Center;
                    textbox.Margin = new Thickness(0, 0, 30, 0);
                    var b = new Button();
                    b.Width = 20;
                    b.HorizontalAlignment = HorizontalAlignment.Right;
                    b.VerticalAlignment = VerticalAlignment.Center;
                    b.Margin = new Thickness(0, 0, 10, 0);
                    b.Name = dr["mnemo"].ToString();
                    b.Content = "...";
                    b.Click += LoadFile;
                    grid.Children.Add(textbox);
                    grid.Children.Add(b);
                }
                // Font settings store the font as text. Both x and y must be set for a click spot
                // to be registered. The row is hidden only when the group also has an image, so
                // the image becomes the only way to edit that font.
                if (datatype[0] == "T" && datatype.Length == 1)
                {
                    bool viz = false;
                    if (dr["x"] != DBNull.Value && dr["y"] != DBNull.Value)
                    {
                        Point p = new Point(int.Parse(dr["x"].ToString()), int.Parse(dr["y"].ToString()));
                        ClickMap.Add(dr["mnemo"].ToString(), p);
                        viz = haveClickMap;
                    }                    
                    var textbox = new TextBox();
                    textbox.Name = dr["mnemo"].ToString();
                    tbs.Add(dr["mnemo"].ToString(),textbox);
                    if (dr["val_str"].ToString() != "")
                        textbox.Text = dr["val_str"].ToString();
                    else textbox.Text = "";
                    textbox.Width = 200;
                    textbox.HorizontalAlignment = HorizontalAlignment.Right;
                    textbox.VerticalAlignment = VerticalAlignment.Center;
                    textbox.Margin = new Thickness(0, 0, 30, 0);
                    var b = new Button();
                    b.Width = 20;
                    b.HorizontalAlignment = HorizontalAlignment.Right;
                    b.VerticalAlignment = VerticalAlignment.Center;
                    b.Margin = new Thickness(0, 0, 10, 0);
                    b.Name = dr["mnemo"].ToString()+"_btn";
                    // The Name gets "_btn", and the Tag carries the mnemo that ChooseFont looks up
                    // in tbs.
                    b.Tag = dr["mnemo"].ToString();
                    b.Content = "...";
                    b.Click += ChooseFont;
                    grid.Children.Add(textbox);
                    grid.Children.Add(b);
                    if (viz) grid.Visibility = Visibility.Hidden;
                }

                StData.Children.Add(grid);
            }
        }
      
        /// <summary>
        /// Maps a font setting's mnemo to the top-left corner of its 20×20 click square on the
        /// group image.
        /// </summary>
        Dictionary<string, Point> ClickMap = new Dictionary<string, Point>();

        /// <summary>
        /// The hit test is inclusive on both edges. For a point (100,40), a click at (110,50) falls
        /// within X 100–120 and Y 40–60 and opens that setting's font dialog. If squares overlap,
        /// the first entry found wins.
        /// </summary>
        void imglbup(object sender, MouseButtonEventArgs e)
        {
            double dX = e.GetPosition((Image)sender).X;
            double dY = e.GetPosition((Image)sender).Y;
            foreach (var kvp in ClickMap)
            {
                if (dX >= kvp.Value.X && dX <= kvp.Value.X + 20)
                {
                    if (dY >= kvp.Value.Y && dY <= kvp.Value.Y + 20)
                    {
                        ChooseFont(kvp.Key);
                        break;
                    }
                }
            }
        }
        
        /// <summary>
        /// The WinForms colour is copied channel by channel into a WPF Color. It is saved at once
        /// in the same "A|R|G|B" form that AddParamFields parses, under the button's Name, which is
        /// the mnemo.
        /// </summary>
        private void ChooseColor(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.ColorDialog cld = new System.Windows.Forms.ColorDialog();            
            if (cld.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                Color colr = Color.FromArgb(cld.Color.A, cld.Color.R, cld.Color.G, cld.Color.B);
                ((Button)sender).Background = new SolidColorBrush(colr);
                var sttg = new dorvatra.models.Settings(((Button)sender).Name, cld.Color.A + "|" + cld.Color.R + "|" + cld.Color.G + "|" + cld.Color.B);
                sttg.Save();
            }
        }

        private void ChooseFont(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FontDialog fd = new System.Windows.Forms.FontDialog();
            System.Drawing.FontConverter fc = new System.Drawing.FontConverter();
            // The Tag, not the Name, holds the plain mnemo, because the Name has "_btn" added.
            string nm = ((Button)sender).Tag.ToString();

            ChooseFont(nm);
        }
		/// <summary>
		/// The box text round-trips through FontConverter, both to preload the dialog and to store
		/// the choice. The new text is only put in the box and is written later by SaveData. A
		/// mnemo missing from tbs throws KeyNotFoundException.
		/// </summary>
		private void ChooseFont(string nm)
        {
            System.Windows.Forms.FontDialog fd = new System.Windows.Forms.FontDialog();
            System.Drawing.FontConverter fc = new System.Drawing.FontConverter();
            if (tbs[nm].Text != "")
            { fd.Font = fc.ConvertFromString(tbs[nm].Text) as System.Drawing.Font;}            
            if (fd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                tbs[nm].Text = fc.ConvertToString(fd.Font);                
            }
        }
        /// <summary>
        /// The chosen path is shown in the file box and saved at once through SaveFile, under the
        /// button's Name, which is the mnemo.
        /// </summary>
        private void LoadFile(object sender, RoutedEventArgs e)
        {            
            Microsoft.Win32.OpenFileDialog opf = new Microsoft.Win32.OpenFileDialog();
            opf.Filter = "*.jpg|*.jpg;*.jpeg";
            if (opf.ShowDialog() == true)
            {                
                var n = ((Button)sender).Name.ToString();
                fbs[n].Text = opf.FileName;
                var sttg = new dorvatra.models.Settings(((Button)sender).Name,opf.FileName);
                sttg.SaveFile();
            }
        }

        private void ChooseFolder(object sender, RoutedEventArgs e)
        {
            var fd = new System.Windows.Forms.FolderBrowserDialog();
            // The dialog starts at the folder loaded with the group, not at a folder picked
            // earlier in this session.
            fd.SelectedPath = ((Button)sender).Tag.ToString() ;
            if (fd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                var n = ((Button)sender).Name.ToString();
                tbs[n].Text = fd.SelectedPath;
            }
        }
        
        /// <summary>
        /// Cancel skips SaveData. Colours and files already picked, and any group left by a tree
        /// change, stay saved.
        /// </summary>
        private void BTN_CANCEL_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void BTN_OK_Click(object sender, RoutedEventArgs e)
        {
            SaveData();
            Close();
        }

        private void TrvSettings_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // The shown group must be saved before AddParamFields clears its controls. NewValue is
            // null when no item is selected, for example after the tree is cleared.
            SaveData();
            if ((TreeViewItem)e.NewValue != null)
            {
                string strTvi = ((TreeViewItem)e.NewValue).Tag.ToString();
                string PGroupName = ((TreeViewItem)e.NewValue).Header.ToString();
                AddParamFields(strTvi,PGroupName);
            }
        }
        /// <summary>
        /// Writes every combo box and text box of the shown group, whether or not it changed. A
        /// file box is only acted on when emptied, and then DropFile is called. Picked files were
        /// already saved in LoadFile.
        /// </summary>
        void SaveData()
        {
            foreach (ComboBox cb in cbs.Values)
            {
                var s = new dorvatra.models.Settings(cb.Name, cb.SelectedIndex.ToString());
                s.Save();
            }
            foreach (TextBox tb in tbs.Values)
            {
                var s = new dorvatra.models.Settings(tb.Name, tb.Text);
                s.Save();
            }
            foreach (KeyValuePair<string, TextBox> kvp in fbs)
            {
                if (kvp.Value.Text == "")
                {
                    var s = new dorvatra.models.Settings(kvp.Key, kvp.Value.Text);
                    s.DropFile();
                }
            }
        }

        private void BTN_HELP_Click(object sender, RoutedEventArgs e)
        {
            App.OpenHelp("#_Toc506739920");
        }
    }
}
