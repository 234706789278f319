/*
 * Shows the given country names in a combo box with the first one preselected, and stores the
 * chosen name when the close handler runs.
 */
using System.Collections.Generic;
using System.Windows;

namespace VeldeRix.SharePointHolidayLoader
{
    /// <summary>
    /// Interaction logic for SelectCountryWindow.xaml
    /// </summary>
    public partial class SelectCountryWindow : Window
    {
        public SelectCountryWindow(IEnumerable<string> countries)
        {
            InitializeComponent();
            countryComboBox.ItemsSource = countries;
            countryComboBox.SelectedIndex = 0;
        }

        private void CloseEvent(object sender, RoutedEventArgs e)
        {
            // If the window closes any other way, SelectedCountry stays null.
            SelectedCountry = (string)countryComboBox.SelectedItem;
            Close();
        }

        public string SelectedCountry { get; private set; }
    }
}
