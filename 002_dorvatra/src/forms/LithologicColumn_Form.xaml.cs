using System.Windows;

namespace dorvatra.forms
{
    /// <summary>
    /// Window of the lithologic column of a test place; its DataContext is a
    /// LithologicColumn_ViewModel (made here when the caller sets none).
    /// </summary>
    public partial class LithologicColumn_Form : Window
    {
        /// <summary>
        /// Kind of test the column belongs to: 0 probing, 1 borehole, 3 laboratory.
        /// </summary>
        public int ColumnType { get; private set; }
        public int TestPlaceId { get; private set; }

        public LithologicColumn_Form(int ptpid, int ptype)
        {
            InitializeComponent();
            TestPlaceId = ptpid;
            ColumnType = ptype;
        }

        private LithologicColumn_ViewModel VM
        {
            get { return DataContext as LithologicColumn_ViewModel; }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (VM == null)
            {
                DataContext = new LithologicColumn_ViewModel(TestPlaceId);
            }
            Title = App.Dict.GetValue("RPF_LITHOLOGICCOLUMN", "Литологическая колонка") + " " + VM.TestPlaceName;
        }

        private void BTN_SAVE_Click(object sender, RoutedEventArgs e)
        {
            // A cell still being edited is committed first, so its value is saved too.
            LitColDG.CommitEdit(System.Windows.Controls.DataGridEditingUnit.Row, true);
            if (VM != null)
            {
                VM.Save();
            }
            Close();
        }

        private void BTN_CANCEL_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
