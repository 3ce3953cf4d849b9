/*
 * Acts as both user interface and plug-in host. Initialize must run before CreateMainWindow: it
 * builds the database from the global settings provider and the schema at config/schema.sql under
 * the current folder, then loads it. CreateMainWindow then turns each loaded item and person into
 * a card inside two docked panels.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using BibWormNG.APILibrary;
using BibWormNG.DALayer;

namespace BibWormNG.DefaultUI
{
    /// <summary>
    /// The default user interface: a main window with the personcards at its left
    /// and the bookcards of the default database beside them.
    /// </summary>
    public class DefaultUI : IUserInterface, IPluginHost
    {
        #region fields

        protected BibliographyDatabase _database;

        #endregion

        #region interfaces

        public void Initialize()
        {
            // The cast throws if the global provider is another ISettingsProvider. A null provider
            // passes the cast but makes Load fail.
            _database = new BibliographyDatabase((SettingsProvider)Global.GlobalSettingsProvider,
                Path.Combine(Path.Combine(Environment.CurrentDirectory, "config"), "schema.sql"));
            _database.Load();
        }

        public object CreateMainWindow()
        {
            Form1 mainWindow = new Form1();
            mainWindow.ClientSize = new Size(960, 600);

            BookcardPanel bookcardPanel = new BookcardPanel();
            bookcardPanel.Dock = DockStyle.Fill;
            bookcardPanel.AllowDrop = true;
            bookcardPanel.SettingsProvider = Global.GlobalSettingsProvider;
            bookcardPanel.BeginInsert();
            // Each item gets exactly one bookcard, added in the order Load read them, which is by
            // row id.
            foreach (BibliographicalItem item in _database.Items)
            {
                bookcardPanel.Items.Add(new Bookcard(item));
            }
            bookcardPanel.EndInsert();

            PersoncardPanel personcardPanel = new PersoncardPanel();
            personcardPanel.Dock = DockStyle.Left;
            personcardPanel.Width = 200;
            personcardPanel.SettingsProvider = (SettingsProvider)Global.GlobalSettingsProvider;
            personcardPanel.BeginInsert();
            foreach (Person person in _database.Persons)
            {
                personcardPanel.Items.Add(new Personcard(person));
            }
            personcardPanel.EndInsert();

            // The fill panel is added first, so WinForms docking lays it out last and it takes the
            // space the 200-pixel left panel leaves.
            mainWindow.Controls.Add(bookcardPanel);
            mainWindow.Controls.Add(personcardPanel);
            return mainWindow;
        }

        #endregion
    }
}
