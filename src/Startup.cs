/*
 * Builds the application with its main window shown, then runs the WPF message loop on an STA
 * thread.
 */
using System;
using System.Windows;


namespace VeldeRix.SharePointHolidayLoader
{
    class Startup
    {
        [STAThread()]
        static void Main()
        {
            App app = new App();
            app.MainWindow = new MainWindow();
            app.MainWindow.Show();
            app.Run();
        }
    }
}
