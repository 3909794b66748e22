/*
 * Lets the user pick one raster image of the current project from a tree, edit its file name,
 * layer, position, angle and scale, replace its picture file, delete it, or save it. Selecting a
 * tree item stores that item's Tag in id and fills the text boxes. The Save, OK, Delete and
 * load-file handlers all act on that id, and "0" means no record. loadedImg and loadedId cache the
 * last loaded record so that saving can keep stored values the boxes only show rounded. OK saves,
 * calls App.changeProject and closes the window.
 */
using dorvatra.models;
using DBUtil;
using Microsoft.Win32;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Data;


namespace dorvatra.forms
{
    /// <summary>
    /// ImageCalibration_Form.xaml
    /// </summary>
    public partial class ImageCalibration_Form : Window
    {
        /// <summary>
        /// id текущего устройства
        /// </summary>
        private string id = "0";
        /// <summary>
        /// запись, загруженная последней, и её id
        /// </summary>
        private Rasterimg loadedImg = null;
        /// <summary>
        /// SaveData reuses the cached values only when the id being saved equals loadedId, so a
        /// cache left from another record is never mixed in.
        /// </summary>
        private int loadedId = 0;
        //--------------------------------------------------------------------------
        /// <summary>
        /// конструктор
        /// </summary>
        public ImageCalibration_Form()
        {
            InitializeComponent();
            FillTreeView();
        }

        //--------------------------------------------------------------------------
        /// <summary>
        /// заполняет дерево вариантов отображения
        /// </summary>
        private void FillTreeView()
        {
            // Clearing first keeps a rebuild after a delete from duplicating the root and its
            // entries.
            TrvImgs.Items.Clear();
            string sql = "";

            TreeViewItem it = new TreeViewItem();
            it.Header = App.prj.nm;
            it.Tag = "0";//корневой элемент всегда имеет нулевой Tag

            sql = "select id, filename from rasterimg where link_projects = @p1";

            // @p1 is bound to the current project id as a string, so only that project's images
            // are listed.
            DBUtil.ResultData dt = App.db.OpenSQLP(sql, new string[] { App.prj.id.ToString() }, false);
            foreach (DataRow row in dt.Data.Rows)
            {
                TreeViewItem itg = new TreeViewItem();
                itg.Header = row["filename"].ToString();
                // Each child's Tag holds the record id as text, and the selection handler parses
                // it back with int.Parse.
                itg.Tag = row["id"].ToString();
                it.Items.Add(itg);
            }

            TrvImgs.Items.Add(it);
            // Expanding the subtree shows every image under the project node at once.
            it.ExpandSubtree();
        }
        //--------------------------------------------------------------------------
        /// <summary>
        /// сохраняет данные в БД
        /// </summary>
        /// <param name="pid">id записи которую сохраняем</param>
        private void SaveData(int pid)
        {
            if (pid != 0)
            {
                Rasterimg img = new Rasterimg();
                img.id = pid;
                // The file name comes from the text box, which btn_loadfile_Click sets to the
                // chosen file's name without its folder.
                img.filename = tb_filename.Text;
                img.layer = Helper.getInt(tb_layer.Text);
                Rasterimg old = (pid == loadedId) ? loadedImg : null;
                // Unchanged text keeps the full stored value. For example, if x = 12.3456 is shown
                // as "12.35" and left alone, 12.3456 is saved. If it is edited to "12.4", the
                // parsed 12.4 is saved.
                img.x = (old != null && tb_x.Text == Helper.DblToSt(old.x, 2)) ? old.x : Helper.getDbl(tb_x.Text);
                img.y = (old != null && tb_y.Text == Helper.DblToSt(old.y, 2)) ? old.y : Helper.getDbl(tb_y.Text);
                img.angle = (old != null && tb_angle.Text == Helper.DblToSt(old.angle, 2)) ? old.angle : Helper.getDbl(tb_angle.Text);
                img.scale = (old != null && tb_scale.Text == Helper.DblToSt(old.scale, 2)) ? old.scale : Helper.getDbl(tb_scale.Text);
                img.Save();
            }
        }

        //--------------------------------------------------------------------------
        /// <summary>
        /// удаляет данные из базы данных
        /// </summary>
        /// <param name="pid">id записи для удаления</param>
        private void DelData(int pid)
        {
            if (pid != 0)
            {
                Rasterimg img = new Rasterimg();
                img.Delete(pid);
                // Resetting id makes later Save and load-file clicks do nothing until another item
                // is chosen.
                id = "0";
            }
        }

