/*
 * Shows one project building's plan beside a tree of the project's buildings and their test
 * places, and passes the chosen test place to ShallowFoundation_ViewModel for calculation.
 * ObjectId, TPId and bld hold the current choice. The constructor and tree selection handler
 * change it, and BuildPlan and the menu handlers read it. FillTP builds the tree from one query
 * over buildings and test places, with tags that the selection handler parses. BuildPlan fits the
 * building's lines and report test places into a fixed-width canvas by computing a scale and
 * offsets stored on the building object. The combo box handlers pass choices to the view model and
 * swap the scheme picture and visible input rows.
 */
using System;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;


using dorvatra.common;
using dorvatra.models;
using System.Data;


namespace dorvatra.forms
{
    /// <summary>
    /// Логика взаимодействия для ShallowFoundation_Form.xaml
    /// </summary>
    public partial class ShallowFoundation_Form : Window
    {

        /// <summary>
        /// Id of the building in use; 0 means none, which skips the plan and the parameters menu.
        /// </summary>
        int ObjectId;
        /// <summary>
        /// Id of the chosen test place; 0 means none, and the calculation and characteristics menus
        /// then only show a message.
        /// </summary>
        int TPId;

        /// <summary>
        /// Building whose plan is drawn and whose size fills the inputs; stays null when the
        /// project has no buildings and no id is given.
        /// </summary>
        dorvatra.models.Building bld;

        public ShallowFoundation_Form(int pObjectId = 0)
        {
            InitializeComponent();
            // Set once the elements exist: the method and section handlers that the bindings fire
            // set the picture and the visible rows.
            DataContext = new ShallowFoundation_ViewModel();

            ObjectId = pObjectId;
            // With no id given, the first building of the project is used, so the tree opens with
            // it selected; with an empty project nothing is drawn.
            if (ObjectId > 0)
            {
                bld = App.prj.GetBuilding(ObjectId);
                BuildPlan(ObjectId);
            }
            else
            {
                if (App.prj.Buildings.Count > 0)
                {
                    bld = App.prj.Buildings[0];
                    ObjectId = bld.id;
                    BuildPlan(ObjectId);
                }
            }
            FillTP();
        }

        /// <summary>
        /// Заполняет дерево объектов проекта и их точек испытаний
        /// </summary>
        private void FillTP()
        {
            // The tree is rebuilt from scratch each call, so it can be run again after the
            // building dialog closes.
            TrvTestPlaces.Items.Clear();

            TreeViewItem itemProject = new TreeViewItem();
            TreeViewItem itemParent = null;
            TreeViewItem itemChild = null;
            itemProject.Header = App.prj.nm;
            // Tags are "0" for the project, "bld:<id>" for a building and "tp:<id>" for a test
            // place; TrvTestPlaces_SelectedItemChanged splits them on ':' to find the kind and id.
            itemProject.Tag = "0";
            itemProject.IsExpanded = true;

            // The left join gives one row per test place, plus one row with an empty test place
            // for a building that has none; ordering by building id keeps each building's rows
            // together.
            DBUtil.ResultData rd = App.db.OpenSQLP("select b.id as idBld, tp.id as idTp, b.nm as nmBld, tp.nm as nmTp " +
                "from buildings b left join testplaces tp on b.id = tp.link_buildings where b.link_projects =  @p1 order by b.id", new string[] { (App.prj.id).ToString() });

            int lastBldId = -1;
            foreach (DataRow dr in rd.Data.Rows)
            {
                // A new building node starts only when the building id differs from the previous
                // row's, so each building appears once even with many test places.
                if (lastBldId != int.Parse(dr["idBld"].ToString()))
                {
                    itemParent = new TreeViewItem();
                    itemParent.Header = dr["nmBld"].ToString();
                    itemParent.Tag = "bld:" + dr["idBld"].ToString();
                    itemProject.Items.Add(itemParent);
                }

                if (int.Parse(dr["idBld"].ToString()) == ObjectId)
                {
                    itemParent.IsSelected = true;
                    itemParent.IsExpanded = true;
                }

                // A building without test places comes back with a database null here, whose text
                // is empty, so no child is added.
                if (dr["idTp"].ToString() != "")
                {
                    DBUtil.ResultData rdEq = App.db.OpenSQLP("select eqtypecode from v_testplaces " +
                                "where id = @p1", new string[] { dr["idTp"].ToString() });
                    // One child node is added for each row the view returns for this test place; a
                    // test place with no row in v_testplaces gets no node.
                    foreach (DataRow drEq in rdEq.Data.Rows)
                    {
                            itemChild = new TreeViewItem();
                            itemChild.Header = dr["nmTp"].ToString();
                            itemChild.Tag = "tp:" + dr["idTp"].ToString();
                            itemParent.Items.Add(itemChild);

                            // Reselects the previously chosen test place after a rebuild, e.g.
                            // after the building dialog.
                            if (TPId == int.Parse(dr["idTp"].ToString()))
                            {
                                itemChild.IsSelected = true;
                            }
                    }
                }

                lastBldId = int.Parse(dr["idBld"].ToString());
            }

            TrvTestPlaces.Items.Add(itemProject);
        }



