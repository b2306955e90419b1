/*
 * Settings dialog for a new game whose start button is enabled only while all four fields parse as
 * integers within their ranges.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Padající_čtverce
{
    /// <summary>
    /// Interaction logic for NováHra.xaml
    /// </summary>
    public partial class NováHra : Window
    {
        public NováHra()
        {
            InitializeComponent();
        }

        private void ZměnaVPoli(object sender, TextChangedEventArgs e)
        {
            try
            {
                int _sloupce = Int32.Parse(sloupce.Text);
                int _řádky = Int32.Parse(řádky.Text);
                int _barvy = Int32.Parse(barvy.Text);
                int _neviditelné = Int32.Parse(neviditelné.Text);
                // Any parse failure or out-of-range value disables the button. Allowed ranges:
                // columns 3 to 48, rows 3 to 32, colours 2 to 8, held-back squares 0 to 99.
                if (_sloupce >= 3 && _sloupce <= 48
                    && _řádky >= 3 && _řádky <= 32
                    && _barvy >= 2 && _barvy <= 8
                    && _neviditelné >= 0 && _neviditelné <= 99)
                {
                    tlačítkoNováHra.IsEnabled = true;
                }
                else
                {
                    tlačítkoNováHra.IsEnabled = false;
                }
            }
            catch (Exception) { tlačítkoNováHra.IsEnabled = false; }
        }

        /// <summary>
        /// Selects the sender's whole text; the sender must be a TextBox.
        /// </summary>
        private void OznačeníPole(object sender, RoutedEventArgs e)
        {
            (sender as TextBox).SelectAll();
        }
    }
}
