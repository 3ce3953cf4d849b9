using System;
using System.IO;
using System.Windows.Forms;
using BibWormNG.APILibrary;
using BibWormNG.DefaultUI;

namespace TestPlugin
{
    /// <summary>
    /// Runs on Windows; once the main window is up it writes what it holds to report.txt
    /// in the current folder and ends the program.
    /// </summary>
    public class WindowsPlugin : IPlugin
    {
        private IPluginHost _host;

        public Platforms[] RunsOn
        {
            get { return new Platforms[] { Platforms.Windows }; }
        }

        public void Initialize(IPluginHost host)
        {
            _host = host;
            Application.Idle += new EventHandler(Application_Idle);
        }

        private void Application_Idle(object sender, EventArgs e)
        {
            if (Application.OpenForms.Count == 0)
                return;
            Application.Idle -= new EventHandler(Application_Idle);
            string report = "initialized host=" + _host.GetType().FullName;
            foreach (Control control in Application.OpenForms[0].Controls)
            {
                if (control is BookcardPanel)
                    report += " bookcards=" + ((BookcardPanel)control).Items.Count;
                if (control is PersoncardPanel)
                    report += " personcards=" + ((PersoncardPanel)control).Items.Count;
            }
            File.AppendAllText("report.txt", report + "\n");
            Application.Exit();
        }

        public void Dispose()
        {
            File.AppendAllText("report.txt", "disposed WindowsPlugin\n");
        }
    }

    /// <summary>Runs on no platform: the program must dispose it and never initialize it.</summary>
    public class NoPlatformPlugin : IPlugin
    {
        public Platforms[] RunsOn
        {
            get { return new Platforms[0]; }
        }

        public void Initialize(IPluginHost host)
        {
            File.AppendAllText("report.txt", "initialized NoPlatformPlugin\n");
        }

        public void Dispose()
        {
            File.AppendAllText("report.txt", "disposed NoPlatformPlugin\n");
        }
    }
}
