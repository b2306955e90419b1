using System.Windows;
using System.Windows.Controls;

namespace Padající_čtverce
{
    /// <summary>
    /// Interaction logic for OHře.xaml
    /// </summary>
    public partial class OHře : Window
    {
        /// <summary>
        /// About window, closed through the handler MainWindow attaches.
        /// </summary>
        public OHře()
        {
            InitializeComponent();
        }
    }
}
