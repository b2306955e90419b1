using System.Windows;
using System.Windows.Controls;

namespace Padající_čtverce
{
    /// <summary>
    /// Interaction logic for Návod.xaml
    /// </summary>
    public partial class Návod : Window
    {
        /// <summary>
        /// Instructions window, closed through the handler MainWindow attaches.
        /// </summary>
        public Návod()
        {
            InitializeComponent();
        }
    }
}
