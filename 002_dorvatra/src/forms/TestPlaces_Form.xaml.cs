/*
 * Edits the test places of the current project (App.prj) and the test linked to each one.
 * FillTreeView fills the combo boxes and builds a tree of project, buildings and test places. Each
 * combo box has a parallel id list, so a selected index maps to a database id. Choosing a
 * test-place node calls LoadData, which copies the TestPlace and its Test into the fields.
 * SaveData writes the fields back, attaches the place to a building, saves the place, the test and
 * the groundwater, and rebuilds the tree. The test-type and equipment combos update each other,
 * and two flags stop each handler from re-triggering the other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Microsoft.Win32;
using System.IO;
using DBUtil;
using dorvatra.models;

namespace dorvatra.forms
{
  /// <summary>
    /// Логика взаимодействия для TestPlaces_Form.xaml
    /// </summary>
  public partial class TestPlaces_Form : Window
  {
    #region Поля

    /// <summary>
    /// Id of the test place shown in the form. 0 means none: LoadData then clears the fields, and
    /// SaveData creates a new record.
    /// </summary>
    int idTp = 0;
    /// <summary>
    /// Colour from the colour dialog, stored as the A, R, G and B bytes joined by '|'. It is
    /// written to tp.color on save and reloaded from it.
    /// </summary>
    string tmp_color = "";

    private TestPlace tp;
    private Test t;

    /// <summary>
    /// Parallel lists: element i holds the id for item i of the matching combo box. Element 0 pairs
    /// with the blank first item, so index 0 means nothing chosen. DBUtil.Helper uses these lists
    /// to convert between a selection and an id.
    /// </summary>
    private List<int> lidBuildings = new List<int>();
    private List<int> lidGenSoilTypes = new List<int>();
    /// <summary>
    /// The blank, "no" and "yes" items map to -1, 0 and 1.
    /// </summary>
    private List<int> liInFinalRep = new List<int>();
    private List<int> lidTestTypes = new List<int>();
    private List<int> lidEquipment = new List<int>();

    /// <summary>
    /// Re-entry guards. Each is false while the opposite combo's handler runs, so the two
    /// SelectionChanged handlers cannot bounce back and forth.
    /// </summary>
    private Boolean bChangeEq = true;
    private Boolean bChangeTT = true;
    private Boolean prj_upd;
    #endregion

    #region Конструктор

    /// <summary>
    /// Opens in new-place mode: today's date, a fresh tree and cleared fields.
    /// </summary>
    public TestPlaces_Form()
    {
      InitializeComponent();

      TB_DT.SelectedDate = DateTime.Now;
      FillTreeView();
      LoadData(0);
    }

    public TestPlaces_Form(int pid, Boolean pprj_upd = true)
    {
      prj_upd = pprj_upd;
      InitializeComponent();
      // idTp is set before FillTreeView so the node with this id is marked selected while the tree
      // is built.
      idTp = pid;
      TB_DT.SelectedDate = DateTime.Now;
      FillTreeView();
    }

    #endregion
    #region Методы

    /// <summary>
    /// Заполнение и обновление дерева объектов
    /// </summary>
    private void FillTreeView()
    {
      cmb_buildings.Items.Clear();
      // The blank first item is paired with id 0, so an unchosen combo yields 0.
      cmb_buildings.Items.Add("");
      lidBuildings.Clear();
      lidBuildings.Add(0);
      // Only buildings of the current project are listed.
      ResultData rd = App.db.OpenSQLP("select id, nm from buildings where link_projects = @p1", new string[] { App.prj.id.ToString() });
      foreach (System.Data.DataRow r in rd.Data.Rows)
      {
        cmb_buildings.Items.Add(r["nm"].ToString());
        lidBuildings.Add(int.Parse(r["id"].ToString()));
      }
      //Типы грунтов
      cmb_gensoiltypes.Items.Clear();
      cmb_gensoiltypes.Items.Add("");
      lidGenSoilTypes.Clear();
      lidGenSoilTypes.Add(0);
      // Soil-type and test-type names come from views filtered by the current language id,
      // App.idLng.
      rd = App.db.OpenSQLP("select id, mnemo from v_gensoiltypes where lng = @p1", new string[] { App.idLng.ToString() });
      foreach (System.Data.DataRow r in rd.Data.Rows)
      {
        cmb_gensoiltypes.Items.Add(r["mnemo"].ToString());
        lidGenSoilTypes.Add(int.Parse(r["id"].ToString()));
      }
      //Типы испытаний
      cmb_TESTTYPES.Items.Clear();
      cmb_TESTTYPES.Items.Add("");
      lidTestTypes.Clear();
      lidTestTypes.Add(0);
      rd = App.db.OpenSQLP("select id, mnemo from v_testtypes where lng = @p1", new string[] { App.idLng.ToString() });
      foreach (System.Data.DataRow r in rd.Data.Rows)
      {
        cmb_TESTTYPES.Items.Add(r["mnemo"].ToString());
        lidTestTypes.Add(int.Parse(r["id"].ToString()));
      }
      //Оборудование
      getEquipment(0);

      //использование в отчете
      CMB_INFINALREP.Items.Clear();
      CMB_INFINALREP.Items.Add("");
      CMB_INFINALREP.Items.Add(App.Dict.GetString("SET_NO"));
      CMB_INFINALREP.Items.Add(App.Dict.GetString("SET_YES"));
      liInFinalRep.Clear();
      liInFinalRep.Add(-1);
      liInFinalRep.Add(0);
      liInFinalRep.Add(1);

      // The tree is rebuilt from scratch each time, and the project root gets the tag "0".
      TrvTestPlaces.Items.Clear();

      TreeViewItem trvProject = new TreeViewItem();
      TreeViewItem trvBld = null;
      TreeViewItem trvTP = null;
      trvProject.Header = App.prj.nm;
      // Tags are "0" for the root, "bld:<id>" for a building and "tp:<id>" for a test place.
      // TrvTestPlaces_SelectedItemChanged parses them.
      trvProject.Tag = "0";
      // The inner join leaves out buildings with no test places. Ordering by building id keeps
      // each building's rows together, which the grouping loop relies on.
      rd = App.db.OpenSQLP("select b.id as idBld, tp.id as idTp, b.nm as nmBld, tp.nm as nmTp from testplaces tp "+
                            "join buildings b on b.id = tp.link_buildings "+
                            "where b.link_projects =  @p1 "+
                            "order by b.id", new string[] { App.prj.id.ToString() });

      // Holds the previous row's building id, and a new building node starts only when it changes.
      // For example, rows (5,1), (5,2), (7,3) give building 5 with places 1 and 2, then building 7
      // with place 3.
      int bld = -1;
      foreach (System.Data.DataRow r in rd.Data.Rows)
      {
        if (bld != int.Parse(r["idBld"].ToString()))
        {
          trvBld = new TreeViewItem();
          trvBld.Header = r["nmBld"].ToString();
          trvBld.Tag = "bld:" + r["idBld"].ToString();
          trvProject.Items.Add(trvBld);
        }
        trvTP = new TreeViewItem();
        trvTP.Header = r["nmTp"].ToString();
        trvTP.Tag = "tp:" + r["idTp"].ToString();
        trvBld.Items.Add(trvTP);
        // Re-selects the node for the place currently edited, so the same place stays selected
        // after a rebuild.
        if (idTp == int.Parse(r["idTp"].ToString())) trvTP.IsSelected = true;
        bld = int.Parse(r["idBld"].ToString());
      }
      TrvTestPlaces.Items.Add(trvProject);
      trvProject.ExpandSubtree();          
    }
    #endregion

    /// <summary>
    /// Сохранение данных о площадке
    /// </summary>
    /// <param name="pid"></param>
    bool SaveData(int pid)
    {
      // A pid of 0 creates a new TestPlace. idTp takes the new id so later saves and data entry
      // act on it.
      if (pid == 0) { tp = new TestPlace(); tp.Create(); idTp = tp.id; }
      tp.link_gensoiltypes = DBUtil.Helper.getCBoxValue(cmb_gensoiltypes, lidGenSoilTypes);
      tp.nm = TB_NM.Text;
      tp.x = DBUtil.Helper.getDbl(TB_X.Text);
      tp.y = DBUtil.Helper.getDbl(TB_Y.Text);
      // The Z field is reduced by the lead well depth before storing, and LoadData adds it back.
      // For example, Z 120.5 and depth 2.5 store z = 118.0, which reloads as 120.50.
      tp.z = DBUtil.Helper.getDbl(TB_Z.Text) - DBUtil.Helper.getDbl(TB_LWD.Text);
      tp.leadwelldepth = DBUtil.Helper.getDbl(TB_LWD.Text);
      // Keeps the previous building so the place can be taken out of that building's in-memory
      // list when it moves.
      int? oBld = tp.link_buildings;
      tp.link_buildings = DBUtil.Helper.getCBoxValue(cmb_buildings, lidBuildings);
      Building bld;
      if (tp.link_buildings != null )
      {
        if (oBld != null && oBld != 0 && oBld != tp.link_buildings)
        {
          bld = App.prj.GetBuilding(oBld.Value);
          if (bld.TestPlaces != null) bld.TestPlaces.Remove(tp); 
        }

        bld = App.prj.GetBuilding(tp.link_buildings.Value);
        // IndexOf stops the place being added twice when its building is unchanged.
        if(bld.TestPlaces.IndexOf(tp)<0) bld.TestPlaces.Add(tp);
      }
      else
      {
        // If no building is chosen, the building closest to the entered x, y is assigned.
        bld = App.prj.GetClosestBuilding(tp.x, tp.y);

        tp.link_buildings = bld.id;
        if (bld.TestPlaces.IndexOf(tp) < 0) bld.TestPlaces.Add(tp);
      }
      if (pid == 0)
      {
        // For a new place, the test is looked up by the new id. For an existing place, t was
        // already set by LoadData.
        t = App.prj.GetTestByTestplace(tp.id);
      }
      tp.latitude = DBUtil.Helper.getDbl(TB_LATITUDE.Text);
      tp.longitude = DBUtil.Helper.getDbl(TB_LONGITUDE.Text);
      tp.maxseisacc = DBUtil.Helper.getDbl(TB_MAXSEISACC.Text);
      tp.color = tmp_color;
      tp.infinalrep = DBUtil.Helper.getCBoxValue(CMB_INFINALREP, liInFinalRep).ToString();
      tp.dsc = TB_COMMENT.Text.ToString();
      tp.PrepareTP();
      // Uses the picked date unless none is picked or it shows the minimum date; otherwise it uses
      // the current time.
      if (TB_DT.SelectedDate != null && TB_DT.Text != "01.01.0001") { t.dt = (DateTime)TB_DT.SelectedDate; } else { t.dt = DateTime.Now; }

      // The place is saved before the test so that t.link_testplaces receives a valid id.
      tp.Save();
      t.link_testplaces = tp.id;
      t.link_equipment = DBUtil.Helper.getCBoxValue(cmb_EQUIPMENT, lidEquipment);
      t.link_testtypes = DBUtil.Helper.getCBoxValue(cmb_TESTTYPES, lidTestTypes);
      t.Save();
      try
      {
        t.SaveGwt();
      }
      catch {; }

      // Rebuilding the tree shows new or renamed places and re-selects idTp.
      FillTreeView();
      return true;
    }

    /// <summary>
    /// Удаление данных о площадке
    /// </summary>
    /// <param name="pid"></param>
    void DelData(int pid)
    {
      // Only runs for an existing place. The building is looked up before deleting so the place
      // can still be removed from its list.
      if (pid != 0)
      {          
        Building lbuilding = App.prj.GetBuilding(tp.link_buildings.Value);
        tp.Delete(pid);
        lbuilding.TestPlaces.Remove(tp);
        // Resetting idTp means the rebuilt tree has no selected place.
        idTp = 0;
        FillTreeView();
      }
    }

    /// <summary>
    /// Загрузка данных о площадке
    /// </summary>
    /// <param name="pid"></param>
    private void LoadData(int pid)
    {
      if (pid != 0)
      {
        // The place and test come from the project objects in memory.
        tp = App.prj.GetTestPlace(pid);
        t = App.prj.GetTestByTestplace(pid);

        // A test with no test type or equipment takes the first one of its building.
        if (t.link_testtypes == null) { Building bld = App.prj.GetBuilding(tp.link_buildings.Value); t.link_testtypes = bld.GetFirstTesttype(); }
        if (t.link_equipment == null) { Building bld = App.prj.GetBuilding(tp.link_buildings.Value); t.link_equipment = bld.GetFirstEquip(); }

        // Converts stored ids into combo indexes through the parallel lists.
        cmb_buildings.SelectedIndex = DBUtil.Helper.getCBoxIndex(lidBuildings, tp.link_buildings).Value;
        cmb_gensoiltypes.SelectedIndex = DBUtil.Helper.getCBoxIndex(lidGenSoilTypes, tp.link_gensoiltypes).Value;
        cmb_TESTTYPES.SelectedIndex = DBUtil.Helper.getCBoxIndex(lidTestTypes, t.link_testtypes).Value;
        cmb_EQUIPMENT.SelectedIndex = DBUtil.Helper.getCBoxIndex(lidEquipment, t.link_equipment).Value;
        TB_NM.Text = tp.nm;
        TB_X.Text = DBUtil.Helper.DblToSt(tp.x, 2);
        TB_Y.Text = DBUtil.Helper.DblToSt(tp.y, 2);
        // Shows z plus the lead well depth, the reverse of SaveData.
        TB_Z.Text = DBUtil.Helper.DblToSt(tp.z + tp.leadwelldepth, 2);
        TB_LWD.Text = DBUtil.Helper.DblToSt(tp.leadwelldepth, 2);
        TB_LATITUDE.Text = DBUtil.Helper.DblToSt(tp.latitude, 6);
        TB_LONGITUDE.Text = DBUtil.Helper.DblToSt(tp.longitude, 6);
        TB_MAXSEISACC.Text = DBUtil.Helper.DblToSt(tp.maxseisacc, 2);
        BTN_COLOR.Background = new SolidColorBrush(DBUtil.Helper.getColor(tp.color));
        tmp_color = tp.color;
        // infinalrep is stored as text. It is parsed to an int and mapped through liInFinalRep.
        CMB_INFINALREP.SelectedIndex = DBUtil.Helper.getCBoxIndex(liInFinalRep, DBUtil.Helper.getInt(tp.infinalrep)).Value;
        TB_COMMENT.Text = tp.dsc;
        // The stored date text is used unless it is empty or the minimum date; otherwise today is
        // shown.
        if (tp.testdate != null && tp.testdate!="" && tp.testdate != "01.01.0001 0:00:00")
        { TB_DT.Text = tp.testdate; } else { TB_DT.SelectedDate = DateTime.Now; }
          // Clearing DataContext first makes the list re-bind even when t.groundwaters is the same
          // instance.
          list_GROUNDWATER.DataContext = null;
          list_GROUNDWATER.DataContext = t.groundwaters;
          list_GROUNDWATER.Visibility = Visibility.Visible;

        // An existing place offers delete, save and data entry; "new" is hidden. The else branch
        // does the reverse.
        BTN_DEL.Visibility = Visibility.Visible;
        BTN_SAV.Visibility = Visibility.Visible;
        BTN_NEW.Visibility = Visibility.Hidden;
        BTN_DATA_ENTRY.Visibility = Visibility.Visible;
        // Recomputes latitude and longitude from X/Y. This overwrites the values just loaded from
        // tp.
        updateCoord(TB_X);
      }
      else
      {
        cmb_buildings.SelectedIndex = 0;
        cmb_gensoiltypes.SelectedIndex = 0;
        cmb_EQUIPMENT.SelectedIndex = 0;
        cmb_TESTTYPES.SelectedIndex = 0;
        TB_NM.Text = "";
        TB_X.Text = "";
        TB_Y.Text = "";
        TB_Z.Text = "";
        TB_LWD.Text = "";
        TB_LATITUDE.Text = "";
        TB_LONGITUDE.Text = "";
        TB_MAXSEISACC.Text = "";
        // The colour button keeps the last picked tmp_color, so a new place inherits it.
        BTN_COLOR.Background = new SolidColorBrush(DBUtil.Helper.getColor(tmp_color));
        CMB_INFINALREP.SelectedIndex = 0;
        TB_COMMENT.Text = "";
       
          list_GROUNDWATER.Visibility = Visibility.Collapsed;
        BTN_DATA_ENTRY.Visibility = Visibility.Collapsed;
        BTN_DEL.Visibility = Visibility.Hidden;
        BTN_SAV.Visibility = Visibility.Hidden;
        BTN_NEW.Visibility = Visibility.Visible;
      }
      // Runs on both branches so the combos' enabled state always matches the loaded test.
      update_cb_states();
    }

    //Выбор объекта в дереве объектов
    private void TrvTestPlaces_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
    {
      if ((TreeViewItem)e.NewValue != null)
      {
        string tag = ((TreeViewItem)e.NewValue).Tag.ToString();
        // The root node clears the form, and a "tp:" node loads that place. Building nodes leave
        // the form as it is.
        if (tag == "0")
        {
          LoadData(0);
        }
        if (tag.Split(':')[0] == "tp") { idTp = int.Parse(tag.Split(':')[1]); LoadData(idTp); }
      }
      else
      {
        LoadData(0);
      }
    }
    private void BTN_OK_Click(object sender, RoutedEventArgs e)
    {
      // Saves only when a place is selected, then refreshes the main plan and closes.
      if (idTp != 0)
      {
        SaveData(idTp);
        tp.PrepareTP();
      }
      App.mainWnd.PlanCanvas.update_plan(null);
      this.Close();
    }

    /// <summary>
    /// Сохранение данных о площадке
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void BTN_SAV_Click(object sender, RoutedEventArgs e)
    {
      SaveData(idTp);
    }

    private void BTN_CANCEL_Click(object sender, RoutedEventArgs e)
    {
      App.mainWnd.PlanCanvas.update_plan(null);

      this.Close();
    }

    private void BTN_DEL_Click(object sender, RoutedEventArgs e)
    {
      if (MessageBox.Show(App.Dict.GetValue("MSG_DEL", "", false).ToString(),
                          App.Dict.GetValue("MSG_DEL", "", false).ToString(),
                          MessageBoxButton.YesNo) != MessageBoxResult.Yes) return;


      if (idTp != 0)
      {
        DelData(idTp);
        FillTreeView();
      }
    }

    private void BTN_ADD_Click(object sender, RoutedEventArgs e)
    {
      // Creates a new place from whatever the fields hold now.
      SaveData(0);
    }

    private void BTN_COLOR_Click(object sender, RoutedEventArgs e)
    {
      System.Windows.Forms.ColorDialog clr = new System.Windows.Forms.ColorDialog();
      if (clr.ShowDialog() == System.Windows.Forms.DialogResult.OK)
      {
        // Converts the WinForms dialog colour to a WPF colour for the button brush.
        System.Windows.Media.Color mColor = System.Windows.Media.Color.FromArgb(clr.Color.A, clr.Color.R, clr.Color.G, clr.Color.B);
        ((System.Windows.Controls.Button)sender).Background = new SolidColorBrush(mColor);
        tmp_color = clr.Color.A.ToString() + "|" + clr.Color.R.ToString() + "|" + clr.Color.G.ToString() + "|" + clr.Color.B.ToString();
      }
    }

    /// <summary>
    /// Получение списка оборудования для конкретного типа испытаний
    /// </summary>
    /// <param name="iType"></param>
    private void getEquipment(int iType)
    {
      // Skipped while cmb_EQUIPMENT_SelectionChanged is running.
      if (!bChangeEq) return;

      try
      {
        cmb_EQUIPMENT.Items.Clear();
        cmb_EQUIPMENT.Items.Add("");
        lidEquipment.Clear();
        lidEquipment.Add(0);

        // Lists the equipment for the given test type, with 0 from FillTreeView.
        foreach (Equipment e in Equipment.getByTestType(iType,false))
          {
            cmb_EQUIPMENT.Items.Add(e.nm);
            lidEquipment.Add(e.id);
          }
      }
      catch {; }
    }

    private void getTestTypes(int idEq)
    {
      if (!bChangeTT) return;

      // Selects the test type that matches the equipment. The resulting cmb_TESTTYPES change
      // cannot reload the equipment list, because bChangeEq is still false.
      int idInd = DBUtil.Helper.getCBoxIndex(lidTestTypes, TestTypes.getByEquipment(idEq)).Value;

      cmb_TESTTYPES.SelectedIndex = idInd;
    }

    private void cmb_TESTTYPES_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      // Clearing and refilling the equipment combo can raise its SelectionChanged. With this flag
      // false, getTestTypes returns without resetting the test type.
      bChangeTT = false;

      int idType=-1;
      // TryParse sets idType to 0 whenever parsing fails, so the -1 start value never survives.
      int.TryParse(DBUtil.Helper.getCBoxValue(cmb_TESTTYPES, lidTestTypes).ToString(), out idType);

      getEquipment(idType);

      bChangeTT = true;
    }

    private void cmb_EQUIPMENT_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      // The mirror of cmb_TESTTYPES_SelectionChanged. It keeps getEquipment from rebuilding the
      // list the user is choosing from.
      bChangeEq = false;

      int idEq = -1;
      int.TryParse(DBUtil.Helper.getCBoxValue(cmb_EQUIPMENT, lidEquipment).ToString(), out idEq);

      getTestTypes(idEq);

      bChangeEq = true;
    }

    private void TB_X_LostFocus(object sender, RoutedEventArgs e)
    {
      updateCoord(sender);
    }

    private void updateCoord(object sender)
    {
      TextBox box = (sender as TextBox);

      // Editing X or Y converts plan coordinates (mode "L") to latitude and longitude. Editing
      // latitude or longitude converts back to plan X/Y, rounded to 2 places.
      if (box.Name == "TB_X" || box.Name == "TB_Y")
      {
        Coordinates curni = new Coordinates(DBUtil.Helper.getDbl(TB_X.Text), DBUtil.Helper.getDbl(TB_Y.Text), "L");
        TB_LATITUDE.Text = Math.Round(curni.Latitude, 6).ToString();
        TB_LONGITUDE.Text = Math.Round(curni.Longitude, 6).ToString();
      }
      
      if (box.Name == "TB_LATITUDE" || box.Name == "TB_LONGITUDE")
      {
        Coordinates curni = new Coordinates(DBUtil.Helper.getDbl(TB_LATITUDE.Text), DBUtil.Helper.getDbl(TB_LONGITUDE.Text));
        TB_X.Text = Math.Round(curni.PlanX, 2).ToString();
        TB_Y.Text = Math.Round(curni.PlanY, 2).ToString();
      }
      
    }

    private void BTN_DATA_ENTRY_Click(object sender, RoutedEventArgs e)
    {
      // Saves first so the entry form works on the stored place and test.
      SaveData(idTp);
      MainWindow mw = new MainWindow();
      int iTypeDta = 0;
     
      iTypeDta = mw.TypeDta(idTp);
      //если испытание в скважине
      if (tp.testtype == (int)Define.EQTT.TMP_WELL)
      {
        TempTests_Form frmTemp = new TempTests_Form(tp.id);
        frmTemp.ShowDialog();
      }
      //если испытание штамповое
      else if (tp.testtype == (int)Define.EQTT.STF_PLTM)
      {
        StampTests_Form StpF = new StampTests_Form(tp.id);
        StpF.ShowDialog(); 
      }
      //если испытание лабораторное
      else if (tp.testtype == (int)Define.EQTT.LAB_GMM)
      {
        LithologicColumn_ViewModel LCVM = new LithologicColumn_ViewModel(idTp);
        LithologicColumn_Form lcvf = new LithologicColumn_Form(idTp,3);
        lcvf.DataContext = LCVM;
        lcvf.ShowDialog();
      }
      else
      {
        InputData_Form IDF = new InputData_Form(idTp, iTypeDta);
        IDF.ShowDialog();
      }
      
      // Re-reads the test date after entry, falling back to the current timestamp when it is null.
      TB_DT.SelectedDate = App.db.GetOneIdP("select coalesce(t.dt, current_timestamp) from tests t where t.link_testplaces = @p1", new object[]{idTp}) as DateTime?;
    }

    private void TB_X_TextChanged(object sender, TextChangedEventArgs e)
    {

    }

    private void mnuDelete_Click(object sender, RoutedEventArgs e)
    {
      if (MessageBox.Show(App.Dict.GetValue(Define.DLG_CONFIRM, "", false).ToString(), App.Dict.GetValue(Define.LBL_DELETE, "", false).ToString(),
                          MessageBoxButton.YesNo) != MessageBoxResult.Yes) return;

      // Removes the groundwater item only from the in-memory list. It reaches the database on the
      // next SaveData.
      t.groundwaters.Remove((GroundWater)list_GROUNDWATER.SelectedValue);
      list_GROUNDWATER.DataContext = null;
      list_GROUNDWATER.DataContext = t.groundwaters;
    }
    private void BTN_CLEAR_Click(object sender, RoutedEventArgs e)
    {
      //изменяем состояние комбобоксов и формы в целом (активные, неактивные)
      if (t == null) return;
      if (MessageBox.Show(App.Dict.GetValue(Define.DLG_CONFIRM, "", false).ToString(), App.Dict.GetValue("LBL_CLEAR", "", false).ToString(),
                          MessageBoxButton.YesNo) != MessageBoxResult.Yes) return;
        // After clearing the test data, update_cb_states re-enables the combos if no layers
        // remain.
        t.ClearData();
        update_cb_states();
        
    }

    /// <summary>
    /// Test type and equipment are locked while the test has layers, so they cannot change under
    /// existing data.
    /// </summary>
    private void update_cb_states()
    {
        if (t != null && t.layers.Count > 0)
      {
        cmb_TESTTYPES.IsEnabled = false;
        cmb_EQUIPMENT.IsEnabled = false;
      }
      else
      {
        cmb_TESTTYPES.IsEnabled = true;
        cmb_EQUIPMENT.IsEnabled = true;
      }
      

    }

    private void BTN_HELP_Click(object sender, RoutedEventArgs e)
    { //Вызов справки
      App.OpenHelp("#_Toc506739927", 0);
    }

    // вызов справки
    private void Help_Click(object sender, RoutedEventArgs e)
    {
      // The splash screen is shown while the help form is being built. It is closed with a zero
      // fade just before the dialog opens.
      System.Windows.SplashScreen SSC = new System.Windows.SplashScreen("Resources/SplashScreen.png");
      SSC.Show(false);
      info_help_Form infoDB = new info_help_Form("TestPlaces_Form", 1);
      SSC.Close(new TimeSpan(0));//окно справки выскочет но не потускнеет
      infoDB.ShowDialog();
      infoDB = null;
    }
  }
}
