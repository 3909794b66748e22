/*
 * Lets the user pick two test places of the current project, one per tree view, and yields a
 * distance and an angle. Each tree lists the project's buildings with their non-DRILL test places.
 * Picking a test place stores it in the tree's Tag data and shows its name in the paired combo
 * box; picking a building is undone by a deferred restore. Each valid pick recomputes the distance
 * text under the checked mode, and each text change re-parses Distance and Angle and decides
 * whether OK is enabled.
 */
using System; 
using System.Linq; 
using System.Windows; 
using System.Windows.Controls; 
using System.Windows.Input; 
using dorvatra.models; 
using dorvatra.computing; 
using System.Data; 
using DBUtil; 
using System.Globalization; 
using System.Threading;

namespace dorvatra.forms
{ 
	/// <summary>
	/// All the data you enter belongs to tree views. Inner workings are shaky, because WPF tree views lack 
	/// a couple of features that are needed here (forced keeping single selected item, events regard mouse clicks)
	/// </summary>
	public partial class OptimalDistance_Form : Window
	{
		#region State stuff
		
		/// <summary>
		/// Shown when there is no value; it does not parse as a number, so in the distance box it
		/// keeps OK disabled.
		/// </summary>
		private const string NotAvailableText = "-";

		/// <summary>
		/// Cleared only while SetDistanceText writes the box, so computed values do not count as
		/// user edits.
		/// </summary>
		private bool shouldSwitchToUserDefinedRadioButtonOnDistanceTextboxChange = true;
		/// <summary>
		/// TextBox_TextChanged enables OK from this flag instead of looking at the trees itself.
		/// </summary>
		private bool areValidTestPlacesSelected = false;

		/// <summary>
		/// In METERS!
		/// </summary>
		public double Distance { get; private set; }
		
		/// <summary>
		/// In RADIANS!
		/// </summary>
		public double Angle { get; set; }

		/// <summary>
		/// Reads the selection kept in the tree's Tag data, not tree1.SelectedItem, so it stays on
		/// the last accepted test place while a building click is being undone.
		/// </summary>
		public TestPlace TestPlace1
		{
			get
			{
				return GetTreeData(tree1).SelectedTestPlace;
			}
		}
		public TestPlace TestPlace2
		{
			get
			{
				return GetTreeData(tree2).SelectedTestPlace;
			}
		}
		#endregion

		#region Constructor
		
		/// <summary>
		/// Text and radio handlers are attached after InitializeComponent, so text or checked
		/// states set while loading the markup do not reach them.
		/// </summary>
		public OptimalDistance_Form()
		{
			InitializeComponent();

			InitializeTree(tree1, cb1);
			InitializeTree(tree2, cb2);

			txtDistance.TextChanged += TextBox_TextChanged;
			txtAngle.TextChanged += TextBox_TextChanged;
			
			radioOptimal1D.Checked += RadioButton_Checked;
			radioOptimal2D.Checked += RadioButton_Checked;
		}

		private void InitializeTree(TreeView tree, ComboBox combo)
		{
			// The combo keeps exactly one item; Tree_SelectionChanged overwrites it rather than
			// adding more.
			combo.Items.Add(NotAvailableText);
			combo.SelectedIndex = 0;

			var treeData = new TreeViewAssociatedData();
			treeData.AssociatedComboBox = combo;
			tree.Tag = treeData;
			FillTree(tree);
			tree.SelectedItemChanged += Tree_SelectionChanged;
		}

		private static TreeViewAssociatedData GetTreeData(TreeView tree)
		{
			return (TreeViewAssociatedData)tree.Tag;
		}

