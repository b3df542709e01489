/*
 * Sets the UI thread's culture to invariant, then opens the main window with the first
 * command-line argument, or null when there is none.
 */
using System.Globalization;
using System.Threading;
using System.Windows;

namespace Telmetra.StarDynasties.Creator
{
    public partial class App : Application
    {
        /// <summary>
        /// Fix for floating-point numbers.
        /// </summary>
        void Application_Startup(object sender, StartupEventArgs e)
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            var wnd = new MainWindow(e.Args != null && e.Args.Length > 0 ? e.Args[0] : null);
            wnd.Show();
        }
    }
}
