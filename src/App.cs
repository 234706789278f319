using System.Windows;

namespace VeldeRix.SharePointHolidayLoader
{
    /// <summary>
    /// The application object; Startup.Main creates it and sets its main window.
    /// </summary>
    class App : Application
    {
    }
}