        /// <summary>
        /// Событие нажатия в дереве (выбранный ресурс).
        /// В зависимости от выбранного ресурса загружает его параметры
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TrvTestPlaces_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (e.NewValue as TreeViewItem != null)
            {
                // Previous building id, kept to tell whether the choice moved to another building.
                int bId = ObjectId;
                string val = ((TreeViewItem)e.NewValue).Tag.ToString();
                string parentVal = "";
                // The project node's tag "0" matches neither branch, so choosing it leaves
                // ObjectId and TPId as they were.
                if (val.Split(':')[0] == "tp")
                {
                    // A test place node's parent is always its building node, whose tag carries
                    // the building id.
                    parentVal = (((TreeViewItem)e.NewValue).Parent as TreeViewItem).Tag.ToString();
                }

                if (val.Split(':')[0] == "tp")
                {
                    ObjectId = int.Parse(parentVal.Split(':')[1]);
                    TPId = int.Parse(val.Split(':')[1]);

                    App.prj.GetTestByTestplace(TPId);
                    TestPlace curSkv = App.prj.GetTestPlace(TPId);

                    // If the test place belongs to another building, bld is loaded for it before
                    // these values are computed.
                    if (bId != ObjectId) bld = App.prj.GetBuilding(ObjectId);
                    WidthTB.Text = Convert.ToString(Math.Round(bld.width, 2));
                    LengthTB.Text = Convert.ToString(Math.Round(bld.length, 2));
                    // Depth is the test place elevation less the building embedment, e.g. z 150.37
                    // and embedment 148.20 give 2.17.
                    DepthTB.Text = Convert.ToString(Math.Round((curSkv.z - bld.embedment), 2));
                    // Load, angle and eccentricity inputs reset to 0 and both factors to 1 each
                    // time a test place is chosen.
                    VerticalAngleTB.Text = "0";
                    LoadTB.Text = "0";
                    FoundationAngleTB.Text = "0";
                    EbTB.Text = "0";
                    ElTB.Text = "0";
                    SafeFactorTB.Text = "1";
                    ConditionFactorTB.Text = "1";
                }
                else if (val.Split(':')[0] == "bld")
                {
                    ObjectId = int.Parse(val.Split(':')[1]);
                    TPId = 0;
                }

                // Runs after either branch when the building changed. For a test place of another
                // building this overwrites WidthTB with width rounded to a whole number
                // (Math.Round with no digits rounds halves to even), while LengthTB and DepthTB
                // keep two decimals.
                if (ObjectId > 0 && bId != ObjectId)
                {
                    bld = App.prj.GetBuilding(ObjectId);

                    WidthTB.Text = Convert.ToString(Math.Round(bld.width));
                    VerticalAngleTB.Text = "0";
                    LoadTB.Text = "0";
                    FoundationAngleTB.Text = "0";
                    EbTB.Text = "0";
                    ElTB.Text = "0";
                    SafeFactorTB.Text = "1";
                    ConditionFactorTB.Text = "1";
                    // The plan is redrawn only when the building changes; another test place of
                    // the same building keeps the current drawing.
                    BuildPlan(ObjectId);
                }
            }
        }

        private void mnuTestPlaceChars_Click(object sender, RoutedEventArgs e)
        {
            // Requires a chosen test place; its name is added to the localized title of the
            // dialog.
            if (TPId > 0)
            {
                TestPlace t = App.prj.GetTestPlace(TPId);
                SettlementsChars_Form ag = new SettlementsChars_Form(TPId, false, 
                        App.Dict.GetValue("TTL_TPCHARS", "").ToString() + " " + t.nm);
                ag.ShowDialog();
            }
            else
            {
                MessageBox.Show(App.Dict.GetValue("MSG_MUSTCHOOSETP", "").ToString());
            }
        }


