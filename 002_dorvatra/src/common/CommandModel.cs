/*
 * Offers a static action that shows a fixed message box, and raises property-change notifications
 * for bound listeners.
 */
using System.Windows;
using System.ComponentModel;

namespace dorvatra.common
{
    public class CommandModel : INotifyPropertyChanged
    {
        public CommandModel()
        {

        }
        public static void exportDataGridCommand()
        {
            MessageBox.Show("11");

        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        { 
            // The null check skips raising the event when no handler has subscribed.
            if (PropertyChanged != null)
        
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        
    }
    
}
