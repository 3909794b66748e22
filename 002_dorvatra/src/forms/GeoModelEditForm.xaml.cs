/*
 * Window whose constructor hides the approximation tab when a static flag is set, and whose cancel
 * button just closes it.
 */
using System.Windows;
using System.Windows.Controls;
using dorvatra.common;
using DBUtil;
using Microsoft.Win32;
using dorvatra.models;
using ZedGraph;

namespace dorvatra.forms
{
    /// <summary>
    /// Interaction logic for GeoModelEdit_Form.xaml
    /// </summary>
    public partial class GeoModelEdit_Form
    {
        /// <summary>
        /// Read only in the constructor, so it affects forms created afterwards.
        /// </summary>
        public static bool CreateWithApproximationSelectionDisallowed;

        public GeoModelEdit_Form()
        {
            InitializeComponent();

            if (CreateWithApproximationSelectionDisallowed)
                tabAprroximation.Visibility = Visibility.Collapsed;
        }

        private void BTN_CANCEL_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }   //GeoModelEdit_Form
}   //namespace
