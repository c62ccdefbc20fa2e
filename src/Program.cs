/*
 * Turns on visual styles and GDI+ text rendering before any window exists, then runs the message
 * loop under a StatusConnectorAppContext until that context exits.
 */
using System;
using System.Windows.Forms;

[assembly: log4net.Config.XmlConfigurator(Watch = false)]

namespace RubyPresenceLight
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new StatusConnectorAppContext());
        }
    }
}