        /// <summary>
        /// Прорисовка плана объекта в координатном окне
        /// </summary>
        /// <param name="pwidth">ширина координатного окна</param>
        private void BuildPlan(int id, bool need_graph = true, double n = 2.0, double pwidth = 250.0)
        {
            // Plan lines and markers belong to the building and test place objects and are
            // re-added below; WPF elements can have only one parent, so the canvas is cleared
            // first.
            CanvObj.Children.Clear();

            double maxLX = -1000000.0;
            double maxLY = -1000000.0;
            double minLX = 1000000.0;
            double minLY = 1000000.0;
            double width = 0; // ширина прямоугольника с ростверком 
            // Only each line's start point (x1l, y1l) widens the bounds; end points are not
            // checked.
            foreach (BuildingPlan l in bld.Lines)
            {
                if (l.x1l < minLX) minLX = l.x1l;
                if (l.y1l < minLY) minLY = l.y1l;
                if (l.x1l > maxLX) maxLX = l.x1l;
                if (l.y1l > maxLY) maxLY = l.y1l;
            }
            // Width is the X span of the plan lines alone, before test places can widen it.
            width = maxLX - minLX;

            // Only test places marked for the final report count, after rotating their coordinates
            // by the building angle so they line up with the plan lines.
            foreach (TestPlace t in bld.TestPlaces.Where(x => x.infinalrep == "1"))
            {
                Point p = GeoUtils.ConvertToAngle(t.x, t.y, bld.angle);
                if (p.X < minLX) minLX = p.X;
                if (p.Y < minLY) minLY = p.Y;
                if (p.X > maxLX) maxLX = p.X;
                if (p.Y > maxLY) maxLY = p.Y;
            }
            // Ratio of the full X span to the plan lines' X span, at least 1; e.g. lines over
            // 0..30 and a test place at x=36 give 36/30 = 1.2.
            double k = (maxLX - minLX) / width;

            // sc is model units per pixel, taken from whichever span is larger so both fit into
            // pwidth pixels; e.g. spans 36 by 20 with pwidth 250 give sc = 0.144.
            bld.sc = (maxLX - minLX) / pwidth; //250 ширина окна программы с координатной плоскостью
            if (bld.sc < (maxLY - minLY) / pwidth) bld.sc = (maxLY - minLY) / pwidth;
            // Leaves a 20-pixel margin on the left.
            bld.xShift = minLX - 20 * bld.sc;
            // Canvas Y grows downward, so Y is mirrored around yShift; the extra term centres the
            // drawing in pwidth+10 pixels of height. In the example yShift = maxLY + (260*0.144 -
            // 20)/2 = maxLY + 8.72, putting the top point about 61 px down.
            bld.yShift = maxLY + ((pwidth + 10) * bld.sc - (maxLY - minLY)) / 2;

            // With no lines and no report test places the bounds stay inverted, the spans are
            // negative and sc is not positive, so nothing is drawn.
            if (bld.sc > 0)
            {
                bld.Rect = dorvatra.models.Mesh.BuildingMesh(bld, CanvObj.Width, pwidth);

                foreach (BuildingPlan line in bld.Lines)
                {
                    line.PlanLine2.X1 = ((line.x1l - bld.xShift) / bld.sc);
                    line.PlanLine2.X2 = ((line.x2l - bld.xShift) / bld.sc);
                    line.PlanLine2.Y1 = ((-line.y1l + bld.yShift) / bld.sc);
                    line.PlanLine2.Y2 = ((-line.y2l + bld.yShift) / bld.sc);
                    CanvObj.Children.Add(line.PlanLine2);
                }

                foreach (TestPlace tp in bld.TestPlaces)
                {
                    if (tp.infinalrep == "1")
                    {
                        Point l = GeoUtils.ConvertToAngle(tp.x, tp.y, bld.angle);

                        // The marker is centred on the point by subtracting half its size; its
                        // label is placed at the marker's lower-right corner.
                        tp.marker2.SetValue(Canvas.TopProperty, ((-l.Y + bld.yShift) / bld.sc) - (tp.marker2.Height / 2));
                        tp.marker2.SetValue(Canvas.LeftProperty, ((l.X - bld.xShift) / bld.sc) - (tp.marker2.Width / 2));
                        tp.tb2.SetValue(Canvas.TopProperty, ((-l.Y + bld.yShift) / bld.sc) + (tp.marker2.Height / 2));
                        tp.tb2.SetValue(Canvas.LeftProperty, ((l.X - bld.xShift) / bld.sc) + (tp.marker2.Width / 2));

                        CanvObj.Children.Add(tp.marker2);
                        CanvObj.Children.Add(tp.tb2);
                    }
                }

                if (bld != null)
                {
                    if (need_graph)
                    {
                        // Bitmap size follows the plan width shrunk by k; e.g. pwidth 250, k 1.2,
                        // length 30 and width 12 give 208 by 83 pixels.
                        System.Drawing.Bitmap bitmap =
                           new System.Drawing.Bitmap(
                                   Convert.ToInt32(pwidth / k),
                                   Convert.ToInt32(pwidth / bld.length * bld.width / k)
                               );

                        // Both loops step by length/pwidth/k model units (0.1 in the example), one
                        // step per bitmap column.
                        for (double i = 0; i < bld.length; i += bld.length / pwidth / k)
                        {
                            for (double j = 0; j < bld.width; j += bld.length / pwidth / k)
                            {
                                // Points are mapped with the plan scale and clamped into the
                                // bitmap, since i/sc can reach past the last column (30/0.144 is
                                // about 208 against width 208).
                                int x = Convert.ToInt32(i / bld.sc);
                                int y = Convert.ToInt32(bitmap.Height - j / bld.sc - 1);
                                if (x < 0) x = 0;
                                if (x > bitmap.Width - 1) x = bitmap.Width - 1;
                                if (y < 0) y = 0;
                                if (y > bitmap.Height - 1) y = bitmap.Height - 1;

                                // Points inside the building polygon are coloured from the value
                                // GetKShepard returns for them, with n passed through; points
                                // outside are white.
                                if (bld.polygon.PointInPolygon(i, j))
                                {
                                    System.Drawing.Color color1 = bld.GetBedCoefColor(bld.GetKShepard(i, j, n, 0.001));
                                    bitmap.SetPixel(x, y, color1);
                                }
                                else
                                {
                                    System.Drawing.Color color1 = System.Drawing.Color.White;
                                    bitmap.SetPixel(x, y, color1);
                                }
                            }
                        }
                    }
                }
            }
        }

