/*
 * Handles the window's browse and publish buttons. Publishing loads the chosen file and reports
 * how many holidays it holds. It then asks for one country in a modal window and reads the site,
 * list and optional credentials from the text boxes. The upload runs on a thread-pool task, so the
 * window stays responsive while the progress bar is updated.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.Win32;

namespace VeldeRix.SharePointHolidayLoader
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        private void BrowseEvent(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFileDialog { Filter = "Holiday files (*.hol)|*.hol" };
            // ShowDialog returns a nullable bool, so comparing with true treats a cancel and a
            // null result alike.
            if (dialog.ShowDialog(this) == true)
            {
                fileTextBox.Text = dialog.FileName;
            }
        }

        /// <summary>
        /// Loads the file, asks for a country and publishes its holidays off the UI thread.
        /// </summary>
        private async void PublishEvent(object sender, RoutedEventArgs e)
        {
            HolidayCalendar calendar;
            try
            {
                calendar = HolidayCalendar.Load(fileTextBox.Text);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, Title);
                return;
            }
            MessageBox.Show(this, string.Format("{0} holidays loaded.", calendar.EventCount), Title);

            var selectWindow = new SelectCountryWindow(calendar.Countries.Select(c => c.Name)) { Owner = this };
            selectWindow.ShowDialog();
            var country = selectWindow.SelectedCountry;
            // With no country chosen, nothing is published.
            if (country == null)
            {
                return;
            }

            var site = new Uri(siteTextBox.Text);
            var list = listTextBox.Text;
            // An empty user name sends the request with no credential at all, and then the
            // password and domain boxes are ignored.
            var credential = userTextBox.Text.Length == 0 ? null : new NetworkCredential(userTextBox.Text, passwordBox.Password, domainTextBox.Text);
            progressBar.Value = 0;
            // The bar's maximum is the chosen country's holiday count, so the count passed to the
            // progress callback fills it.
            progressBar.Maximum = calendar[country].Holidays.Count();
            // The progress callback runs on the worker thread, so Dispatcher.Invoke moves each bar
            // update onto the UI thread. Publish returns false on failure and keeps the error in
            // LastException.
            var published = await Task.Run(() => calendar.Publish(site, list, credential, country, count => Dispatcher.Invoke(() => progressBar.Value = count)));
            MessageBox.Show(this, published ? "Holidays published." : calendar.LastException.Message, Title);
        }
    }
}