		private static void FillTree(TreeView tree)
		{
			// The left join yields one row with an empty test place id for a building without test
			// places, so such buildings still appear as empty parents.
			var results = App.db.OpenSQLP("select b.id as idBld, tp.id as idTp, b.nm as nmBld, tp.nm as nmTp from buildings b left join testplaces tp on b.id = tp.link_buildings where b.link_projects =  @p1 order by b.id", new string[] { App.prj.id.ToString() });
			int idParent = -1;
			TreeViewItem parent = null;

			foreach (DataRow row in results.Data.Rows) 
			{
				// A new parent starts whenever the building id differs from the previous row's;
				// this groups correctly only because the query orders by b.id.
				if (idParent != int.Parse(row["idBld"].ToString()))
				{
					parent = new TreeViewItem();
					parent.Header = row["nmBld"].ToString();
					tree.Items.Add(parent);
					parent.IsExpanded = true;
				}
				if (row["idTp"].ToString() != "")
				{
					// One extra query per test place; a child is added for each returned row whose
					// code is not DRILL, so a test place with no row here is left out.
					var rData = App.db.OpenSQLP("select eqtypecode from v_testplaces where id = @p1", new string[] { (row["idTp"].ToString()) });
					foreach (DataRow trow in rData.Data.Rows)
					{
						if (trow["eqtypecode"].ToString() != "DRILL")
						{
							TreeViewItem child = new TreeViewItem();
							child.Header = row["nmTp"].ToString();
							// The int id in Tag is what SelectedTestPlace reads; building nodes
							// have no Tag.
							child.Tag = int.Parse(row["idTp"].ToString());
							parent.Items.Add(child);
						}
					}
				}
				idParent = int.Parse(row["idBld"].ToString());
			}
		}
		#endregion

		#region Event handlers
		
		private void TryUpdateOutput()
		{
			var tp1 = TestPlace1;
			var tp2 = TestPlace2;

			// Covers the same place picked twice or a tree without a pick; a user-typed distance
			// is left alone.
			if (tp1 == tp2 || tp1 == null || tp2 == null)
			{
				areValidTestPlacesSelected = false;
				btnOK.IsEnabled = false;

				if (!IsRadioButtonChecked(radioUserDefined))
				{
					SetDistanceText(NotAvailableText);
				}

				return;
			}

			areValidTestPlacesSelected = true;
			double parsedValue;
			// Provisional: SetDistanceText below fires TextBox_TextChanged, which sets
			// btnOK.IsEnabled again from the new text.
			btnOK.IsEnabled = TryParseTextBoxValue(txtDistance, out parsedValue) && TryParseTextBoxValue(txtAngle, out parsedValue);

			if (IsRadioButtonChecked(radioOptimal1D))
			{
				double result = OptimalTestDistance.Linear(tp1, tp2);
				SetDistanceText(FormatResult(result));
			}
			else if (IsRadioButtonChecked(radioOptimal2D))
			{
				// The 2D distance is only computed for test places in the same building.
				if (tp1.link_buildings == tp2.link_buildings)
				{
					double result = OptimalTestDistance.Flat(tp1, tp2);
					SetDistanceText(FormatResult(result));
				}
				else
				{
					SetDistanceText(NotAvailableText);
				}
			}
		}

		private void SetDistanceText(string value)
		{
			// Setting Text raises TextBox_TextChanged synchronously, so the flag is false for
			// exactly that call; Distance and the OK state are still refreshed there.
			shouldSwitchToUserDefinedRadioButtonOnDistanceTextboxChange = false;
			txtDistance.Text = value;
			shouldSwitchToUserDefinedRadioButtonOnDistanceTextboxChange = true;
		}

		private static string FormatResult(double x)
		{
			if (double.IsNaN(x))
			{
				return NotAvailableText;
			}
			else
			{
				// Current-culture formatting, e.g. 12.3456 becomes "12.35" or "12,35";
				// TryParseTextBoxValue accepts either separator.
				return Math.Round(x, 2).ToString();
			}
		}

		private void Tree_SelectionChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{
			var tree = (TreeView)sender;
			var treeData = GetTreeData(tree);

			// Null for a building node or a null new item.
			var item = SelectedTestPlace((TreeViewItem)e.NewValue);

			if (item != null)
			{
				treeData.AssociatedComboBox.Items[0] = ((TreeViewItem)tree.SelectedItem).Header;
				treeData.AssociatedComboBox.SelectedIndex = 0;
				treeData.SelectedTestPlace = item;
				TryUpdateOutput();
			}
			else 
			{
				// Detached so the deselection does not re-enter this handler.
				tree.SelectedItemChanged -= Tree_SelectionChanged;
				TrySetSelection(e.NewValue, false);
				tree.SelectedItemChanged += Tree_SelectionChanged;

				treeData.FallbackSelectedItem = e.OldValue;
				tree.IsEnabled = false;
				// Due time 0 and period -1 (Timeout.Infinite) run the callback once on a
				// thread-pool thread; the tree stays disabled until then.
				new Timer(CancelSelection_Timer, sender, 0, -1);
			}
		}
		