        private void mnuCalc_Click(object sender, RoutedEventArgs e)
        {
            if (TPId > 0)
            {
                String strErr = "";
                // Calc returns an empty string on success; any other text is shown as the error.
                strErr = (this.DataContext as ShallowFoundation_ViewModel).Calc(TPId);
                if (strErr != "")
                {
                    MessageBox.Show(strErr);
                }
            }
            else
            {
                MessageBox.Show(App.Dict.GetValue("MSG_SELECTTP", "").ToString());
            }
        }

        private void mnuObjectParams_Click(object sender, RoutedEventArgs e)
        {
            if (ObjectId > 0)
            {
                // After the modal dialog closes, the plan is redrawn from the current bld and the
                // tree is rebuilt from the database, keeping the current building and test place
                // selections.
                Buildings_Form frm = new Buildings_Form( ObjectId, true);
                frm.ShowDialog();

                BuildPlan(ObjectId);
                FillTP();
            }
        }

        private void mnuDiag_Click(object sender, RoutedEventArgs e)
        {
            if (bld != null)
            {
                forms.SettlementsDiagram_Form frm = new forms.SettlementsDiagram_Form( bld);
                frm.ShowDialog();
            }
        }

        private void MethCB2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Eurocode and Terzaghi share one scheme picture; another method leaves the picture
            // unchanged.
            switch ((this.DataContext as ShallowFoundation_ViewModel).SelectedType.method)
            {
                case MethodType.SP22: SchemeImg.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(BaseUriHelper.GetBaseUri(this), "/dorvatra;component/Resources/shallowsp.png")); break;
                case MethodType.Eurocode: SchemeImg.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(BaseUriHelper.GetBaseUri(this), "/dorvatra;component/Resources/shallowterzaghi.png")); break;
                case MethodType.Terzaghi: SchemeImg.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(BaseUriHelper.GetBaseUri(this), "/dorvatra;component/Resources/shallowterzaghi.png")); break;
                case MethodType.Meyerhof: SchemeImg.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(BaseUriHelper.GetBaseUri(this), "/dorvatra;component/Resources/shallowmeyerhof.png")); break;
               
            }
               
        }

        private void SectionCB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The list is bound one way and empties while the method changes; a chosen section is
            // handed to the view model here.
            if (SectionTB.SelectedItem == null)
                return;
            (this.DataContext as ShallowFoundation_ViewModel).SelectedSectionFrm = (ShallowSection)SectionTB.SelectedItem;
            // Hidden keeps a row's space in the layout while Collapsed removes it; the load row is
            // collapsed for all four methods.
            switch ((this.DataContext as ShallowFoundation_ViewModel).SelectedType.method)
            {
                case MethodType.SP22:
                    {
                        VAGrd.Visibility = System.Windows.Visibility.Visible;
                        LoadGrd.Visibility = System.Windows.Visibility.Collapsed;
                        FAGrd.Visibility = System.Windows.Visibility.Hidden;
                        ebGrd.Visibility = System.Windows.Visibility.Visible;
                        elGrd.Visibility = System.Windows.Visibility.Visible;
                        CuGrd.Visibility = System.Windows.Visibility.Hidden;
                    };
                    break;
                case MethodType.Eurocode:
                    {
                        VAGrd.Visibility = System.Windows.Visibility.Hidden;
                        LoadGrd.Visibility = System.Windows.Visibility.Collapsed;
                        FAGrd.Visibility = System.Windows.Visibility.Visible;
                        ebGrd.Visibility = System.Windows.Visibility.Visible;
                        elGrd.Visibility = System.Windows.Visibility.Visible;
                        CuGrd.Visibility = System.Windows.Visibility.Visible;
                    };
                    break;
                case MethodType.Terzaghi:
                    {
                        VAGrd.Visibility = System.Windows.Visibility.Hidden;
                        LoadGrd.Visibility = System.Windows.Visibility.Collapsed;
                        FAGrd.Visibility = System.Windows.Visibility.Hidden;
                        ebGrd.Visibility = System.Windows.Visibility.Hidden;
                        elGrd.Visibility = System.Windows.Visibility.Hidden;
                        CuGrd.Visibility = System.Windows.Visibility.Hidden;
                    };
                    break;
                case MethodType.Meyerhof:
                    {
                        VAGrd.Visibility = System.Windows.Visibility.Visible;
                        LoadGrd.Visibility = System.Windows.Visibility.Collapsed;
                        FAGrd.Visibility = System.Windows.Visibility.Hidden;
                        ebGrd.Visibility = System.Windows.Visibility.Hidden;
                        elGrd.Visibility = System.Windows.Visibility.Hidden;
                        CuGrd.Visibility = System.Windows.Visibility.Hidden;
                    };
                    break;
            }

            // The length row is shown only for plates, and round sections label the width input as
            // a diameter.
            switch ((this.DataContext as ShallowFoundation_ViewModel).SelectedSection.Type)
            {
                case SectionType.Band: 
                    {
                        LGrd.Visibility = System.Windows.Visibility.Hidden;
                        LblWidth.Content = App.Dict.GetString("LBL_SHALLOWWIDTH");
                    };
                    break;
                case SectionType.Plate:
                    {
                        LGrd.Visibility = System.Windows.Visibility.Visible;
                        LblWidth.Content = App.Dict.GetString("LBL_SHALLOWWIDTH");
                    };
                    break;
                case SectionType.Quad:
                    {
                        LGrd.Visibility = System.Windows.Visibility.Hidden;
                        LblWidth.Content = App.Dict.GetString("LBL_SHALLOWWIDTH");
                    };
                    break;
                case SectionType.Round:
                    {
                        LGrd.Visibility = System.Windows.Visibility.Hidden;
                        LblWidth.Content = App.Dict.GetString("LBL_SHALLOWDIAMETER");
                    };
                    break;
            }
        }

        private void DrainCB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A null selection, as while the list reloads, is ignored so the view model keeps its
            // last drain.
            if (DrainTB.SelectedItem != null)
                (this.DataContext as ShallowFoundation_ViewModel).SelectedDrainFrm = (ShallowDrain)DrainTB.SelectedItem;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Detaches the model-owned lines and markers from this canvas, since a WPF element
            // cannot join another panel while it still has a parent.
            CanvObj.Children.Clear();
        }

        private void mnuHelp_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.SplashScreen splash = new System.Windows.SplashScreen(@"Resources/SplashScreen.png");
            // The splash is shown only while the info form is created and is closed at once with
            // no fade; the general help opens after the info dialog is closed.
            splash.Show(false);

            info_help_Form ifrm = new info_help_Form("ShallowFoundation_Form", 1);
            splash.Close(new TimeSpan(0));
            ifrm.ShowDialog();
            ifrm = null;

            App.OpenHelp();
        }


    }
}
