/*
 * Shows a tree of soil-characteristic checkboxes, lets the user choose which characteristics are
 * marked as defaults, and saves those choices back to the IGE_CHARTYPES table. The constructor
 * builds the tree once. FillingTree reads every num/isdefault row in one query, and FindCheck
 * looks up each leaf's Num in that result to set its starting check state. Pressing OK walks the
 * same node objects through updatechild, which sends one UPDATE per leaf and then closes the
 * window. Group nodes carry no Num and are never written; only leaves map to table rows. Separate
 * handlers set a texture or colour for the item selected in litcol and record the Uid of a pressed
 * checkbox in a static field.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Forms;
using ZedGraph;
using System.IO.Compression;
using System.Collections.ObjectModel;
using System.Data.OleDb;
using System.Data;
using System.Xml.Linq;
using DBUtil;
using dorvatra.models;
using System.Data.SqlClient;

namespace dorvatra.forms {
    /// <summary>
    /// Логика взаимодействия для IGESettings_Form.xaml
    /// </summary>
    public partial class IGESettings_Form : System.Windows.Window 
    {
        /// <summary>
        /// Root collection of the tree. FillingTree fills it and then assigns it to
        /// treeView.ItemsSource, so BTN_OK_Click later reads back these same node objects through
        /// the control. The setter is private, so outside code can add to or change the items but
        /// cannot replace the collection itself.
        /// </summary>
        public ObservableCollection<IGETreeViewNode> Nodes { get; private set; }


        /// <summary>
        /// The order of the three calls matters. Nodes must exist before FillingTree clears and
        /// fills it. InitializeComponent must run before FillingTree, because FillingTree assigns
        /// treeView.ItemsSource and the treeView field is only set while the XAML loads. Swapping
        /// the last two calls would make that assignment throw a NullReferenceException.
        /// </summary>
        public IGESettings_Form()
        {
            Nodes = new ObservableCollection<IGETreeViewNode>(); ;
            InitializeComponent();
            FillingTree();
        }
        /// <summary>
        /// Saves the check state of every leaf and then closes the window. This handler is the only
        /// place in this class that writes to IGE_CHARTYPES; the other handlers change only UI
        /// state or a static field. Writes are sent one statement per leaf with no batching, so if
        /// any ExecSQLP call throws, the loop stops, the rows already updated stay updated, and
        /// Close is not reached.
        /// </summary>
        private void BTN_OK_Click(object sender, RoutedEventArgs e)
        {
            // ItemsSource and Nodes refer to the same collection after FillingTree, so the cast to
            // IGETreeViewNode holds for each item. Each root is passed separately. Roots with no
            // children, the Num 5 leaf at the top and the Num 0 leaf at the bottom, take
            // updatechild's leaf branch directly, while group roots recurse.
            foreach (var item in treeView.ItemsSource)
                updatechild((IGETreeViewNode)item);

            // Close runs only after every root has been processed, so the window stays open if a
            // write fails partway.
            this.Close();
        }

        /// <summary>
        /// Writes the check state of every leaf at or below node, recursing through group nodes. A
        /// node counts as a leaf when its Children collection is empty; only leaves were given a
        /// Num, so group nodes produce no statements. Example for n1: its loop meets n2, n31 and
        /// n32, all groups, and recurses into each. Inside n2, leaves 17 to 27 are written inline,
        /// n212 recurses to write 28 and 29, and then leaves 30 to 52 are written inline.
        /// </summary>
        private void updatechild(IGETreeViewNode node)
        {
            // The leaf branch is reached only when updatechild is called directly on a leaf. In
            // this class that happens only for the two root leaves passed from BTN_OK_Click;
            // deeper leaves are handled by the inner loop below without a further call.
            if (node.Children.Count == 0)
            {
                // IsChecked is tested against true and against false separately. A value that is
                // neither (null, if the property type is nullable) sends no statement and leaves
                // the row's ISDEFAULT as it was. An UPDATE whose NUM matches no row changes
                // nothing, so a leaf whose Num has no row in the table is not saved anywhere.
                if (node.IsChecked == true) App.db.ExecSQLP("UPDATE IGE_CHARTYPES SET ISDEFAULT = '1' WHERE(NUM = '" + node.Num + "');");
                if (node.IsChecked == false) App.db.ExecSQLP("UPDATE IGE_CHARTYPES SET ISDEFAULT = '0' WHERE(NUM = '" + node.Num + "');");

            }
            else
            {
                // Children are visited in the order FillingTree added them. Leaves and groups may
                // sit side by side at one level: under n3132 the loop recurses into two groups and
                // then writes leaf 91 inline; under n8 it writes leaf 225 first and then recurses
                // twice.
                foreach (IGETreeViewNode item in node.Children)
                {
                    if (item.Children.Count == 0)
                    {
                        // Same pair of statements as the leaf branch above, applied to a child
                        // that has no children of its own. Calling updatechild(item) would give
                        // the same result one call deeper. Any change to the SQL text or to the
                        // true/false handling must be made in both places, or root leaves and
                        // nested leaves will be saved differently.
                        if (item.IsChecked == true) App.db.ExecSQLP("UPDATE IGE_CHARTYPES SET ISDEFAULT = '1' WHERE(NUM = '" + item.Num + "');");
                        if (item.IsChecked == false) App.db.ExecSQLP("UPDATE IGE_CHARTYPES SET ISDEFAULT = '0' WHERE(NUM = '" + item.Num + "');");

                    }
                    else
                    {
                        // Recursion depth follows tree depth. The deepest chains FillingTree
                        // builds, such as n1, n31, n313, n3131, n31311, n313112, n3131121 and then
                        // leaves 76 and 77, reach seven nested updatechild calls counting the one
                        // from BTN_OK_Click. Adding deeper levels only adds call depth; no other
                        // change is needed here.
                        updatechild(item);
                    }
                }

            }

        }
        /// <summary>
        /// Returns whether any row of res has num equal to the given number and isdefault equal to
        /// "1". Both sides are compared as strings, so an integer column value 17 matches num 17
        /// through "17" == "17". The loop keeps scanning after a hit, so if a num has duplicate
        /// rows, any single "1" makes the result true. A num absent from the table gives false.
        /// Each call scans every row, and FillingTree calls it once per leaf over the same result.
        /// </summary>
        private bool FindCheck(DBUtil.ResultData res, int num)
        {
            // Starting at false means a missing row, or a row whose isdefault is anything other
            // than "1" (for example "0" or a database null, which does not render as "1"), leaves
            // the leaf unchecked.
            bool isChecked = false;
            foreach (System.Data.DataRow item in res.Data.Rows)
            { 
                // Columns are looked up by name on each row. The select in FillingTree must
                // therefore keep returning columns named num and isdefault; if either were renamed
                // or dropped from that query, this indexer would throw instead of returning false.
                if (item["num"].ToString() == num.ToString() && item["isdefault"].ToString() == "1")
                {
                    // There is no break, but later rows never reset the flag to false, so the
                    // order of rows in the result does not change the outcome.
                    isChecked = true;
                }
            }
            return isChecked;
        }
        /// <summary>
        /// Builds the whole tree in code. It loads the default flags once, then creates every node
        /// with its label, its starting check state and, for leaves, the Num that ties it to an
        /// IGE_CHARTYPES row. Group nodes are created checked and expanded with no Num; leaves take
        /// their check state from FindCheck. Each link is made in both directions,
        /// child.Parent.Add(parent) and then parent.Children.Add(child). A root is added to Nodes
        /// after its subtree is complete, and the collection is bound to treeView at the end.
        /// </summary>
        private void FillingTree()
        {
            // Clearing lets the method rebuild from scratch if it is run again. When called from
            // the constructor, Nodes is still empty, so the call has no effect there.
            Nodes.Clear();

            // One query fetches all rows, and every FindCheck call below reads from this in-memory
            // result instead of querying per leaf. The result is a snapshot: changes made to the
            // table after this line do not show until the tree is rebuilt. Leaves whose Num has no
            // row here start unchecked.
            DBUtil.ResultData igechartypes= App.db.OpenSQLP("select num, isdefault from IGE_CHARTYPES");

             // The first root is a single leaf with Num 5. It is added to Nodes before the groups,
             // so it is shown at the top of the tree. Having no children, it is saved through
             // updatechild's leaf branch.
             IGETreeViewNode n = new IGETreeViewNode()
            {
                Text = " Гранулометрический состав",
                IsChecked = FindCheck(igechartypes,5),
                Num = 5
            };
            // Roots appear in the order they are added to Nodes: this leaf, then the groups n1 and
            // n4 through n18, then the Num 0 leaf last.
            Nodes.Add(n);


            // n1 is the first group root. Like every group node built here, it starts checked and
            // expanded, has no Num, and is never written to the table. It is added to Nodes only
            // after its three subgroups n2, n31 and n32 are complete.
            IGETreeViewNode n1 = new IGETreeViewNode()
            {
                Text = " Дисперсные грунты",
                IsChecked = true,
                IsExpanded= true

            };

            // n2 is the first of n1's three subgroups. Its children use Num 17 to 52 in order,
            // with the nested group n212 holding 28 and 29 between leaves 27 and 30.
            IGETreeViewNode n2 = new IGETreeViewNode()
            {
                Text = " Физические характеристики",
                IsChecked = true,
                IsExpanded = true

            };
            // Parent is filled before Children throughout this method. Parent is used as a
            // collection, through Add, so it could hold several entries. Here each non-root node
            // receives exactly one parent entry, and roots receive none.
            n2.Parent.Add(n1);
            n1.Children.Add(n2);

            // Leaf pattern used for every setting below. Text is the visible label. Num is the key
            // matched against the num column, by FindCheck on load and by updatechild on save, so
            // the number passed to FindCheck and the one assigned to Num must be the same.
            // Example: if the table holds num 17 with isdefault 1, FindCheck(igechartypes, 17)
            // returns true and the box starts checked.
            IGETreeViewNode n21 = new IGETreeViewNode()
            {
                Text = " Природная влажность, д.е.",
                IsChecked = FindCheck(igechartypes, 17),
                Num = 17

            };
            // Without the Children.Add on the next line the leaf would not be shown and would not
            // be saved, because both the tree and updatechild walk only Children; the Parent entry
            // alone does not place a node anywhere.
            n21.Parent.Add(n2);
            n2.Children.Add(n21);

            IGETreeViewNode n22 = new IGETreeViewNode()
            {
                Text = " Влажность на границе текучести, д.е.",
                IsChecked = FindCheck(igechartypes, 18),
                Num = 18
            };
            n22.Parent.Add(n2);
            n2.Children.Add(n22);

            IGETreeViewNode n23 = new IGETreeViewNode()
            {
                Text = " Влажность на границе раскатывания, д.е.",
                IsChecked = FindCheck(igechartypes, 19),
                Num = 19
            };
            n23.Parent.Add(n2);
            n2.Children.Add(n23);

            IGETreeViewNode n24 = new IGETreeViewNode()
            {
                Text = " Число пластичности, д.е.",
                IsChecked = FindCheck(igechartypes, 20),
                Num = 20
            };
            n24.Parent.Add(n2);
            n2.Children.Add(n24);

            IGETreeViewNode n25 = new IGETreeViewNode()
            {
                Text = " Показатель текучести, д.е.",
                IsChecked = FindCheck(igechartypes, 21),
                Num = 21
            };
            n25.Parent.Add(n2);
            n2.Children.Add(n25);

            IGETreeViewNode n26 = new IGETreeViewNode()
            {
                Text = " Плотность влажного грунта, г/см^3",
                IsChecked = FindCheck(igechartypes, 22),
                Num = 22
            };
            n26.Parent.Add(n2);
            n2.Children.Add(n26);

            IGETreeViewNode n27 = new IGETreeViewNode()
            {
                Text = " Плотность сухого грунта, г/см^3",
                IsChecked = FindCheck(igechartypes, 23),
                Num = 23
            };
            n27.Parent.Add(n2);
            n2.Children.Add(n27);

            IGETreeViewNode n28 = new IGETreeViewNode()
            {
                Text= " Плотность частиц грунта, г/см^3",
                IsChecked = FindCheck(igechartypes, 24),
                Num = 24
            };
            n28.Parent.Add(n2);
            n2.Children.Add(n28);

            IGETreeViewNode n29 = new IGETreeViewNode()
            {
                Text = " Пористость, д.е.",
                IsChecked = FindCheck(igechartypes, 25),
                Num = 25
            };
            n29.Parent.Add(n2);
            n2.Children.Add(n29);

            IGETreeViewNode n210 = new IGETreeViewNode()
            {
                Text = " Коэффициент пористости, д.е.",
                IsChecked = FindCheck(igechartypes, 26),
                Num = 26
            };
            n210.Parent.Add(n2);
            n2.Children.Add(n210);

            IGETreeViewNode n211 = new IGETreeViewNode()
            {
                Text = " Степень влажности, д.е.",
                IsChecked = FindCheck(igechartypes, 27),
                Num = 27
            };
            n211.Parent.Add(n2);
            n2.Children.Add(n211);

            // n212 is a nested group inside n2, between leaves 27 and 30. From n2's loop,
            // updatechild recurses into it, writes 28 and 29, and then returns to continue with
            // leaf 30.
            IGETreeViewNode n212 = new IGETreeViewNode()
            {
                Text = " Угол естественного откоса",
                IsChecked = true,
                IsExpanded = true
            };
            n212.Parent.Add(n2);
            n2.Children.Add(n212);

            IGETreeViewNode n2121 = new IGETreeViewNode()
            {
                Text = " в сухом состоянии, град.",
                IsChecked = FindCheck(igechartypes, 28),
                Num = 28
            };

            // Leaves under n212 get the same two-way link as leaves directly under n2. Only the
            // node passed to Parent.Add and Children.Add decides the level at which a leaf
            // appears.
            n2121.Parent.Add(n212);
            n212.Children.Add(n2121);

            IGETreeViewNode n2122 = new IGETreeViewNode()
            {
                Text = " под водой, град.",
                IsChecked = FindCheck(igechartypes, 29),
                Num = 29
            };
            n2122.Parent.Add(n212);
            n212.Children.Add(n2122);

            // Labels need not be unique. This leaf and the one with Num 51 differ only in their
            // units, and each is saved under its own Num. The doubled backslash in the literal
            // puts a single backslash in the label.
            IGETreeViewNode n213 = new IGETreeViewNode()
            {
                Text = " Коэффициент фильтрации, м\\сек",
                IsChecked = FindCheck(igechartypes, 30),
                Num = 30
            };
            n213.Parent.Add(n2);
            n2.Children.Add(n213);


            IGETreeViewNode n214 = new IGETreeViewNode()
            {
                Text = " Содержание карбонатов, %",
                IsChecked = FindCheck(igechartypes, 31),
                Num = 31
            };
            n214.Parent.Add(n2);
            n2.Children.Add(n214);

            IGETreeViewNode n215 = new IGETreeViewNode()
            {
                Text = " Коэффициент выветрелости крупнообломочного грунта, д.е.",
                IsChecked = FindCheck(igechartypes, 32),
                Num = 32
            };
            n215.Parent.Add(n2);
            n2.Children.Add(n215);

            IGETreeViewNode n216 = new IGETreeViewNode()
            {
                Text = " Коэффициент истираемости крупнообломочных грунтов, д.е.",
                IsChecked = FindCheck(igechartypes, 33),
                Num = 33
            };
            n216.Parent.Add(n2);
            n2.Children.Add(n216);

            IGETreeViewNode n217 = new IGETreeViewNode()
            {
                Text = " Диаметр частиц (или граничное значение размера фракции грунта), мм",
                IsChecked = FindCheck(igechartypes, 34),
                Num = 34
            };
            n217.Parent.Add(n2);
            n2.Children.Add(n217);

            IGETreeViewNode n218 = new IGETreeViewNode()
            {
                Text = " Загипсованность грунта (Засоленность), %",
                IsChecked = FindCheck(igechartypes, 35),
                Num = 35
            };
            n218.Parent.Add(n2);
            n2.Children.Add(n218);

            // The same label appears again with Num 105 under the compression group n321. Rows are
            // keyed only by Num, so the two checkboxes are loaded and stored independently.
            IGETreeViewNode n219 = new IGETreeViewNode()
            {
                Text = " Коэффициент переуплотнения, д.е.",
                IsChecked = FindCheck(igechartypes, 36),
                Num = 36
            };
            n219.Parent.Add(n2);
            n2.Children.Add(n219);


            IGETreeViewNode n220 = new IGETreeViewNode()
            {
                Text = " Коэффициент пористости песка в предельно рыхлом (плотном) состоянии, д.е",
                IsChecked = FindCheck(igechartypes, 37),
                Num = 37
            };
            n220.Parent.Add(n2);
            n2.Children.Add(n220);

            IGETreeViewNode n221 = new IGETreeViewNode()
            {
                Text = " Коэффициент трещинной пустотности, %",
                IsChecked = FindCheck(igechartypes, 38),
                Num = 38
            };
            n221.Parent.Add(n2);
            n2.Children.Add(n221);

            IGETreeViewNode n222 = new IGETreeViewNode()
            {
                Text = " Липкость, кПа",
                IsChecked = FindCheck(igechartypes, 39),
                Num = 39
            };
            n222.Parent.Add(n2);
            n2.Children.Add(n222);

            IGETreeViewNode n223 = new IGETreeViewNode()
            {
                Text = " Модуль общей деформации, МПа",
                IsChecked = FindCheck(igechartypes, 40),
                Num = 40
            };
            n223.Parent.Add(n2);
            n2.Children.Add(n223);

            IGETreeViewNode n224 = new IGETreeViewNode()
            {
                Text = " Относительная деформация набухания без нагрузки, д.е.",
                IsChecked = FindCheck(igechartypes, 41),
                Num = 41
            };
            n224.Parent.Add(n2);
            n2.Children.Add(n224);

            IGETreeViewNode n225 = new IGETreeViewNode()
            {
                Text = " Относительная деформация просадочности, д.е.",
                IsChecked = FindCheck(igechartypes, 42),
                Num = 42
            };
            n225.Parent.Add(n2);
            n2.Children.Add(n225);

            IGETreeViewNode n226 = new IGETreeViewNode()
            {
                Text = " Показатель чувствительности, д.е",
                IsChecked = FindCheck(igechartypes, 43),
                Num = 43
            };
            n226.Parent.Add(n2);
            n2.Children.Add(n226);

            IGETreeViewNode n227 = new IGETreeViewNode()
            {
                Text = " Потенциал разжижения грунта, д.е",
                IsChecked = FindCheck(igechartypes, 44),
                Num = 44
            };
            n227.Parent.Add(n2);
            n2.Children.Add(n227);

            IGETreeViewNode n228 = new IGETreeViewNode()
            {
                Text = " Предел прочности грунта на одноосное сжатие, МПа",
                IsChecked = FindCheck(igechartypes, 45),
                Num = 45
            };
            n228.Parent.Add(n2);
            n2.Children.Add(n228);

            IGETreeViewNode n229 = new IGETreeViewNode()
            {
                Text = " Сопротивление недренированному сдвигу грунтов нарушенного (ненарушенного) сложения, кПа",
                IsChecked = FindCheck(igechartypes, 46),
                Num = 46
            };
            n229.Parent.Add(n2);
            n2.Children.Add(n229);

            IGETreeViewNode n230 = new IGETreeViewNode()
            {
                Text = " Степень неоднородности гранулометрического состава, д.е",
                IsChecked = FindCheck(igechartypes, 47),
                Num = 47
            };
            n230.Parent.Add(n2);
            n2.Children.Add(n230);

            IGETreeViewNode n231 = new IGETreeViewNode()
            {
                Text = " Степень плотности песка, д.е.",
                IsChecked = FindCheck(igechartypes, 48),
                Num = 48
            };
            n231.Parent.Add(n2);
            n2.Children.Add(n231);

            IGETreeViewNode n232 = new IGETreeViewNode()
            {
                Text = " Степень разложения торфа, д.е.",
                IsChecked = FindCheck(igechartypes, 49),
                Num = 49
            };
            n232.Parent.Add(n2);
            n2.Children.Add(n232);

            IGETreeViewNode n233 = new IGETreeViewNode()
            {
                Text = " Температура грунта, °С",
                IsChecked = FindCheck(igechartypes, 50),
                Num = 50
            };
            n233.Parent.Add(n2);
            n2.Children.Add(n233);

            IGETreeViewNode n234 = new IGETreeViewNode()
            {
                Text = " Коэффициент фильтрации, м\\сут",
                IsChecked = FindCheck(igechartypes, 51),
                Num = 51
            };
            n234.Parent.Add(n2);
            n2.Children.Add(n234);

            IGETreeViewNode n235 = new IGETreeViewNode()
            {
                Text = " Относительное содержание органического вещества, %",
                IsChecked = FindCheck(igechartypes, 52),
                Num = 52
            };
            n235.Parent.Add(n2);
            n2.Children.Add(n235);

            // n31 is the strength-characteristics subgroup of n1 and its most deeply nested
            // branch. It has four method subgroups, n311, n313, n314 and n315, and its leaves run
            // from Num 61 to 97 in the order they are added.
            IGETreeViewNode n31 = new IGETreeViewNode()
            {
                Text = " Прочностные характеристики",
                IsChecked = true,
                IsExpanded = true
            };

            n31.Parent.Add(n1);
            n1.Children.Add(n31);

            // n311 splits first by saturation state (n3111 and n312) and then by loading mode.
            // Leaves 61 to 67 sit under the first state and 68 to 74 under the second, in the same
            // label order, so both halves are written by the same recursion pattern.
            IGETreeViewNode n311 = new IGETreeViewNode()
            {
                Text = " Одноплоскостной срез",
                IsChecked = true,
                IsExpanded = true
            };

            n311.Parent.Add(n31);
            n31.Children.Add(n311);


            IGETreeViewNode n3111 = new IGETreeViewNode()
            {
                Text = " Неводонасыщенные в природном состоянии",
                IsChecked = true,
                IsExpanded = true
            };

            // n3111 has only group children, n31111 and n31112, so its own loop in updatechild
            // writes nothing inline and only recurses.
            n3111.Parent.Add(n311);
            n311.Children.Add(n3111);

            IGETreeViewNode n31111 = new IGETreeViewNode()
            {
                Text = " Статическое нагружение",
                IsChecked = true,
                IsExpanded = true
            };

            n31111.Parent.Add(n3111);
            n3111.Children.Add(n31111);

            // The same angle label appears under static and kinematic loading in both saturation
            // states. The four checkboxes are told apart only by Num: 61 here, then 63, 68 and 70.
            IGETreeViewNode n311111 = new IGETreeViewNode()
            {
                Text = " Угол внутреннего трения, град.",
                IsChecked = FindCheck(igechartypes, 61),
                Num = 61
            };

            n311111.Parent.Add(n31111);
            n31111.Children.Add(n311111);

            IGETreeViewNode n311112 = new IGETreeViewNode()
            {
                Text = " Удельное сцепление, кПа",
                IsChecked = FindCheck(igechartypes, 62),
                Num = 62
            };

            n311112.Parent.Add(n31111);
            n31111.Children.Add(n311112);

           // n31112 holds five leaves, 63 to 67. Leaf variables are named by position (n311121 to
           // n311125), not by Num, so changing a Num does not require renaming a variable.
           IGETreeViewNode n31112 = new IGETreeViewNode()
            {
                Text = " Кинематическое нагружение",
                IsChecked = true,
                IsExpanded = true
            };

            n31112.Parent.Add(n3111);
            n3111.Children.Add(n31112);

            IGETreeViewNode n311121 = new IGETreeViewNode()
            {
                    Text = " Угол внутреннего трения, град.",
                    IsChecked = FindCheck(igechartypes, 63),
                    Num = 63
              };

            n311121.Parent.Add(n31112);
            n31112.Children.Add(n311121);

            IGETreeViewNode n311122 = new IGETreeViewNode()
            {
                Text = " Удельное сцепление, кПа",
                IsChecked = FindCheck(igechartypes, 64),
                Num = 64
            };

            n311122.Parent.Add(n31112);
            n31112.Children.Add(n311122);

            IGETreeViewNode n311123 = new IGETreeViewNode()
            {
                Text = " Остаточный угол внутреннего трения, град.",
                IsChecked = FindCheck(igechartypes, 65),
                Num = 65
            };

            n311123.Parent.Add(n31112);
            n31112.Children.Add(n311123);

            IGETreeViewNode n311124 = new IGETreeViewNode()
            {
                Text = " Остаточное удельное сцепление, кПа",
                IsChecked = FindCheck(igechartypes, 66),
                Num = 66
            };

            n311124.Parent.Add(n31112);
            n31112.Children.Add(n311124);

            IGETreeViewNode n311125 = new IGETreeViewNode()
            {
                Text = " Угол дилатансии, град.",
                IsChecked = FindCheck(igechartypes, 67),
                Num = 67
            };

            n311125.Parent.Add(n31112);
            n31112.Children.Add(n311125);

            // n312 is the second saturation branch and a sibling of n3111 under n311.
            // updatechild(n311) therefore finishes 61 to 67 before it starts 68 to 74.
            IGETreeViewNode n312 = new IGETreeViewNode()
            {
                Text = " Водонасыщенное состояние",
                IsChecked = true,
                IsExpanded = true
            };

            n312.Parent.Add(n311);
            n311.Children.Add(n312);

            IGETreeViewNode n3121 = new IGETreeViewNode()
            {
                Text = " Статическое нагружение",
                IsChecked = true,
                IsExpanded = true
            };

            n3121.Parent.Add(n312);
            n312.Children.Add(n3121);

            IGETreeViewNode n31211 = new IGETreeViewNode()
            {
                Text = " Угол внутреннего трения, град.",
                IsChecked = FindCheck(igechartypes, 68),
                Num = 68
            };

            n31211.Parent.Add(n3121);
            n3121.Children.Add(n31211);

            IGETreeViewNode n31212 = new IGETreeViewNode()
            {
                Text = " Удельное сцепление, кПа",
                IsChecked = FindCheck(igechartypes, 69),
                Num = 69
            };

            n31212.Parent.Add(n3121);
            n3121.Children.Add(n31212);

            // Kinematic loading in the saturated state mirrors n31112, with 70 to 74 in place of
            // 63 to 67, giving the same five labels in the same order.
            IGETreeViewNode n3122 = new IGETreeViewNode()
            {
                Text = " Кинематическое нагружение",
                IsChecked = true,
                IsExpanded = true
            };

            n3122.Parent.Add(n312);
            n312.Children.Add(n3122);

            IGETreeViewNode n31221 = new IGETreeViewNode()
            {
                Text = " Угол внутреннего трения, град.",
                IsChecked = FindCheck(igechartypes, 70),
                Num = 70
            };

            n31221.Parent.Add(n3122);
            n3122.Children.Add(n31221);

            IGETreeViewNode n31222 = new IGETreeViewNode()
            {
                Text = " Удельное сцепление, кПа",
                IsChecked = FindCheck(igechartypes, 71),
                Num = 71
            };

            n31222.Parent.Add(n3122);
            n3122.Children.Add(n31222);

            IGETreeViewNode n31223 = new IGETreeViewNode()
            {
                Text = " Остаточный угол внутреннего трения, град.",
                IsChecked = FindCheck(igechartypes, 72),
                Num = 72
            };

            n31223.Parent.Add(n3122);
            n3122.Children.Add(n31223);

            IGETreeViewNode n31224 = new IGETreeViewNode()
            {
                Text = " Остаточное удельное сцепление, кПа",
                IsChecked = FindCheck(igechartypes, 73),
                Num = 73
            };

            n31224.Parent.Add(n3122);
            n3122.Children.Add(n31224);

            IGETreeViewNode n31225 = new IGETreeViewNode()
            {
                Text = " Угол дилатансии, град.",
                IsChecked = FindCheck(igechartypes, 74),
                Num = 74
            };

            n31225.Parent.Add(n3122);
            n3122.Children.Add(n31225);


            // The triaxial branch splits by loading mode, then by saturation, then by test kind.
            // Static loading covers Num 75 to 82 and kinematic loading covers 83 to 90, plus leaf
            // 91 added directly under the kinematic group.
            IGETreeViewNode n313 = new IGETreeViewNode()
            {
                Text = " Трехосное сжатие",
                IsChecked = true,
                IsExpanded = true
            };

            n313.Parent.Add(n31);
            n31.Children.Add(n313);

            IGETreeViewNode n3131 = new IGETreeViewNode()
            {
                Text = " Статическое нагружение",
                IsChecked = true,
                IsExpanded = true
            };

            n3131.Parent.Add(n313);
            n313.Children.Add(n3131);

            IGETreeViewNode n31311 = new IGETreeViewNode()
            {
                Text = " Водонасыщенные в природном состоянии",
                IsChecked = true,
                IsExpanded = true
            };

            n31311.Parent.Add(n3131);
            n3131.Children.Add(n31311);

            // A group holding a single leaf still adds one recursion level in updatechild. Its
            // leaf, Num 75, is written from this node's own loop.
            IGETreeViewNode n313111 = new IGETreeViewNode()
            {
                Text = " НН испытания",
                IsChecked = true,
                IsExpanded = true
            };

            n313111.Parent.Add(n31311);
            n31311.Children.Add(n313111);

            IGETreeViewNode n3131111 = new IGETreeViewNode()
            {
                Text = " Сопротивление недренированному сдвигу, кПа",
                IsChecked = FindCheck(igechartypes, 75),
                Num = 75
            };

            n3131111.Parent.Add(n313111);
            n313111.Children.Add(n3131111);

            IGETreeViewNode n313112 = new IGETreeViewNode()
            {
                Text = " КН испытания",
                IsChecked = true,
                IsExpanded = true
            };

            n313112.Parent.Add(n31311);
            n31311.Children.Add(n313112);

            // n3131121 is one of the deepest groups built here. Its leaves 76 and 77 are written
            // inline from the seventh nested updatechild call.
            IGETreeViewNode n3131121 = new IGETreeViewNode()
            {
                Text = " Эффективные напряжения",
                IsChecked = true,
                IsExpanded = true
            };

            n3131121.Parent.Add(n313112);
            n313112.Children.Add(n3131121);

            IGETreeViewNode n31311211 = new IGETreeViewNode()
            {
                Text = " Эффективный угол внутреннего трения, град.",
                IsChecked = FindCheck(igechartypes, 76),
                Num = 76
            };

            n31311211.Parent.Add(n3131121);
            n3131121.Children.Add(n31311211);

            IGETreeViewNode n31311212 = new IGETreeViewNode()
            {
                Text = " Эффективное удельное сцепление, кПа",
                IsChecked = FindCheck(igechartypes, 77),
                Num = 77
            };

            n31311212.Parent.Add(n3131121);
            n3131121.Children.Add(n31311212);

            IGETreeViewNode n3131122 = new IGETreeViewNode()
            {
                Text = " Полные напряжения",
                IsChecked = true,
                IsExpanded = true
            };

            n3131122.Parent.Add(n313112);
            n313112.Children.Add(n3131122);

            IGETreeViewNode n31311221 = new IGETreeViewNode()
            {
                Text = " Угол внутреннего трения, град.",
                IsChecked = FindCheck(igechartypes, 78),
                Num = 78
            };

            n31311221.Parent.Add(n3131122);
            n3131122.Children.Add(n31311221);

            IGETreeViewNode n31311222 = new IGETreeViewNode()
            {
                Text = " Удельное сцепление, кПа",
                IsChecked = FindCheck(igechartypes, 79),
                Num = 79
            };

            n31311222.Parent.Add(n3131122);
            n3131122.Children.Add(n31311222);

            // The second saturation group under static triaxial loading has one test kind and one
            // stress group below it, and leads to leaves 80 to 82.
            IGETreeViewNode n31312 = new IGETreeViewNode()
            {
                Text = " Водонасыщенные и неводонасыщенные в природном состоянии",
                IsChecked = true,
                IsExpanded = true
            };

            n31312.Parent.Add(n3131);
            n3131.Children.Add(n31312);

            IGETreeViewNode n313121 = new IGETreeViewNode()
            {
                Text = " КД испытания",
                IsChecked = true,
                IsExpanded = true
            };

            n313121.Parent.Add(n31312);
            n31312.Children.Add(n313121);

            IGETreeViewNode n3131211 = new IGETreeViewNode()
            {
                Text = " Полные напряжения",
                IsChecked = true,
                IsExpanded = true
            };

            n3131211.Parent.Add(n313121);
            n313121.Children.Add(n3131211);

            IGETreeViewNode n31312111 = new IGETreeViewNode()
            {
                Text = " Угол внутреннего трения, град.",
                IsChecked = FindCheck(igechartypes, 80),
                Num = 80
            };

            n31312111.Parent.Add(n3131211);
            n3131211.Children.Add(n31312111);

            IGETreeViewNode n31312112 = new IGETreeViewNode()
            {
                Text = " Удельное сцепление, кПа",
                IsChecked = FindCheck(igechartypes, 81),
                Num = 81
            };

            n31312112.Parent.Add(n3131211);
            n3131211.Children.Add(n31312112);

            // Num 82 is the last leaf of static triaxial loading. The next Num, 83, starts the
            // kinematic branch built below with the same nesting.
            IGETreeViewNode n31312113 = new IGETreeViewNode()
            {
                Text = " Коэффициент бокового давления, д.е.",
                IsChecked = FindCheck(igechartypes, 82),
                Num = 82
            };

            n31312113.Parent.Add(n3131211);
            n3131211.Children.Add(n31312113);

            // n3132 repeats the static triaxial layout one-for-one with Num 83 to 90, then adds
            // leaf 91 as a direct child after its two groups.
            IGETreeViewNode n3132 = new IGETreeViewNode()
            {
                Text = " Кинематическое нагружение",
                IsChecked = true,
                IsExpanded = true
            };

            n3132.Parent.Add(n313);
            n313.Children.Add(n3132);

            IGETreeViewNode n31321 = new IGETreeViewNode()
            {
                Text = " Водонасыщенные в природном состоянии",
                IsChecked = true,
                IsExpanded = true
            };

            n31321.Parent.Add(n3132);
            n3132.Children.Add(n31321);

            IGETreeViewNode n313211 = new IGETreeViewNode()
            {
                Text = " НН испытания",
                IsChecked = true,
                IsExpanded = true
            };

            n313211.Parent.Add(n31321);
            n31321.Children.Add(n313211);

            IGETreeViewNode n3132111 = new IGETreeViewNode()
            {
                Text = " Сопротивление недренированному сдвигу, кПа",
                IsChecked = FindCheck(igechartypes, 83),
                Num = 83
            };

            n3132111.Parent.Add(n313211);
            n313211.Children.Add(n3132111);

            IGETreeViewNode n313212 = new IGETreeViewNode()
            {
                Text = " КН испытания",
                IsChecked = true,
                IsExpanded = true
            };

            n313212.Parent.Add(n31321);
            n31321.Children.Add(n313212);

            IGETreeViewNode n3132121 = new IGETreeViewNode()
            {
                Text = " Эффективные напряжения",
                IsChecked = true,
                IsExpanded = true
            };

            n3132121.Parent.Add(n313212);
            n313212.Children.Add(n3132121);

            IGETreeViewNode n31321211 = new IGETreeViewNode()
            {
                Text = " Эффективный угол внутреннего трения, град.",
                IsChecked = FindCheck(igechartypes, 84),
                Num = 84
            };

            n31321211.Parent.Add(n3132121);
            n3132121.Children.Add(n31321211);

            IGETreeViewNode n31321212 = new IGETreeViewNode()
            {
                Text = " Эффективное удельное сцепление, кПа",
                IsChecked = FindCheck(igechartypes, 85),
                Num = 85
            };

            n31321212.Parent.Add(n3132121);
            n3132121.Children.Add(n31321212);

            IGETreeViewNode n3132122 = new IGETreeViewNode()
            {
                Text = " Полные напряжения",
                IsChecked = true,
                IsExpanded = true
            };

            n3132122.Parent.Add(n313212);
            n313212.Children.Add(n3132122);

            IGETreeViewNode n31321221 = new IGETreeViewNode()
            {
                Text = " Угол внутреннего трения, град.",
                IsChecked = FindCheck(igechartypes, 86),
                Num = 86
            };

            n31321221.Parent.Add(n3132122);
            n3132122.Children.Add(n31321221);

            IGETreeViewNode n31321222 = new IGETreeViewNode()
            {
                Text = " Удельное сцепление, кПа",
                IsChecked = FindCheck(igechartypes, 87),
                Num = 87
            };

            n31321222.Parent.Add(n3132122);
            n3132122.Children.Add(n31321222);

            IGETreeViewNode n31322 = new IGETreeViewNode()
            {
                Text = " Водонасыщенные и неводонасыщенные в природном состоянии",
                IsChecked = true,
                IsExpanded = true
            };

            n31322.Parent.Add(n3132);
            n3132.Children.Add(n31322);

            IGETreeViewNode n313221 = new IGETreeViewNode()
            {
                Text = " КД испытания",
                IsChecked = true,
                IsExpanded = true
            };

            n313221.Parent.Add(n31322);
            n31322.Children.Add(n313221);

            IGETreeViewNode n3132211 = new IGETreeViewNode()
            {
                Text = " Полные напряжения",
                IsChecked = true,
                IsExpanded = true
            };

            n3132211.Parent.Add(n313221);
            n313221.Children.Add(n3132211);

            IGETreeViewNode n31322111 = new IGETreeViewNode()
            {
                Text = " Угол внутреннего трения, град.",
                IsChecked = FindCheck(igechartypes, 88),
                Num = 88
            };

            n31322111.Parent.Add(n3132211);
            n3132211.Children.Add(n31322111);

            IGETreeViewNode n31322112 = new IGETreeViewNode()
            {
                Text = " Удельное сцепление, кПа",
                IsChecked = FindCheck(igechartypes, 89),
                Num = 89
            };

            n31322112.Parent.Add(n3132211);
            n3132211.Children.Add(n31322112);

            IGETreeViewNode n31322113 = new IGETreeViewNode()
            {
                Text = " Коэффициент бокового давления, д.е.",
                IsChecked = FindCheck(igechartypes, 90),
                Num = 90
            };

            n31322113.Parent.Add(n3132211);
            n3132211.Children.Add(n31322113);

            // Leaf 91 is added directly to n3132 after its two group children. In
            // updatechild(n3132) the loop recurses twice and then writes 91 inline.
            IGETreeViewNode n31323 = new IGETreeViewNode()
            {
                Text = " Угол дилатансии, град.",
                IsChecked = FindCheck(igechartypes, 91),
                Num = 91
            };

            n31323.Parent.Add(n3132);
            n3132.Children.Add(n31323);

            // The uniaxial compression branch is a chain of two groups ending in one leaf, Num 92,
            // which is written two recursion levels below n31.
            IGETreeViewNode n314 = new IGETreeViewNode()
            {
                Text = " Одноосное сжатие",
                IsChecked = true,
                IsExpanded = true
            };

            n314.Parent.Add(n31);
            n31.Children.Add(n314);

            IGETreeViewNode n3141 = new IGETreeViewNode()
            {
                Text = " Статическое нагружение",
                IsChecked = true,
                IsExpanded = true
            };

            n3141.Parent.Add(n314);
            n314.Children.Add(n3141);

            IGETreeViewNode n31411 = new IGETreeViewNode()
            {
                Text = " Сопротивление недренированному сдвигу, кПа",
                IsChecked = FindCheck(igechartypes, 92),
                Num = 92
            };

            n31411.Parent.Add(n3141);
            n3141.Children.Add(n31411);

            // The simple shear branch has three test-kind groups. Num 93 is under the first, 94
            // and 95 are under its effective-stress group, and 96 and 97 are under the third
            // group's total-stress group.
            IGETreeViewNode n315 = new IGETreeViewNode()
            {
                Text = " Простой сдвиг",
                IsChecked = true,
                IsExpanded = true
            };

            n315.Parent.Add(n31);
            n31.Children.Add(n315);

            IGETreeViewNode n3151 = new IGETreeViewNode()
            {
                Text = " НН испытания",
                IsChecked = true,
                IsExpanded = true
            };

            n3151.Parent.Add(n315);
            n315.Children.Add(n3151);

            IGETreeViewNode n31511 = new IGETreeViewNode()
            {
                Text = " Сопротивление недренированному сдвигу, кПа",
                IsChecked = FindCheck(igechartypes, 93),
                Num = 93
            };

            n31511.Parent.Add(n3151);
            n3151.Children.Add(n31511);

            IGETreeViewNode n3152 = new IGETreeViewNode()
            {
                Text = " КН испытания",
                IsChecked = true,
                IsExpanded = true
            };

            n3152.Parent.Add(n315);
            n315.Children.Add(n3152);

            IGETreeViewNode n31521 = new IGETreeViewNode()
            {
                Text = " Эффективные напряжения",
                IsChecked = true,
                IsExpanded = true
            };

            n31521.Parent.Add(n3152);
            n3152.Children.Add(n31521);

            IGETreeViewNode n315211 = new IGETreeViewNode()
            {
                Text = " Эффективный угол внутреннего трения, град.",
                IsChecked = FindCheck(igechartypes, 94),
                Num = 94
            };

            n315211.Parent.Add(n31521);
            n31521.Children.Add(n315211);

            IGETreeViewNode n315212 = new IGETreeViewNode()
            {
                Text = " Эффективное удельное сцепление, кПа",
                IsChecked = FindCheck(igechartypes, 95),
                Num = 95
            };

            n315212.Parent.Add(n31521);
            n31521.Children.Add(n315212);

            IGETreeViewNode n3153 = new IGETreeViewNode()
            {
                Text = " КД испытания",
                IsChecked = true,
                IsExpanded = true
            };

            n3153.Parent.Add(n315);
            n315.Children.Add(n3153);

            IGETreeViewNode n31531 = new IGETreeViewNode()
            {
                Text = " Полные напряжения",
                IsChecked = true,
                IsExpanded = true
            };

            n31531.Parent.Add(n3153);
            n3153.Children.Add(n31531);

            IGETreeViewNode n315311 = new IGETreeViewNode()
            {
                Text = " Эффективный угол внутреннего трения, град.",
                IsChecked = FindCheck(igechartypes, 96),
                Num = 96
            };

            n315311.Parent.Add(n31531);
            n31531.Children.Add(n315311);

            IGETreeViewNode n315312 = new IGETreeViewNode()
            {
                Text = " Эффективное удельное сцепление, кПа",
                IsChecked = FindCheck(igechartypes, 97),
                Num = 97
            };

            n315312.Parent.Add(n31531);
            n31531.Children.Add(n315312);

            // n32 is the third subgroup of n1 and holds Num 98 to 116: compression 98 to 108,
            // triaxial 109 to 114 and simple shear 115 to 116.
            IGETreeViewNode n32 = new IGETreeViewNode()
            {
                Text = " Деформационные характеристики",
                IsChecked = true,
                IsExpanded = true
            };

            n32.Parent.Add(n1);
            n1.Children.Add(n32);

            IGETreeViewNode n321 = new IGETreeViewNode()
            {
                Text = " Компрессионное сжатие",
                IsChecked = true,
                IsExpanded = true
            };

            n321.Parent.Add(n32);
            n32.Children.Add(n321);


            // The compression group n321 holds eleven leaves, 98 to 108, all direct children, so
            // updatechild(n321) writes them in one loop without further recursion.
            IGETreeViewNode n3211 = new IGETreeViewNode()
            {
                Text = " Одометрический модуль деформации, МПа",
                IsChecked = FindCheck(igechartypes, 98),
                Num = 98
            };

            n3211.Parent.Add(n321);
            n321.Children.Add(n3211);

            IGETreeViewNode n3212 = new IGETreeViewNode()
            {
                Text = " Касательный одометрический модуль деформации, МПа",
                IsChecked = FindCheck(igechartypes, 99),
                Num = 99
            };

            n3212.Parent.Add(n321);
            n321.Children.Add(n3212);

            IGETreeViewNode n3213 = new IGETreeViewNode()
            {
                Text = " Модуль повторного нагружения, МПа",
                IsChecked = FindCheck(igechartypes, 100),
                Num = 100
            };

            n3213.Parent.Add(n321);
            n321.Children.Add(n3213);

            IGETreeViewNode n3214 = new IGETreeViewNode()
            {
                Text = " Коэффициент фильтрационной консолидации, см2/с",
                IsChecked = FindCheck(igechartypes, 101),
                Num = 101
            };

            n3214.Parent.Add(n321);
            n321.Children.Add(n3214);

            IGETreeViewNode n3215 = new IGETreeViewNode()
            {
                Text = " Коэффициент вторичной консолидации, д.е.",
                IsChecked = FindCheck(igechartypes, 102),
                Num = 102
            };

            n3215.Parent.Add(n321);
            n321.Children.Add(n3215);

            IGETreeViewNode n3216 = new IGETreeViewNode()
            {
                Text = " Коэффициент анизотропии, д.е.",
                IsChecked = FindCheck(igechartypes, 103),
                Num = 103
            };

            n3216.Parent.Add(n321);
            n321.Children.Add(n3216);

            IGETreeViewNode n3217 = new IGETreeViewNode()
            {
                Text = " Напряжение предварительного уплотнения, кПа",
                IsChecked = FindCheck(igechartypes, 104),
                Num = 104
            };

            n3217.Parent.Add(n321);
            n321.Children.Add(n3217);

            IGETreeViewNode n3218 = new IGETreeViewNode()
            {
                Text = " Коэффициент переуплотнения, д.е.",
                IsChecked = FindCheck(igechartypes, 105),
                Num = 105
            };

            n3218.Parent.Add(n321);
            n321.Children.Add(n3218);

            IGETreeViewNode n3219 = new IGETreeViewNode()
            {
                Text = " Напряжение переуплотнения, кПа",
                IsChecked = FindCheck(igechartypes, 106),
                Num = 106
            };

            n3219.Parent.Add(n321);
            n321.Children.Add(n3219);

            IGETreeViewNode n32110 = new IGETreeViewNode()
            {
                Text = " Коэффициент релаксациии, МПа",
                IsChecked = FindCheck(igechartypes, 107),
                Num = 107
            };

            n32110.Parent.Add(n321);
            n321.Children.Add(n32110);

            IGETreeViewNode n32111 = new IGETreeViewNode()
            {
                Text = " Начальное напряжение релаксации, МПа",
                IsChecked = FindCheck(igechartypes, 108),
                Num = 108
            };

            n32111.Parent.Add(n321);
            n321.Children.Add(n32111);

            // The triaxial deformation group holds six leaves, 109 to 114. Its label matches n313
            // but it sits under n32, so the two groups are separate nodes with separate Num
            // ranges.
            IGETreeViewNode n322 = new IGETreeViewNode()
            {
                Text = " Трехосное сжатие",
                IsChecked = true,
                IsExpanded = true
            };

            n322.Parent.Add(n32);
            n32.Children.Add(n322);

            IGETreeViewNode n3221 = new IGETreeViewNode()
            {
                Text = " Модуль деформации, МПа",
                IsChecked = FindCheck(igechartypes, 109),
                Num = 109
            };

            n3221.Parent.Add(n322);
            n322.Children.Add(n3221);

            IGETreeViewNode n3222 = new IGETreeViewNode()
            {
                Text = " Коэффициент поперечной деформации, д.е.",
                IsChecked = FindCheck(igechartypes, 110),
                Num = 110
            };

            n3222.Parent.Add(n322);
            n322.Children.Add(n3222);

            IGETreeViewNode n3223 = new IGETreeViewNode()
            {
                Text = " Секущий модуль деформации, МПа",
                IsChecked = FindCheck(igechartypes, 111),
                Num = 111
            };

            n3223.Parent.Add(n322);
            n322.Children.Add(n3223);

            IGETreeViewNode n3224 = new IGETreeViewNode()
            {
                Text = " Модуль сдвига, МПа",
                IsChecked = FindCheck(igechartypes, 112),
                Num = 112
            };

            n3224.Parent.Add(n322);
            n322.Children.Add(n3224);

            IGETreeViewNode n3225 = new IGETreeViewNode()
            {
                Text = " Модуль объемной деформации, МПа",
                IsChecked = FindCheck(igechartypes, 113),
                Num = 113
            };

            n3225.Parent.Add(n322);
            n322.Children.Add(n3225);

            IGETreeViewNode n3226 = new IGETreeViewNode()
            {
                Text = " Модуль деформации повторного нагружения, МПа",
                IsChecked = FindCheck(igechartypes, 114),
                Num = 114
            };

            n3226.Parent.Add(n322);
            n322.Children.Add(n3226);

            // The simple shear group under n32 holds leaves 115 and 116 only.
            IGETreeViewNode n323 = new IGETreeViewNode()
            {
                Text = " Простой сдвиг",
                IsChecked = true,
                IsExpanded = true
            };

            n323.Parent.Add(n32);
            n32.Children.Add(n323);

            IGETreeViewNode n3231 = new IGETreeViewNode()
            {
                Text = " Модуль сдвига, МПа",
                IsChecked = FindCheck(igechartypes, 115),
                Num = 115
            };

            n3231.Parent.Add(n323);
            n323.Children.Add(n3231);

            IGETreeViewNode n3232 = new IGETreeViewNode()
            {
                Text = " Угол дилатансии, МПа",
                IsChecked = FindCheck(igechartypes, 116),
                Num = 116
            };

            n3232.Parent.Add(n323);
            n323.Children.Add(n3232);

            // n1 is added only now, after all of its descendants are attached. ItemsSource is not
            // set yet, so nothing is displayed during the build, and the tree appears complete
            // once it is bound.
            Nodes.Add(n1);

            // n4 is a flat group with sixteen leaves, Num 127 to 142, all direct children, so
            // updatechild(n4) writes them without recursion.
            IGETreeViewNode n4 = new IGETreeViewNode()
            {
                Text = " Скальные грунты",
                IsChecked = true,
                IsExpanded = true
            };

            IGETreeViewNode n41 = new IGETreeViewNode()
            {
                Text = " Модуль деформации, МПа",
                IsChecked = FindCheck(igechartypes, 127),
                Num = 127
            };

            n41.Parent.Add(n4);
            n4.Children.Add(n41);

            IGETreeViewNode n42 = new IGETreeViewNode()
            {
                Text = " Коэффициент поперечной деформации, д.е.",
                IsChecked = FindCheck(igechartypes, 128),
                Num = 128
            };

            n42.Parent.Add(n4);
            n4.Children.Add(n42);

            IGETreeViewNode n43 = new IGETreeViewNode()
            {
                Text = " Модуль упругости, МПа",
                IsChecked = FindCheck(igechartypes, 129),
                Num = 129
            };

            n43.Parent.Add(n4);
            n4.Children.Add(n43);

            IGETreeViewNode n44 = new IGETreeViewNode()
            {
                Text = " Коэффициент Пуассона, д.е.",
                IsChecked = FindCheck(igechartypes, 130),
                Num = 130
            };

            n44.Parent.Add(n4);
            n4.Children.Add(n44);

            IGETreeViewNode n45 = new IGETreeViewNode()
            {
                Text = " Предел прочности при одноосном сжатии, МПа",
                IsChecked = FindCheck(igechartypes, 131),
                Num = 131
            };

            n45.Parent.Add(n4);
            n4.Children.Add(n45);

            // This label repeats the one on Num 127 in the same group. The two rows are stored
            // under different Num values and are checked independently.
            IGETreeViewNode n46 = new IGETreeViewNode()
            {
                Text = " Модуль деформации, МПа",
                IsChecked = FindCheck(igechartypes, 132),
                Num = 132
            };

            n46.Parent.Add(n4);
            n4.Children.Add(n46);

            IGETreeViewNode n47 = new IGETreeViewNode()
            {
                Text = " Временное сопротивление при одноосном сжатии, кгс/см2",
                IsChecked = FindCheck(igechartypes, 133),
                Num = 133
            };

            n47.Parent.Add(n4);
            n4.Children.Add(n47);

            IGETreeViewNode n48 = new IGETreeViewNode()
            {
                Text = " Предел прочности при одноосном растяжении, МПа",
                IsChecked = FindCheck(igechartypes, 134),
                Num = 134
            };

            n48.Parent.Add(n4);
            n4.Children.Add(n48);

            IGETreeViewNode n49 = new IGETreeViewNode()
            {
                Text = " Статический контактный остаточный модуль деформации, МПа",
                IsChecked = FindCheck(igechartypes, 135),
                Num = 135
            };

            n49.Parent.Add(n4);
            n4.Children.Add(n49);

            IGETreeViewNode n410 = new IGETreeViewNode()
            {
                Text = " Коэффициент размягчаемости, д.е.",
                IsChecked = FindCheck(igechartypes, 136),
                Num = 136
            };

            n410.Parent.Add(n4);
            n4.Children.Add(n410);

            IGETreeViewNode n411 = new IGETreeViewNode()
            {
                Text = " Коэффициент растворимости, д.е",
                IsChecked = FindCheck(igechartypes, 137),
                Num = 137
            };

            n411.Parent.Add(n4);
            n4.Children.Add(n411);

            IGETreeViewNode n412 = new IGETreeViewNode()
            {
                Text = " Коэффициент выветрелости скального грунта, д.е.",
                IsChecked = FindCheck(igechartypes, 138),
                Num = 138
            };

            n412.Parent.Add(n4);
            n4.Children.Add(n412);

            IGETreeViewNode n413 = new IGETreeViewNode()
            {
                Text = " Коэффициент размягчаемое скального грунта в воде, д.е.",
                IsChecked = FindCheck(igechartypes, 139),
                Num = 139
            };

            n413.Parent.Add(n4);
            n4.Children.Add(n413);

            IGETreeViewNode n414 = new IGETreeViewNode()
            {
                Text = " Показатель качества скального грунта, %",
                IsChecked = FindCheck(igechartypes, 140),
                Num = 140
            };

            n414.Parent.Add(n4);
            n4.Children.Add(n414);

            IGETreeViewNode n415 = new IGETreeViewNode()
            {
                Text = " Предел прочности скального грунта на одноосное сжатие в воздушно-сухом состоянии, МПа",
                IsChecked = FindCheck(igechartypes, 141),
                Num = 141
            };

            n415.Parent.Add(n4);
            n4.Children.Add(n415);

            IGETreeViewNode n416 = new IGETreeViewNode()
            {
                Text = " Растворимость скального грунта в воде, г/л",
                IsChecked = FindCheck(igechartypes, 142),
                Num = 142
            };

            n416.Parent.Add(n4);
            n4.Children.Add(n416);


            Nodes.Add(n4);

            // n5 has seven subgroups, with leaves running from 153 to 185 in order: physical 153
            // to 164, shear 165 to 169, triaxial 170 to 173, uniaxial 174 to 179, compression 180
            // to 182, ball-stamp 183 to 184 and heave 185.
            IGETreeViewNode n5 = new IGETreeViewNode()
            {
                Text = " Мерзлые грунты",
                IsChecked = true,
                IsExpanded = true
            };

            // n51 holds twelve leaves, 153 to 164. Its label matches n2, but it is a separate node
            // under n5 with its own Num range.
            IGETreeViewNode n51 = new IGETreeViewNode()
            {
                Text = " Физические характеристики",
                IsChecked = true,
                IsExpanded = true
            };

            n51.Parent.Add(n5);
            n5.Children.Add(n51);

            IGETreeViewNode n511 = new IGETreeViewNode()
            {
                Text = " Плотность мерзлого грунта, г/см3",
                IsChecked = FindCheck(igechartypes, 153),
                Num = 153
            };

            n511.Parent.Add(n51);
            n51.Children.Add(n511);

            IGETreeViewNode n512 = new IGETreeViewNode()
            {
                Text = " Суммарная льдистость мерзлого грунта, д.е.",
                IsChecked = FindCheck(igechartypes, 154),
                Num = 154
            };

            n512.Parent.Add(n51);
            n51.Children.Add(n512);

            IGETreeViewNode n513 = new IGETreeViewNode()
            {
                Text = " Суммарная влажность мерзлого грунта, д.е.",
                IsChecked = FindCheck(igechartypes, 155),
                Num = 155
            };

            n513.Parent.Add(n51);
            n51.Children.Add(n513);


            IGETreeViewNode n514 = new IGETreeViewNode()
            {
                Text = " Влажность мерзлого грунта, расположенного между ледяными включениями, д.е.",
                IsChecked = FindCheck(igechartypes, 156),
                Num = 156
            };

            n514.Parent.Add(n51);
            n51.Children.Add(n514);

            IGETreeViewNode n515 = new IGETreeViewNode()
            {
                Text = " Влажность мерзлого грунта за счет незамерзшей воды, д.е.",
                IsChecked = FindCheck(igechartypes, 157),
                Num = 157
            };

            n515.Parent.Add(n51);
            n51.Children.Add(n515);

            IGETreeViewNode n516 = new IGETreeViewNode()
            {
                Text = " Влажность мерзлого грунта за счет порового льда, д.е.",
                IsChecked = FindCheck(igechartypes, 158),
                Num = 158
            };

            n516.Parent.Add(n51);
            n51.Children.Add(n516);

            IGETreeViewNode n517 = new IGETreeViewNode()
            {
                Text = " Влажность мерзлого грунта, расположенного между ледяными включениями, д.е.",
                IsChecked = FindCheck(igechartypes, 159),
                Num = 159
            };

            n517.Parent.Add(n51);
            n51.Children.Add(n517);

            IGETreeViewNode n518 = new IGETreeViewNode()
            {
                Text = " Коэффициент пористости грунта (мерзлого грунта), д.е.",
                IsChecked = FindCheck(igechartypes, 160),
                Num = 160
            };

            n518.Parent.Add(n51);
            n51.Children.Add(n518);

            IGETreeViewNode n519 = new IGETreeViewNode()
            {
                Text = " Льдистость за счет видимых включений льда, д.е.",
                IsChecked = FindCheck(igechartypes, 161),
                Num = 161
            };

            n519.Parent.Add(n51);
            n51.Children.Add(n519);

            IGETreeViewNode n5110 = new IGETreeViewNode()
            {
                Text = " Относительная деформация морозного пучения, д.е.",
                IsChecked = FindCheck(igechartypes, 162),
                Num = 162
            };

            n5110.Parent.Add(n51);
            n51.Children.Add(n5110);

            IGETreeViewNode n5111 = new IGETreeViewNode()
            {
                Text = " Степень заполнения пор льдом и незамерзшей водой, д.е.",
                IsChecked = FindCheck(igechartypes, 163),
                Num = 163
            };

            n5111.Parent.Add(n51);
            n51.Children.Add(n5111);

            IGETreeViewNode n5112 = new IGETreeViewNode()
            {
                Text = " Температура начала замерзания, °С",
                IsChecked = FindCheck(igechartypes, 164),
                Num = 164
            };

            n5112.Parent.Add(n51);
            n51.Children.Add(n5112);

            // The shear group under n5 holds 165 to 169. Its first two labels repeat those of 61
            // and 62 but are stored under their own Num.
            IGETreeViewNode n52 = new IGETreeViewNode()
            {
                Text = " Одноплоскостной срез",
                IsChecked = true,
                IsExpanded = true
            };

            n52.Parent.Add(n5);
            n5.Children.Add(n52);

            IGETreeViewNode n521 = new IGETreeViewNode()
            {
                Text = " Угол внутреннего трения, град.",
                IsChecked = FindCheck(igechartypes, 165),
                Num = 165
            };

            n521.Parent.Add(n52);
            n52.Children.Add(n521);

            IGETreeViewNode n522 = new IGETreeViewNode()
            {
                Text = " Удельное сцепление, кПа",
                IsChecked = FindCheck(igechartypes, 166),
                Num = 166
            };

            n522.Parent.Add(n52);
            n52.Children.Add(n522);

            IGETreeViewNode n523 = new IGETreeViewNode()
            {
                Text = " Сопротивление срезу мерзлого грунта, грунтового раствора и льда по поверхности смерзания с материалом фундамента, МПа",
                IsChecked = FindCheck(igechartypes, 167),
                Num = 167
            };

            n523.Parent.Add(n52);
            n52.Children.Add(n523);

            IGETreeViewNode n524 = new IGETreeViewNode()
            {
                Text = " Сопротивление срезу мерзлого грунта по поверхности смерзания с грунтом или грунтовым раствором , МПа",
                IsChecked = FindCheck(igechartypes, 168),
                Num = 168
            };

            n524.Parent.Add(n52);
            n52.Children.Add(n524);

            IGETreeViewNode n525 = new IGETreeViewNode()
            {
                Text = " Сопротивление срезу льда по поверхности смерзания с грунтом или грунтовым раствором, МПа",
                IsChecked = FindCheck(igechartypes, 169),
                Num = 169
            };

            n525.Parent.Add(n52);
            n52.Children.Add(n525);



            // The triaxial group under n5 holds four leaves, 170 to 173.
            IGETreeViewNode n53 = new IGETreeViewNode()
            {
                Text = " Трехосное сжатие",
                IsChecked = true,
                IsExpanded = true
            };

            n53.Parent.Add(n5);
            n5.Children.Add(n53);

            IGETreeViewNode n531 = new IGETreeViewNode()
            {
                Text = " Угол внутреннего трения, град.",
                IsChecked = FindCheck(igechartypes, 170),
                Num = 170
            };

            n531.Parent.Add(n53);
            n53.Children.Add(n531);

            IGETreeViewNode n532 = new IGETreeViewNode()
            {
                Text = " Удельное сцепление, кПа",
                IsChecked = FindCheck(igechartypes, 171),
                Num = 171
            };

            n532.Parent.Add(n53);
            n53.Children.Add(n532);

            IGETreeViewNode n533 = new IGETreeViewNode()
            {
                Text = " Модуль деформации, МПа",
                IsChecked = FindCheck(igechartypes, 172),
                Num = 172
            };

            n533.Parent.Add(n53);
            n53.Children.Add(n533);

            IGETreeViewNode n534 = new IGETreeViewNode()
            {
                Text = " Коэффициент поперечного расширения, д.е.",
                IsChecked = FindCheck(igechartypes, 173),
                Num = 173
            };

            n534.Parent.Add(n53);
            n53.Children.Add(n534);

            // The uniaxial group under n5 holds six leaves, 174 to 179.
            IGETreeViewNode n54 = new IGETreeViewNode()
            {
                Text = " Одноосное сжатие",
                IsChecked = true,
                IsExpanded = true
            };

            n54.Parent.Add(n5);
            n5.Children.Add(n54);

            IGETreeViewNode n541 = new IGETreeViewNode()
            {
                Text = " Условно мгновенное сопротивление одноосному сжатию, МПа",
                IsChecked = FindCheck(igechartypes, 174),
                Num = 174
            };

            n541.Parent.Add(n54);
            n54.Children.Add(n541);

            IGETreeViewNode n542 = new IGETreeViewNode()
            {
                Text = " Предельно длительное сопротивление нормальному давлению, МПа",
                IsChecked = FindCheck(igechartypes, 175),
                Num = 175
            };

            n542.Parent.Add(n54);
            n54.Children.Add(n542);

            IGETreeViewNode n543 = new IGETreeViewNode()
            {
                Text = " Модуль линейной деформации, МПа",
                IsChecked = FindCheck(igechartypes, 176),
                Num = 176
            };

            n543.Parent.Add(n54);
            n54.Children.Add(n543);

            IGETreeViewNode n544 = new IGETreeViewNode()
            {
                Text = " Коэффициент поперечного расширения, д.е.",
                IsChecked = FindCheck(igechartypes, 177),
                Num = 177
            };

            n544.Parent.Add(n54);
            n54.Children.Add(n544);

            IGETreeViewNode n545 = new IGETreeViewNode()
            {
                Text = " Коэффициент нелинейной деформации, д.е.",
                IsChecked = FindCheck(igechartypes, 178),
                Num = 178
            };

            n545.Parent.Add(n54);
            n54.Children.Add(n545);

            IGETreeViewNode n546 = new IGETreeViewNode()
            {
                Text = " Коэффициент вязкости сильнольдистых грунтов, д.е.",
                IsChecked = FindCheck(igechartypes, 179),
                Num = 179
            };

            n546.Parent.Add(n54);
            n54.Children.Add(n546);

            // The compression group under n5 holds three leaves, 180 to 182.
            IGETreeViewNode n55 = new IGETreeViewNode()
            {
                Text = " Компрессионное сжатие",
                IsChecked = true,
                IsExpanded = true
            };

            n55.Parent.Add(n5);
            n5.Children.Add(n55);

            IGETreeViewNode n551 = new IGETreeViewNode()
            {
                Text = " Коэффициент сжимаемости пластично-мерзлых грунтов, КПа^-1",
                IsChecked = FindCheck(igechartypes, 180),
                Num = 180
            };

            n551.Parent.Add(n55);
            n55.Children.Add(n551);

            IGETreeViewNode n552 = new IGETreeViewNode()
            {
                Text = " Коэффициент сжимаемости при оттаивании, КПа^-1",
                IsChecked = FindCheck(igechartypes, 181),
                Num = 181
            };

            n552.Parent.Add(n55);
            n55.Children.Add(n552);

            IGETreeViewNode n553 = new IGETreeViewNode()
            {
                Text = " Коэффициент оттаивания, д.е.",
                IsChecked = FindCheck(igechartypes, 182),
                Num = 182
            };

            n553.Parent.Add(n55);
            n55.Children.Add(n553);

            // The ball-stamp group holds 183 and 184.
            IGETreeViewNode n56 = new IGETreeViewNode()
            {
                Text = " Шариковый штамп",
                IsChecked = true,
                IsExpanded = true
            };

            n56.Parent.Add(n5);
            n5.Children.Add(n56);

            IGETreeViewNode n561 = new IGETreeViewNode()
            {
                Text = " Условное восьмичасовое значение эквивалентного сцепления,  кПа",
                IsChecked = FindCheck(igechartypes, 183),
                Num = 183
            };

            n561.Parent.Add(n56);
            n56.Children.Add(n561);

            IGETreeViewNode n562 = new IGETreeViewNode()
            {
                Text = " Предельно длительное значение эквивалентного сцепления, кПа",
                IsChecked = FindCheck(igechartypes, 184),
                Num = 184
            };

            n562.Parent.Add(n56);
            n56.Children.Add(n562);

            // A group with one leaf, 185. Adding a second heave setting only needs a new leaf
            // linked to n57 and a matching num row in the table.
            IGETreeViewNode n57 = new IGETreeViewNode()
            {
                Text = " Морозное пучение",
                IsChecked = true,
                IsExpanded = true
            };

            n57.Parent.Add(n5);
            n5.Children.Add(n57);

            IGETreeViewNode n571 = new IGETreeViewNode()
            {
                Text = " Относительная деформация морозного пучения,  д.е.",
                IsChecked = FindCheck(igechartypes, 185),
                Num = 185
            };

            n571.Parent.Add(n57);
            n57.Children.Add(n571);

            // n5 is added after its seven subgroups, following the same rule as n1.
            Nodes.Add(n5);

            // n6 is a flat group of six leaves, 196 to 201, so it is saved without recursion.
            IGETreeViewNode n6 = new IGETreeViewNode()
            {
                Text = " Набухающие грунты",
                IsChecked = true,
                IsExpanded = true
            };

            IGETreeViewNode n61 = new IGETreeViewNode()
            {
                Text = " Давление набухания,  МПа",
                IsChecked = FindCheck(igechartypes, 196),
                Num = 196
            };

            n61.Parent.Add(n6);
            n6.Children.Add(n61);

            IGETreeViewNode n62 = new IGETreeViewNode()
            {
                Text = " Влажность на пределе усадки,  д.е.",
                IsChecked = FindCheck(igechartypes, 197),
                Num = 197
            };

            n62.Parent.Add(n6);
            n6.Children.Add(n62);

            IGETreeViewNode n63 = new IGETreeViewNode()
            {
                Text = " Влажность грунта после набухания,  д.е.",
                IsChecked = FindCheck(igechartypes, 198),
                Num = 198
            };

            n63.Parent.Add(n6);
            n6.Children.Add(n63);

            IGETreeViewNode n64 = new IGETreeViewNode()
            {
                Text = " Свободное набухание, д.е.",
                IsChecked = FindCheck(igechartypes, 199),
                Num = 199
            };

            n64.Parent.Add(n6);
            n6.Children.Add(n64);

            IGETreeViewNode n65 = new IGETreeViewNode()
            {
                Text = " Набухание под нагрузкой, д.е.",
                IsChecked = FindCheck(igechartypes, 200),
                Num = 200
            };

            n65.Parent.Add(n6);
            n6.Children.Add(n65);

            IGETreeViewNode n66 = new IGETreeViewNode()
            {
                Text = " Относительная усадка при высыхании",
                IsChecked = FindCheck(igechartypes, 201),
                Num = 201
            };

            n66.Parent.Add(n6);
            n6.Children.Add(n66);


            Nodes.Add(n6);

            // n7 holds one subgroup, n71, which holds the three leaves 212 to 214.
            IGETreeViewNode n7 = new IGETreeViewNode()
            {
                Text = " Засоленные грунты",
                IsChecked = true,
                IsExpanded = true
            };

            IGETreeViewNode n71 = new IGETreeViewNode()
            {
                Text = " Компрессионно - фильтрационные испытания",
                IsChecked = true,
                IsExpanded = true
            };

            n71.Parent.Add(n7);
            n7.Children.Add(n71);

            IGETreeViewNode n711 = new IGETreeViewNode()
            {
                Text = " Относительное суффозионное сжатие при наличии просадочных деформаций, д.е.",
                IsChecked = FindCheck(igechartypes, 212),
                Num = 212
            };

            n711.Parent.Add(n71);
            n71.Children.Add(n711);

            IGETreeViewNode n712 = new IGETreeViewNode()
            {
                Text = " Степень засоленности грунта, %",
                IsChecked = FindCheck(igechartypes, 213),
                Num = 213
            };

            n712.Parent.Add(n71);
            n71.Children.Add(n712);

            IGETreeViewNode n713 = new IGETreeViewNode()
            {
                Text = " Начальное давление суффозионного сжатия, МПа",
                IsChecked = FindCheck(igechartypes, 214),
                Num = 214
            };

            n713.Parent.Add(n71);
            n71.Children.Add(n713);

            Nodes.Add(n7);


            // n8 mixes levels: leaf 225 is a direct child, followed by the groups n82 (226 to 229)
            // and n83 (230 to 232). updatechild(n8) writes 225 inline and then recurses twice.
            IGETreeViewNode n8 = new IGETreeViewNode()
            {
                Text = " Органоминеральные и органические грунты (ГОСТ 12248-2010)",
                IsChecked = true,
                IsExpanded = true
            };

            IGETreeViewNode n81 = new IGETreeViewNode()
            {
                Text = " Степень разложения, %",
                IsChecked = FindCheck(igechartypes, 225),
                Num = 225
            };

            n81.Parent.Add(n8);
            n8.Children.Add(n81);

            IGETreeViewNode n82 = new IGETreeViewNode()
            {
                Text = " Одноплоскостной срез",
                IsChecked = true,
                IsExpanded = true
            };

            n82.Parent.Add(n8);
            n8.Children.Add(n82);

            IGETreeViewNode n821 = new IGETreeViewNode()
            {
                Text = " Модуль деформации, МПа",
                IsChecked = FindCheck(igechartypes, 226),
                Num = 226
            };

            n821.Parent.Add(n82);
            n82.Children.Add(n821);

            IGETreeViewNode n822 = new IGETreeViewNode()
            {
                Text = " Прочность на одноосное сжатие, град.",
                IsChecked = FindCheck(igechartypes, 227),
                Num = 227
            };

            n822.Parent.Add(n82);
            n82.Children.Add(n822);

            IGETreeViewNode n823 = new IGETreeViewNode()
            {
                Text = " Угол внутреннего трения, град.",
                IsChecked = FindCheck(igechartypes, 228),
                Num = 228
            };

            n823.Parent.Add(n82);
            n82.Children.Add(n823);

            IGETreeViewNode n824 = new IGETreeViewNode()
            {
                Text = " Удельное сцепление, кПа",
                IsChecked = FindCheck(igechartypes, 229),
                Num = 229
            };

            n824.Parent.Add(n82);
            n82.Children.Add(n824);

            // The second group under n8 holds 230 to 232.
            IGETreeViewNode n83 = new IGETreeViewNode()
            {
                Text = " Трехостное сжатие",
                IsChecked = true,
                IsExpanded = true
            };

            n83.Parent.Add(n8);
            n8.Children.Add(n83);

            IGETreeViewNode n831 = new IGETreeViewNode()
            {
                Text = " Сопротивление недренированному сдвигу, кПа",
                IsChecked = FindCheck(igechartypes, 230),
                Num = 230
            };

            n831.Parent.Add(n83);
            n83.Children.Add(n831);

            IGETreeViewNode n832 = new IGETreeViewNode()
            {
                Text = " Коэффициент бокового давления, д.е.",
                IsChecked = FindCheck(igechartypes, 231),
                Num = 231
            };

            n832.Parent.Add(n83);
            n83.Children.Add(n832);

            IGETreeViewNode n833 = new IGETreeViewNode()
            {
                Text = " Коэффициент фильтрационной консолидации, см2/с",
                IsChecked = FindCheck(igechartypes, 232),
                Num = 232
            };

            n833.Parent.Add(n83);
            n83.Children.Add(n833);


            Nodes.Add(n8);


            // n9 holds two direct leaves, 243 and 244.
            IGETreeViewNode n9 = new IGETreeViewNode()
            {
                Text = " Элювиальные грунты",
                IsChecked = true,
                IsExpanded = true
            };

            IGETreeViewNode n91 = new IGETreeViewNode()
            {
                Text = " Коэффициент выветрелости, д.е.",
                IsChecked = FindCheck(igechartypes, 243),
                Num = 243
            };

            n91.Parent.Add(n9);
            n9.Children.Add(n91);

            IGETreeViewNode n92 = new IGETreeViewNode()
            {
                Text = " Коэффициент истираемости, д.е.",
                IsChecked = FindCheck(igechartypes, 244),
                Num = 244
            };

            n92.Parent.Add(n9);
            n9.Children.Add(n92);

            Nodes.Add(n9);

            // n10 is a flat group, 255 to 260. Its labels repeat physical settings from n2 (255
            // matches 22, 256 matches 23, 257 matches 24, 258 matches 17, 259 matches 18 and 260
            // matches 19), but each is stored under its own Num.
            IGETreeViewNode n10 = new IGETreeViewNode()
            {
                Text = " Насыпные грунты",
                IsChecked = true,
                IsExpanded = true
            };

            IGETreeViewNode n101 = new IGETreeViewNode()
            {
                Text = " Плотность влажного грунта, г/см3",
                IsChecked = FindCheck(igechartypes, 255),
                Num = 255
            };

            n101.Parent.Add(n10);
            n10.Children.Add(n101);

            IGETreeViewNode n102 = new IGETreeViewNode()
            {
                Text = " Плотность сухого грунта, г/см3",
                IsChecked = FindCheck(igechartypes, 256),
                Num = 256
            };

            n102.Parent.Add(n10);
            n10.Children.Add(n102);

            IGETreeViewNode n103 = new IGETreeViewNode()
            {
                Text = " Плотность частиц грунта, г/см3",
                IsChecked = FindCheck(igechartypes, 257),
                Num = 257
            };

            n103.Parent.Add(n10);
            n10.Children.Add(n103);

            IGETreeViewNode n104 = new IGETreeViewNode()
            {
                Text = " Природная влажность, д.е.",
                IsChecked = FindCheck(igechartypes, 258),
                Num = 258
            };

            n104.Parent.Add(n10);
            n10.Children.Add(n104);

            IGETreeViewNode n105 = new IGETreeViewNode()
            {
                Text = " Влажность на границе текучести, д.е.",
                IsChecked = FindCheck(igechartypes, 259),
                Num = 259
            };

            n105.Parent.Add(n10);
            n10.Children.Add(n105);

            IGETreeViewNode n106 = new IGETreeViewNode()
            {
                Text = " Влажность на границе раскатывания, д.е.",
                IsChecked = FindCheck(igechartypes, 260),
                Num = 260
            };

            n106.Parent.Add(n10);
            n10.Children.Add(n106);


            Nodes.Add(n10);


            // n11 is a flat group of nine leaves, 271 to 279.
            IGETreeViewNode n11 = new IGETreeViewNode()
            {
                Text = " Намывные грунты",
                IsChecked = true,
                IsExpanded = true
            };

            IGETreeViewNode n111 = new IGETreeViewNode()
            {
                Text = " Нормативное значение модула деформации, МПа",
                IsChecked = FindCheck(igechartypes, 271),
                Num = 271
            };

            n111.Parent.Add(n11);
            n11.Children.Add(n111);

            IGETreeViewNode n112 = new IGETreeViewNode()
            {
                Text = " Значение нормативного удельного оцепления, МПа",
                IsChecked = FindCheck(igechartypes, 272),
                Num = 272
            };

            n112.Parent.Add(n11);
            n11.Children.Add(n112);

            IGETreeViewNode n113 = new IGETreeViewNode()
            {
                Text = " Нормативный угол внутреннего трения, град.",
                IsChecked = FindCheck(igechartypes, 273),
                Num = 273
            };

            n113.Parent.Add(n11);
            n11.Children.Add(n113);

            IGETreeViewNode n114 = new IGETreeViewNode()
            {
                Text = " Относительное содержание растительных остатков",
                IsChecked = FindCheck(igechartypes, 274),
                Num = 274
            };

            n114.Parent.Add(n11);
            n11.Children.Add(n114);

            IGETreeViewNode n115 = new IGETreeViewNode()
            {
                Text = " Cтепень разложения органических веществ, %",
                IsChecked = FindCheck(igechartypes, 275),
                Num = 275
            };

            n115.Parent.Add(n11);
            n11.Children.Add(n115);

            IGETreeViewNode n116 = new IGETreeViewNode()
            {
                Text = " Коэффициент консолидации грунта, м2/год",
                IsChecked = FindCheck(igechartypes, 276),
                Num = 276
            };

            n116.Parent.Add(n11);
            n11.Children.Add(n116);

            IGETreeViewNode n117 = new IGETreeViewNode()
            {
                Text = " Коэффициент неоднородности",
                IsChecked = FindCheck(igechartypes, 277),
                Num = 277
            };

            n117.Parent.Add(n11);
            n11.Children.Add(n117);

            IGETreeViewNode n118 = new IGETreeViewNode()
            {
                Text = " Степень влажности",
                IsChecked = FindCheck(igechartypes, 278),
                Num = 278
            };

            n118.Parent.Add(n11);
            n11.Children.Add(n118);

            IGETreeViewNode n119 = new IGETreeViewNode()
            {
                Text = " Коэффициент фильтрации",
                IsChecked = FindCheck(igechartypes, 279),
                Num = 279
            };

            n119.Parent.Add(n11);
            n11.Children.Add(n119);

            Nodes.Add(n11);

            // n12 is a flat group of five leaves, 290 to 294.
            IGETreeViewNode n12 = new IGETreeViewNode()
            {
                Text = " Пучинистые грунты",
                IsChecked = true,
                IsExpanded = true
            };

            IGETreeViewNode n121 = new IGETreeViewNode()
            {
                Text = " Абсолютная деформация морозного пучения",
                IsChecked = FindCheck(igechartypes, 290),
                Num = 290
            };

            n121.Parent.Add(n12);
            n12.Children.Add(n121);

            IGETreeViewNode n122 = new IGETreeViewNode()
            {
                Text = " Относительная деформация морозного пучения",
                IsChecked = FindCheck(igechartypes, 291),
                Num = 291
            };

            n122.Parent.Add(n12);
            n12.Children.Add(n122);

            IGETreeViewNode n123 = new IGETreeViewNode()
            {
                Text = " Вертикальное давление морозного пучения",
                IsChecked = FindCheck(igechartypes, 292),
                Num = 292
            };

            n123.Parent.Add(n12);
            n12.Children.Add(n123);

            IGETreeViewNode n124 = new IGETreeViewNode()
            {
                Text = " Горизонтальное давление морозного пучения",
                IsChecked = FindCheck(igechartypes, 293),
                Num = 293
            };

            n124.Parent.Add(n12);
            n12.Children.Add(n124);

            IGETreeViewNode n125 = new IGETreeViewNode()
            {
                Text = " Удельные касательные силы морозного пучения, кПа",
                IsChecked = FindCheck(igechartypes, 294),
                Num = 294
            };

            n125.Parent.Add(n12);
            n12.Children.Add(n125);

            Nodes.Add(n12);


            // n13 holds one subgroup, n131, with leaves 305 to 308.
            IGETreeViewNode n13 = new IGETreeViewNode()
            {
                Text = " Просадочные грунты (ГОСТ 23161—2012)",
                IsChecked = true,
                IsExpanded = true
            };

            IGETreeViewNode n131 = new IGETreeViewNode()
            {
                Text = " Компрессионное сжатие",
                IsChecked = true,
                IsExpanded = true
            };

            n131.Parent.Add(n13);
            n13.Children.Add(n131);

            IGETreeViewNode n1311 = new IGETreeViewNode()
            {
                Text = " Относительная просадочность по схеме «одной кривой», д.е.",
                IsChecked = FindCheck(igechartypes, 305),
                Num = 305
            };

            n1311.Parent.Add(n131);
            n131.Children.Add(n1311);

            IGETreeViewNode n1312 = new IGETreeViewNode()
            {
                Text = " Относительная просадочность по схеме «двух кривых», д.е.",
                IsChecked = FindCheck(igechartypes, 306),
                Num = 306
            };

            n1312.Parent.Add(n131);
            n131.Children.Add(n1312);

            IGETreeViewNode n1313 = new IGETreeViewNode()
            {
                Text = " Начальная просадочная влажность, д.е.",
                IsChecked = FindCheck(igechartypes, 307),
                Num = 307
            };

            n1313.Parent.Add(n131);
            n131.Children.Add(n1313);

            IGETreeViewNode n1314 = new IGETreeViewNode()
            {
                Text = " Начальная просадочная влажность, МПа",
                IsChecked = FindCheck(igechartypes, 308),
                Num = 308
            };

            n1314.Parent.Add(n131);
            n131.Children.Add(n1314);

            Nodes.Add(n13);

            // n14 is a flat group of five leaves, 319 to 323.
            IGETreeViewNode n14 = new IGETreeViewNode()
            {
                Text = " Закрепление грунтов геосинтетикой (ГОСТ Р 70037-2022)",
                IsChecked = true,
                IsExpanded = true
            };

            IGETreeViewNode n141 = new IGETreeViewNode()
            {
                Text = " Угол внутреннего трения, град.",
                IsChecked = FindCheck(igechartypes, 319),
                Num = 319
            };

            n141.Parent.Add(n14);
            n14.Children.Add(n141);

            IGETreeViewNode n142 = new IGETreeViewNode()
            {
                Text = " Угол внутреннего трения в системе «грунт-геосинтетический материал-грунт», град.",
                IsChecked = FindCheck(igechartypes, 320),
                Num = 320
            };

            n142.Parent.Add(n14);
            n14.Children.Add(n142);

            IGETreeViewNode n143 = new IGETreeViewNode()
            {
                Text = " Коэффициент влияния материала",
                IsChecked = FindCheck(igechartypes, 321),
                Num = 321
            };

            n143.Parent.Add(n14);
            n14.Children.Add(n143);

            IGETreeViewNode n144 = new IGETreeViewNode()
            {
                Text = " Сопротивление вытягиванию, кН",
                IsChecked = FindCheck(igechartypes, 322),
                Num = 322
            };

            n144.Parent.Add(n14);
            n14.Children.Add(n144);

            IGETreeViewNode n145 = new IGETreeViewNode()
            {
                Text = " Касательное напряжение в образце материала, МПа",
                IsChecked = FindCheck(igechartypes, 323),
                Num = 323
            };

            n145.Parent.Add(n14);
            n14.Children.Add(n145);

            Nodes.Add(n14);

            // n15 has two subgroups: n151 with 334 and 335, and n152 with nine leaves, 336 to 344.
            IGETreeViewNode n15 = new IGETreeViewNode()
            {
                Text = " Дорожное строительство (ГОСТ 54477-2011, ГОСТ 54476-2011)",
                IsChecked = true,
                IsExpanded = true
            };

            IGETreeViewNode n151 = new IGETreeViewNode()
            {
                Text = " Одноплоскостной срез",
                IsChecked = true,
                IsExpanded = true
            };

            n151.Parent.Add(n15);
            n15.Children.Add(n151);

            IGETreeViewNode n1511 = new IGETreeViewNode()
            {
                Text = " Угол внутреннего трения, град.",
                IsChecked = FindCheck(igechartypes, 334),
                Num = 334
            };

            n1511.Parent.Add(n151);
            n151.Children.Add(n1511);

            IGETreeViewNode n1512 = new IGETreeViewNode()
            {
                Text = " Удельное сцепление, кПа",
                IsChecked = FindCheck(igechartypes, 335),
                Num = 335
            };

            n1512.Parent.Add(n151);
            n151.Children.Add(n1512);

            IGETreeViewNode n152 = new IGETreeViewNode()
            {
                Text = " Компрессионное сжатие",
                IsChecked = true,
                IsExpanded = true
            };

            n152.Parent.Add(n15);
            n15.Children.Add(n152);

            IGETreeViewNode n1521 = new IGETreeViewNode()
            {
                Text = " Относительная деформация",
                IsChecked = FindCheck(igechartypes, 336),
                Num = 336
            };

            n1521.Parent.Add(n152);
            n152.Children.Add(n1521);

            IGETreeViewNode n1522 = new IGETreeViewNode()
            {
                Text = " Модуль осадки",
                IsChecked = FindCheck(igechartypes, 337),
                Num = 337
            };

            n1522.Parent.Add(n152);
            n152.Children.Add(n1522);

            IGETreeViewNode n1523 = new IGETreeViewNode()
            {
                Text = " Модуль деформации",
                IsChecked = FindCheck(igechartypes, 338),
                Num = 338
            };

            n1523.Parent.Add(n152);
            n152.Children.Add(n1523);

            IGETreeViewNode n1524 = new IGETreeViewNode()
            {
                Text = " Структурная прочность грунта на сжатие",
                IsChecked = FindCheck(igechartypes, 339),
                Num = 339
            };

            n1524.Parent.Add(n152);
            n152.Children.Add(n1524);

            IGETreeViewNode n1525 = new IGETreeViewNode()
            {
                Text = " Консолидационный параметр",
                IsChecked = FindCheck(igechartypes, 340),
                Num = 340
            };

            n1525.Parent.Add(n152);
            n152.Children.Add(n1525);

            IGETreeViewNode n1526 = new IGETreeViewNode()
            {
                Text = " Параметр объемной ползучести",
                IsChecked = FindCheck(igechartypes, 341),
                Num = 341
            };

            n1526.Parent.Add(n152);
            n152.Children.Add(n1526);

            IGETreeViewNode n1527 = new IGETreeViewNode()
            {
                Text = " Коэффициент фильтрационной консолидации, см2/с",
                IsChecked = FindCheck(igechartypes, 342),
                Num = 342
            };

            n1527.Parent.Add(n152);
            n152.Children.Add(n1527);

            IGETreeViewNode n1528 = new IGETreeViewNode()
            {
                Text = " Показатель степени консолидации",
                IsChecked = FindCheck(igechartypes, 343),
                Num = 343
            };

            n1528.Parent.Add(n152);
            n152.Children.Add(n1528);

            IGETreeViewNode n1529 = new IGETreeViewNode()
            {
                Text = " Обобщенный консолидационный параметр",
                IsChecked = FindCheck(igechartypes, 344),
                Num = 344
            };

            n1529.Parent.Add(n152);
            n152.Children.Add(n1529);

            Nodes.Add(n15);


            // n16 has five subgroups: n161 with 355 to 358, n162 with 359 and 360, n163 with 361,
            // n164 with 362 to 364, and n165 with 365 to 367.
            IGETreeViewNode n16 = new IGETreeViewNode()
            {
                Text = " Динамические свойства (ГОСТ 56353-2015)",
                IsChecked = true,
                IsExpanded = true
            };

            IGETreeViewNode n161 = new IGETreeViewNode()
            {
                Text = " Трехостное сжатие",
                IsChecked = true,
                IsExpanded = true
            };

            n161.Parent.Add(n16);
            n16.Children.Add(n161);

            IGETreeViewNode n1611 = new IGETreeViewNode()
            {
                Text = " Модуль деформации, МПа",
                IsChecked = FindCheck(igechartypes, 355),
                Num = 355
            };

            n1611.Parent.Add(n161);
            n161.Children.Add(n1611);

            IGETreeViewNode n1612 = new IGETreeViewNode()
            {
                Text = " Динамический модуль упругости, МПа",
                IsChecked = FindCheck(igechartypes, 356),
                Num = 356
            };

            n1612.Parent.Add(n161);
            n161.Children.Add(n1612);

            IGETreeViewNode n1613 = new IGETreeViewNode()
            {
                Text = " Динамический модуль деформации, МПа",
                IsChecked = FindCheck(igechartypes, 357),
                Num = 357
            };

            n1613.Parent.Add(n161);
            n161.Children.Add(n1613);

            IGETreeViewNode n1614 = new IGETreeViewNode()
            {
                Text = " Приведенное поровое давление, д.е.",
                IsChecked = FindCheck(igechartypes, 358),
                Num = 358
            };

            n1614.Parent.Add(n161);
            n161.Children.Add(n1614);


            IGETreeViewNode n162 = new IGETreeViewNode()
            {
                Text = " Крутильный сдвиг",
                IsChecked = true,
                IsExpanded = true
            };

            n162.Parent.Add(n16);
            n16.Children.Add(n162);

            IGETreeViewNode n1621 = new IGETreeViewNode()
            {
                Text = " Крутильный модуль сдвига, МПа",
                IsChecked = FindCheck(igechartypes, 359),
                Num = 359
            };

            n1621.Parent.Add(n162);
            n162.Children.Add(n1621);

            IGETreeViewNode n1622 = new IGETreeViewNode()
            {
                Text = " Крутильный коэффициент поглощения энергии, %",
                IsChecked = FindCheck(igechartypes, 360),
                Num = 360
            };

            n1622.Parent.Add(n162);
            n162.Children.Add(n1622);

            IGETreeViewNode n163 = new IGETreeViewNode()
            {
                Text = " Динамические испытания",
                IsChecked = true,
                IsExpanded = true
            };

            n163.Parent.Add(n16);
            n16.Children.Add(n163);

            IGETreeViewNode n1631 = new IGETreeViewNode()
            {
                Text = " Логарифмический декремент затухания",
                IsChecked = FindCheck(igechartypes, 361),
                Num = 361
            };

            n1631.Parent.Add(n163);
            n163.Children.Add(n1631);


            IGETreeViewNode n164 = new IGETreeViewNode()
            {
                Text = " Малоамплитудные динамические испытания в резонансной колонке",
                IsChecked = true,
                IsExpanded = true
            };

            n164.Parent.Add(n16);
            n16.Children.Add(n164);

            IGETreeViewNode n1641 = new IGETreeViewNode()
            {
                Text = " Скорость поперечных волн, м/с",
                IsChecked = FindCheck(igechartypes, 362),
                Num = 362
            };

            n1641.Parent.Add(n164);
            n164.Children.Add(n1641);

            IGETreeViewNode n1642 = new IGETreeViewNode()
            {
                Text = " Динамический коэффициент поглощения энергии, %",
                IsChecked = FindCheck(igechartypes, 363),
                Num = 363
            };

            n1642.Parent.Add(n164);
            n164.Children.Add(n1642);

            IGETreeViewNode n1643 = new IGETreeViewNode()
            {
                Text = " Динамический модуль сдвига, МПа",
                IsChecked = FindCheck(igechartypes, 364),
                Num = 364
            };

            n1643.Parent.Add(n164);
            n164.Children.Add(n1643);


            IGETreeViewNode n165 = new IGETreeViewNode()
            {
                Text = " Неконсолидированно-недренированное динамическое испытание",
                IsChecked = true,
                IsExpanded = true
            };

            n165.Parent.Add(n16);
            n16.Children.Add(n165);

            IGETreeViewNode n1651 = new IGETreeViewNode()
            {
                Text = " Деформация виброползучести",
                IsChecked = FindCheck(igechartypes, 365),
                Num = 365
            };

            n1651.Parent.Add(n165);
            n165.Children.Add(n1651);

            IGETreeViewNode n1652 = new IGETreeViewNode()
            {
                Text = " Уменьшенный модуль деформации, МПа",
                IsChecked = FindCheck(igechartypes, 366),
                Num = 366
            };

            n1652.Parent.Add(n165);
            n165.Children.Add(n1652);

            IGETreeViewNode n1653 = new IGETreeViewNode()
            {
                Text = " Удельная рассеянная энергия, кДж/м3",
                IsChecked = FindCheck(igechartypes, 367),
                Num = 367
            };

            n1653.Parent.Add(n165);
            n165.Children.Add(n1653);

            Nodes.Add(n16);

            // n17 holds a single leaf, Num 378.
            IGETreeViewNode n17 = new IGETreeViewNode()
            {
                Text = " СП22.13330.2016",
                IsChecked = true,
                IsExpanded = true
            };

            IGETreeViewNode n171 = new IGETreeViewNode()
            {
                Text = " Расчетное сопротивление грунта, кПа",
                IsChecked = FindCheck(igechartypes, 378),
                Num = 378
            };

            n171.Parent.Add(n17);
            n17.Children.Add(n171);

            Nodes.Add(n17);


            // n18 holds two leaves, 389 and 390.
            IGETreeViewNode n18 = new IGETreeViewNode()
            {
                Text = " ГЭСН -2001-01",
                IsChecked = true,
                IsExpanded = true
            };

            IGETreeViewNode n181 = new IGETreeViewNode()
            {
                Text = " Порядковый номер грунта (вращательное бурение)",
                IsChecked = FindCheck(igechartypes, 389),
                Num = 389
            };

            n181.Parent.Add(n18);
            n18.Children.Add(n181);

            IGETreeViewNode n182 = new IGETreeViewNode()
            {
                Text = " Порядковый номер грунта (одноковшовый экскаватор)",
                IsChecked = FindCheck(igechartypes, 390),
                Num = 390
            };

            n182.Parent.Add(n18);
            n18.Children.Add(n182);

            Nodes.Add(n18);


            // The last root is a single leaf with Num 0. FindCheck compares its string form "0"
            // with the num column like any other Num, and updatechild saves it through the leaf
            // branch because it has no children.
            IGETreeViewNode n19 = new IGETreeViewNode()
            {
                Text = " Комментарий",
                IsChecked = FindCheck(igechartypes, 0),
                Num = 0
            };

            Nodes.Add(n19);

            // Binding happens after the full build, so the TreeView receives the complete tree in
            // one assignment. Because Nodes is an ObservableCollection, roots added to it later
            // would also appear without a new assignment.
            treeView.ItemsSource = Nodes;
           

        }
        /// <summary>
        /// Opens the texture picker modally. If the picker returns a code starting with 'n', the
        /// rest of the code is stored as LitologyFrm of the row selected in litcol. Example: gst_id
        /// "n12" gives "12" after Remove(0, 1), and Convert.ToInt32 turns that into 12. Any other
        /// first character leaves the row unchanged and keeps the current selection.
        /// </summary>
        private void Choose_Texture_Click(object sender, RoutedEventArgs e)
        {
            // -1 is passed as the picker's constructor argument. How the picker uses it is decided
            // inside ChooseTexture_Form.
            int lit = -1;
            ChooseTexture_Form chooseTextureForm = new ChooseTexture_Form(lit);
            // ShowDialog blocks until the picker closes, so gst_id is read only after the user has
            // finished there.
            chooseTextureForm.ShowDialog();
            // This line relies on gst_id being non-null and at least one character long. The
            // assignment below also relies on DataContext being an IGE_ViewModel and on
            // litcol.SelectedIndex being a valid index into IgeListFrm. The text after 'n' must be
            // a plain integer, or Convert.ToInt32 throws FormatException.
            if (chooseTextureForm.gst_id[0] == 'n')
            {
                (this.DataContext as IGE_ViewModel).IgeListFrm[litcol.SelectedIndex].LitologyFrm = Convert.ToInt32(chooseTextureForm.gst_id.Remove(0, 1));
                // Refresh regenerates litcol's displayed items from their source, so the new
                // LitologyFrm value is shown.
                litcol.Items.Refresh();
                // Setting SelectedIndex to -1 clears the selection. Choose_Texture_Click indexes
                // IgeListFrm by this selection, so the user must select a row again before the
                // next texture change.
                litcol.SelectedIndex = -1;
            }
        }
        /// <summary>
        /// Lets the user pick a colour in the Windows Forms dialog and paints the clicked button
        /// with it. The dialog returns a System.Drawing.Color, which is a different type from the
        /// WPF Color, so the four channels are copied one by one. For example, A 255, R 0, G 128
        /// and B 255 give a WPF colour with the same bytes. This method stores the colour only in
        /// the button's Background.
        /// </summary>
        private void Choose_Color_Click(object sender, RoutedEventArgs e)
        {
            ColorDialog colorDlg = new ColorDialog();
            // Only DialogResult.OK applies the colour; cancelling leaves the button as it was.
            if (colorDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                System.Windows.Media.Color c;
                // FromArgb takes the alpha byte first, so channel order A, R, G, B must match the
                // parameter order; swapping any two would change the displayed colour.
                c = System.Windows.Media.Color.FromArgb(colorDlg.Color.A, colorDlg.Color.R, colorDlg.Color.G, colorDlg.Color.B);
                (sender as System.Windows.Controls.Button).Background = new System.Windows.Media.SolidColorBrush(c);
              
            }

            // These two lines are outside the if, so litcol is refreshed and its selection cleared
            // even when the dialog is cancelled.
            litcol.Items.Refresh();
            litcol.SelectedIndex = -1;
        }

        /// <summary>
        /// Records the Uid of the pressed checkbox in the static CheckBoxId.checkBoxId, replacing
        /// any previous value. The direct cast throws InvalidCastException if this handler is
        /// attached to anything other than a CheckBox. e.Handled is not set, so the press keeps
        /// routing to the checkbox as usual.
        /// </summary>
        private void OnMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            System.Windows.Controls.CheckBox cb = (System.Windows.Controls.CheckBox)sender;
            // Because the field is static, the value outlives this window and is shared with any
            // other code that reads CheckBoxId.checkBoxId.
            CheckBoxId.checkBoxId = cb.Uid;
        }
    }

}