        //--------------------------------------------------------------------------
        /// <summary>
        /// загружает данные в параметры по значению id
        /// </summary>
        /// <param name="pid"></param>
        private void LoadData(int pid)
        {
            // Only a nonzero id reads a record. Zero, which is the project root, empties every box
            // instead.
            if (pid != 0)
            {
                Rasterimg img = new Rasterimg();
                img.Select(pid);
                loadedImg = img;
                loadedId = pid;
                tb_filename.Text = img.filename;
                tb_layer.Text = img.layer.ToString();
                // Coordinates, angle and scale are shown with two decimals; saving without
                // edits keeps the stored values.
                tb_x.Text = Helper.DblToSt(img.x, 2);
                tb_y.Text = Helper.DblToSt(img.y, 2);
                tb_angle.Text = Helper.DblToSt(img.angle, 2);
                tb_scale.Text = Helper.DblToSt(img.scale, 2);
            }
            else
            {
                tb_filename.Text ="";
                tb_layer.Text = "";
                tb_x.Text = "";
                tb_y.Text = "";
                tb_angle.Text = "";
                tb_scale.Text = "";
            }
        }

        //--------------------------------------------------------------------------
        /// <summary>
        /// обработчик события при изменении выбора в дереве (смена выбора)
        /// </summary>
        private void TrvImgs_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            TreeViewItem myitem=((TreeViewItem)e.NewValue);
            if (myitem != null)
            {

                // The root node's Tag "0" reaches LoadData(0), which blanks the fields. The Save
                // and Delete buttons still show, but their handlers ignore id 0.
                string Tag = myitem.Tag.ToString();

                id=Tag;

                BTN_DEL.Visibility = System.Windows.Visibility.Visible;
                BTN_SAV.Visibility = System.Windows.Visibility.Visible;

                LoadData(int.Parse(id));

            }
            else
            {
                // With no selected item, the buttons are hidden and the fields cleared, so nothing
                // can be saved against a stale id.
                BTN_DEL.Visibility = System.Windows.Visibility.Hidden;
                BTN_SAV.Visibility = System.Windows.Visibility.Hidden;
                LoadData(0);
            }
        }

        //--------------------------------------------------------------------------
        /// <summary>
        /// обработчик события нажатия клавиши пользователем
        /// </summary>
        private void BTN_OK_Click(object sender, RoutedEventArgs e)
        {
            // The save is skipped for the root, but the project refresh and closing still happen.
            if (int.Parse(id) != 0)
            {
                SaveData(int.Parse(id));
            }
            App.changeProject(App.prj.id, 0, 0, 1);
            this.Close();
        }

        //--------------------------------------------------------------------------
        /// <summary>
        /// обработчик события нажатия клавиши пользователем
        /// </summary>
        private void BTN_SAV_Click(object sender, RoutedEventArgs e)
        {
            // SaveData itself ignores id 0, so this is harmless when the root is selected.
            SaveData(int.Parse(id));
        }

        //--------------------------------------------------------------------------
        /// <summary>
        /// обработчик события нажатия клавиши пользователем
        /// </summary>
        private void BTN_CANCEL_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        //--------------------------------------------------------------------------
        /// <summary>
        /// обработчик события нажатия клавиши пользователем
        /// </summary>
        private void BTN_DEL_Click(object sender, RoutedEventArgs e)
        {
            // The same dictionary entry is used for both the message text and the window caption.
            var result = MessageBox.Show(App.Dict.GetValue("MSG_DEL").ToString(), App.Dict.GetValue("MSG_DEL").ToString(), MessageBoxButton.YesNo);
            switch (result)
            {
                case MessageBoxResult.Yes:
                    // This is checked again because the root or an already deleted record can
                    // leave id at "0".
                    if(int.Parse(id)!=0)
                    {
                        DelData(int.Parse(id));
                        // Rebuilding the tree from the database removes the deleted entry from the
                        // list.
                        FillTreeView();
                    }
                    break;
                case MessageBoxResult.No:
                    break;
            }
        }

        private void btn_loadfile_Click(object sender, RoutedEventArgs e)
        {
            // A picture can only be attached to a record that is already selected.
            if (id != "0")
            {
                OpenFileDialog dlg = new OpenFileDialog();
                dlg.Filter = "*.jpg, *.png, *.bmp|*.jpg;*.jpeg;*.png;*.bmp";
                bool? result = dlg.ShowDialog();
                if ((result==true)&&(result!=null))
                {
                    Rasterimg img = new Rasterimg();
                    img.id = int.Parse(id);
                    // UpdateFile receives the full path of the chosen file for the record with the
                    // current id.
                    img.UpdateFile(dlg.FileName);
                    tb_filename.Text = dlg.SafeFileName;
                }
            }
        }

        private void Help_Click(object sender, RoutedEventArgs e)
        {
            // The splash screen covers the time spent building the help form. It is closed with a
            // zero fade before the modal dialog opens.
            SplashScreen sps = new SplashScreen("Resources/SplashScreen.png");
            sps.Show(false);
            info_help_Form Info_help_Form = new info_help_Form("ImageCalibration_Form", 1);
            sps.Close(new TimeSpan(0));

            Info_help_Form.ShowDialog();
            Info_help_Form = null;
        }
    }
}
