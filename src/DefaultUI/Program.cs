/*
 * Starts the program. It gathers DLLs from a plugins folder under the working directory, falling
 * back to the working directory itself. In each DLL, the first type found implementing
 * IUserInterface becomes the UI, and other types implementing IPlugin are kept only when they run
 * on Windows. It then sets the global settings provider and falls back to the built-in UI. Finally
 * it initializes the UI and plugins and runs the main window.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using BibWormNG.APILibrary;
using System.IO;
using System.Reflection;

namespace BibWormNG
{
	static class Program
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main()
		{
            IUserInterface ui = null;
            List<IPlugin> plugins = new List<IPlugin>();
            string[] plugInFiles = new string[0];

            // The platform plugins are matched against.
            Platforms thisPlatform = Platforms.Windows;

			Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            try
            {
                // If the plugins folder is missing or unreadable, the working directory is
                // searched; if that also fails the list stays empty and no plugins load.
                plugInFiles = Directory.GetFiles(Environment.CurrentDirectory + "\\plugins\\", "*.dll");
            }
            catch
            {
                try
                {
                    plugInFiles = Directory.GetFiles(Environment.CurrentDirectory, "*.dll");
                } 
                catch
                {
                }
            }

            for (int i = 0; i < plugInFiles.Length; i++)
            {
                // Any exception while loading a file skips the rest of its types; types handled
                // before it stay loaded.
                try
                {
                    if (plugInFiles[i] != "")
                    {
                        // loading assemblies manually as LoadFrom causes binding problems
                        Assembly assembly = Assembly.LoadFile(plugInFiles[i]);
                        // GetTypes throws ReflectionTypeLoadException if some types cannot load,
                        // which skips the whole file.
                        Type[] types = assembly.GetTypes();
                        foreach (Type type in types)
                        {
                            //Load extensions
                            Type loadTypeUI = type.GetInterface(typeof(IUserInterface).ToString());
                            // Only the first UI found is kept; a later type implementing
                            // IUserInterface falls to the else branch and is loaded only if it
                            // also implements IPlugin.
                            if (loadTypeUI != null && ui == null)
                            {
                                ui = (IUserInterface)assembly.CreateInstance(type.FullName);
                            }
                            else
                            {
                                Type loadTypePlugin = type.GetInterface(typeof(IPlugin).ToString());
                                
                                if (loadTypePlugin != null)
                                {
                                    IPlugin myPlugin = (IPlugin)assembly.CreateInstance(type.FullName);

                                    bool platformMatch = false;

                                    // One matching entry is enough: RunsOn listing Linux and Any
                                    // matches.
                                    foreach (Platforms platform in myPlugin.RunsOn)
                                    {
                                        if (platform == Platforms.Any || platform == thisPlatform)
                                        {
                                            platformMatch = true;
                                        }
                                    }

                                    if (platformMatch)
                                    {
                                        plugins.Add(myPlugin);
                                    }
                                    else
                                    {
                                        // Plugins for other platforms are disposed at once and
                                        // never initialized.
                                        myPlugin.Dispose();
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            // Assigned before the UI is initialized or any plugin runs.
            Global.GlobalSettingsProvider = new SettingsProvider(System.Environment.CurrentDirectory + "\\config\\config.xml");

            if (ui == null)
            {
                ui = new BibWormNG.DefaultUI.DefaultUI();
            }

            ui.Initialize();
            Global.UserInterface = ui;

            // The chosen UI must also implement IPluginHost, or this cast throws
            // InvalidCastException.
            IPluginHost host = (IPluginHost)ui;

            foreach (IPlugin myPlugin in plugins)
            {
                // Plugins start only after the UI is initialized and stored in
                // Global.UserInterface.
                myPlugin.Initialize(host);
            }

            // The main window must be a Form; Run blocks until it closes.
            Application.Run((Form)host.CreateMainWindow());
		}
	}
}
