/*
 * WPF user control code-behind; the constructor loads its XAML-defined layout.
 */
namespace dorvatra
{
  using System.Windows.Controls;

  public partial class FormUserControl : UserControl
  {
    public FormUserControl() : base() { InitializeComponent(); }
  }
}
