using System.Windows;
using System.Windows.Controls;

namespace Padající_čtverce
{
    /// <summary>
    /// Interaction logic for KonecHry.xaml
    /// </summary>
    public partial class KonecHry : Window
    {
        /// <summary>
        /// End-of-game dialog. Its texts and buttons are set up by MainWindow.
        /// </summary>
        public KonecHry()
        {
            InitializeComponent();
        }
    }
}
