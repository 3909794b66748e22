/*
 * Builds WPF tree views of the current project's buildings and their test places from database
 * rows, in two variants: tri-state checkboxes for non-DRILL test places that have layers, and a
 * single radio group for DRILL test places with a non-empty LitColList0. Both run the same joined
 * query ordered by building id, open a building node whenever that id changes, and run a second
 * query per test place to read its equipment type code. Each shown test place's position in the
 * returned array is stored in its control's Tag, so the callbacks receive indices into that array.
 * A checkbox change is pushed down to its descendants and then used to recompute its ancestors,
 * and a shared static flag stops the events this raises from re-entering.
 */
using DBUtil;
using dorvatra.models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace dorvatra.common {

    public static class DbToWpfAdapter {
        /// <summary>
        /// Appended to radio group names so each call gets a distinct GroupName; it is incremented
        /// on every call and never reset.
        /// </summary>
        static UInt32 s_radioGroupGeneration = 0;
        /// <summary>
        /// Cleared while one checkbox change is being propagated, so the Checked/Unchecked events
        /// raised by setting other boxes return at once. Being static, it is shared by every tree.
        /// </summary>
        static bool s_shouldHandleCheckboxChange = true;
        public static TestPlace[] FillTreeViewWithCptTestPlaces_CheckBox(TreeView treeView, Action<int> onTestPlaceChecked, Action<int> onTestPlaceUnchecked) {
            var tps = new List<TestPlace>(16);

            // The LEFT JOIN gives a building with no test places one row whose test place columns
            // are null. Ordering by b.id keeps each building's rows together, which the
            // change-of-id check below relies on.
            var rd = App.db.OpenSQLP(
                "select b.id as idBld, tp.id as idTp, b.nm as nmBld, tp.nm as nmTp from buildings b left join testplaces tp on b.id = tp.link_buildings where b.link_projects =  @p1 order by b.id",
                new string[] { App.prj.id.ToString() }
            );

            var itemProj = new TreeViewItem();
            treeView.Items.Add(itemProj);
            itemProj.IsExpanded = true;

            // The project checkbox is the root of the cascade: toggling it sets every building and
            // test place box below it.
            var cbProj = MakeCheckbox();
            itemProj.Header = cbProj;
            cbProj.Content = App.prj.nm;

            int bldId = -1;
            TreeViewItem itemBld = null;
            foreach (DataRow row in rd.Data.Rows) {
                // Because rows are grouped by building, a different id means a new building. The
                // -1 starting value makes the first row open a node.
                if (bldId != int.Parse(row["idBld"].ToString())) {
                    // new building
                    itemBld = new TreeViewItem();
                    itemProj.Items.Add(itemBld);
                    itemBld.IsExpanded = true;

                    var cbBld = MakeCheckbox();
                    itemBld.Header = cbBld;
                    cbBld.Content = row["nmBld"].ToString();
                }
                //fill up test places
                if (row["idTp"].ToString() != "") {
                    var tpEqTypeCode = App.db.OpenSQLP("select eqtypecode from v_testplaces where id = @p1", 
                        new string[] { row["idTp"].ToString() });
                    foreach (DataRow tpData in tpEqTypeCode.Data.Rows) {
                        //cpt
                        if (tpData["eqtypecode"].ToString() != "DRILL") {
                            var tID = int.Parse(row["idTp"].ToString());
                            var tp = App.prj.GetTestPlace(tID);

                            // Test places without layers get no checkbox, so a building can end up
                            // with no child items.
                            if (tp.GetTest().layers.Count != 0) {
                                var cb = MakeCheckbox();
                                cb.Content = row["nmTp"].ToString();
                                var itemTp = new TreeViewItem();
                                itemTp.Header = cb;
                                itemBld.Items.Add(itemTp);

                                // The Tag is read before Add, so it equals the array position. For
                                // example, the third test place added gets Tag 2.
                                cb.Tag = tps.Count;
                                tps.Add(tp);

                                // These handlers do not test s_shouldHandleCheckboxChange. When a
                                // project or building box cascades, each test place box it changes
                                // still calls onTestPlaceChecked or onTestPlaceUnchecked.
                                cb.Checked += (sender, e) => {
                                    var cbSender = ((CheckBox)sender);
                                    onTestPlaceChecked((int)cbSender.Tag);
                                };
                                cb.Unchecked += (sender, e) => {
                                    var cbSender = ((CheckBox)sender);
                                    onTestPlaceUnchecked((int)cbSender.Tag);
                                };
                            }
                        }

                    }
                }
                // Saved after the row is handled, so the next row is compared against this
                // building.
                bldId = int.Parse(row["idBld"].ToString());
            }
            return tps.ToArray();
        }

        /// Returns test places that are actually visualized
        public static TestPlace[] FillTreeViewDrillTestPlaces_Radio(TreeView treeView, Action<int> onTestPlaceSelected) {
            // A fresh name per call keeps radios in separately filled trees from acting as one
            // group.
            var groupName = GenerateRadioGroupName();
            var tps = new List<TestPlace>(16);
            var rd = App.db.OpenSQLP(
                "select b.id as idBld, tp.id as idTp, b.nm as nmBld, tp.nm as nmTp from buildings b left join testplaces tp on b.id = tp.link_buildings where b.link_projects =  @p1 order by b.id",
                new string[] { App.prj.id.ToString() }
            );

            var itemProj = new TreeViewItem();
            treeView.Items.Add(itemProj);
            itemProj.IsExpanded = true;
            // Headers here are plain strings, so none of the checkbox cascade logic applies to
            // this tree.
            itemProj.Header = App.prj.nm;

            int bldId = -1;
            TreeViewItem itemBld = null;
            bool isAlreadyCheckedItem = false;
            foreach (DataRow row in rd.Data.Rows) {
                if (bldId != int.Parse(row["idBld"].ToString())) {
                    // new building
                    itemBld = new TreeViewItem();
                    itemProj.Items.Add(itemBld);
                    itemBld.IsExpanded = true;
                    itemBld.Header = row["nmBld"].ToString();
                }
                //fill up test places
                if (row["idTp"].ToString() != "") {
                    var tpEqTypeCode = App.db.OpenSQLP("select eqtypecode from v_testplaces where id = @p1",
                        new string[] { row["idTp"].ToString() });
                    foreach (DataRow tpData in tpEqTypeCode.Data.Rows) {
                        if (tpData["eqtypecode"].ToString() == "DRILL") {
                            var tID = int.Parse(row["idTp"].ToString());
                            var tp = App.prj.GetTestPlace(tID);
                            if (tp.LitColList0.Count != 0) {
                                var radio = new RadioButton();
                                radio.Content = row["nmTp"].ToString();
                                radio.GroupName = groupName;
                                radio.Cursor = System.Windows.Input.Cursors.Hand;
                                var itemTp = new TreeViewItem();
                                itemTp.Header = radio;
                                itemBld.Items.Add(itemTp);

                                radio.Tag = tps.Count;
                                tps.Add(tp);
                                // The first qualifying radio is checked before its Checked handler
                                // is attached. Index 0 is therefore the initial selection, and no
                                // onTestPlaceSelected call is made for it.
                                if (!isAlreadyCheckedItem) {
                                    radio.IsChecked = true;
                                    isAlreadyCheckedItem = true;
                                }
                                radio.Checked += (sender, e) => {
                                    var radioSender = ((RadioButton)sender);
                                    onTestPlaceSelected((int)radioSender.Tag);
                                };
                            }
                        }

                    }
                }
                bldId = int.Parse(row["idBld"].ToString());
            }
            return tps.ToArray();
        }
        /// <summary>
        /// The first call yields "radiogp0" followed by the current time as text.
        /// </summary>
        private static string GenerateRadioGroupName() {
            return "radiogp" + (s_radioGroupGeneration++) + DateTime.Now.ToString();
        }
        /// <summary>
        /// IsChecked is set before the handlers are attached, so creating a box raises no event and
        /// every box starts checked.
        /// </summary>
        private static CheckBox MakeCheckbox() {
            var cb = new CheckBox();
            cb.IsChecked = true;
            cb.Checked += Checkbox_StateChanged;
            cb.Unchecked += Checkbox_StateChanged;
            return cb;
        }
        private static void Checkbox_StateChanged(object sender, RoutedEventArgs e) {
            if (!s_shouldHandleCheckboxChange) {
                return;
            }
            s_shouldHandleCheckboxChange = false;
            var cb = (CheckBox) sender;
            // The checkbox is the item's Header, so its Parent is that TreeViewItem.
            var tvi = (TreeViewItem)cb.Parent;
            // The value is pushed down first and the ancestors are recomputed after, so the
            // parents see their children's final states.
            PropagateCheckBoxValue(tvi, cb.IsChecked);
            var parent = tvi.Parent;
            if (parent is TreeViewItem) {
                UpdateCheckBoxState((TreeViewItem)parent);
            }
            s_shouldHandleCheckboxChange = true;
        }
        /// <summary>
        /// Recurses depth-first through all descendants. Every item header in this tree is a
        /// CheckBox, which the cast expects.
        /// </summary>
        private static void PropagateCheckBoxValue(TreeViewItem tvi, bool? value) {
            foreach (var item in tvi.Items.Cast<TreeViewItem>()) {
                var cb = (CheckBox) item.Header;
                cb.IsChecked = value;
                PropagateCheckBoxValue(item, value);
            }
        }
        /// <summary>
        /// Example: for a building with two checked test places and one unchecked, anyChecked is
        /// true and allChecked is false, so the building box becomes null (indeterminate). With no
        /// children, allChecked stays true and the box is set checked.
        /// </summary>
        private static void UpdateCheckBoxState(TreeViewItem tvi) {
            var anyChecked = false;
            var allChecked = true;
            foreach(var cb in tvi.Items.Cast<TreeViewItem>().Select(x => (CheckBox) x.Header)) {
                // A checked child sets anyChecked. An indeterminate child sets it too but clears
                // allChecked, so a partly checked building leaves the project indeterminate.
                if (cb.IsChecked == true && cb.IsChecked != null) {
                    anyChecked = true;
                } else {
                    anyChecked |= cb.IsChecked == null;
                    allChecked = false;
                }
            }
            var control = (CheckBox)tvi.Header;
            if (allChecked) {
                control.IsChecked = true;
            } else if (anyChecked) {
                control.IsChecked = null;
            } else {
                control.IsChecked = false;
            }
            // The recursion climbs to the project item, whose parent is the TreeView itself, and
            // stops there.
            var parent = tvi.Parent;
            if (parent is TreeViewItem) {
                UpdateCheckBoxState((TreeViewItem)parent);
            }
        }
    }
}