		/// <summary>
		/// Runs off the UI thread, so the work goes through the dispatcher; it reselects the
		/// previous item with the handler detached, so the stored test place and combo text stay
		/// unchanged. With no previous item nothing is reselected.
		/// </summary>
		private void CancelSelection_Timer(object state)
		{
			Action action = () =>
			{
				var tree = (TreeView)state;
				tree.IsEnabled = true;
				tree.SelectedItemChanged -= Tree_SelectionChanged;

				object item = GetTreeData(tree).FallbackSelectedItem;
				TrySetSelection(item, true);

				tree.SelectedItemChanged += Tree_SelectionChanged;
			};

			Application.Current.Dispatcher.Invoke(action);
		}
		
		private static void TrySetSelection(object itemAsObject, bool value)
		{
			var item = itemAsObject as TreeViewItem;
			if (item != null)
			{
				item.IsSelected = value;
			}
		}

		private static TestPlace SelectedTestPlace(TreeViewItem item)
		{
			if (item == null || item.Tag == null)
			{
				return null;
			}

			int id = (int)item.Tag;
			return App.prj.GetTestPlace(id);
		}

		private static bool IsRadioButtonChecked(RadioButton button)
		{
			return button.IsChecked == true;
		}

		private void ComboBox_DropDownOpened(object sender, EventArgs e)
		{
			var box = (ComboBox)sender;
			// Opening is cancelled and the tooltip shown instead, until ComboBox_MouseLeave hides
			// it.
			box.IsDropDownOpen = false;
			var tip = (ToolTip)box.ToolTip;
			tip.IsOpen = true;
		}

		private void ComboBox_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
		{
			var box = (ComboBox)sender;
			var tip = (ToolTip)box.ToolTip;
			tip.IsOpen = false;
		}
		
		private void CancelButton_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = false;
		}
		
		private void btnOK_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
		}
		
		private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
		{
			// User can enter whatever text that he wants, so we have only while being nice
			// by switching to this mode.
			if (sender == txtDistance && shouldSwitchToUserDefinedRadioButtonOnDistanceTextboxChange)
			{
				radioUserDefined.IsChecked = true;
			}

			double distance;
			bool validDistance = TryParseTextBoxValue(txtDistance, out distance);
			// A failed parse leaves 0, e.g. the placeholder gives Distance 0 with OK disabled.
			Distance = distance;

			double angle;
			bool validAngle = TryParseTextBoxValue(txtAngle, out angle);
			// Counterclockwise keeps the typed sign; otherwise 0.5 becomes -0.5.
			Angle = IsRadioButtonChecked(radioCounterClockwise) ? angle : -angle;

			btnOK.IsEnabled = validDistance && validAngle && areValidTestPlacesSelected;
		}

		private static bool TryParseTextBoxValue(TextBox box, out double result)
		{
			// Both . and , are accepted as decimal separator, whatever the user configuration is.
			string text = box.Text.Replace(',', '.');
			// E.g. "1,5" becomes "1.5" and parses; "1,000.5" becomes "1.000.5" and fails.
			return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out result);
		}

		private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			const string separators = ",.";
			const string digits = "0123456789";
			const string signs = "-";

			const string allowed = digits + signs + separators;
			// Checks characters only, not their position, so "1-2" can be typed and is then
			// rejected by the parse.
			e.Handled = e.Text.Any(x => !allowed.Contains(x));
		}
		
		private void RadioButton_Checked(object sender, RoutedEventArgs e)
		{
			TryUpdateOutput();
		}

		/// <summary>
		/// One per tree, kept in its Tag: the accepted test place, the combo mirroring it, and the
		/// item to restore after a rejected click.
		/// </summary>
		class TreeViewAssociatedData
		{
			public TestPlace SelectedTestPlace;
			public ComboBox AssociatedComboBox;
			public object FallbackSelectedItem;
		}

		#endregion
	}
}
