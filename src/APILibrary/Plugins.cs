using System;

namespace BibWormNG.APILibrary
{
    /// <summary>
    /// The platforms a plug-in runs on.
    /// </summary>
    public enum Platforms
    {
        Any,
        Windows
    }

    /// <summary>
    /// A user interface; a plug-in DLL may bring one in place of the default one.
    /// </summary>
    public interface IUserInterface
    {
        void Initialize();
    }

    /// <summary>
    /// The host that every plug-in is given; it creates the main window.
    /// </summary>
    public interface IPluginHost
    {
        object CreateMainWindow();
    }

    public interface IPlugin : IDisposable
    {
        Platforms[] RunsOn { get; }

        void Initialize(IPluginHost host);
    }

    public interface ISettingsProvider
    {
        string CurrencyDisplayOptions { get; set; }
    }

    /// <summary>
    /// What the whole program shares: the settings and the user interface.
    /// </summary>
    public static class Global
    {
        #region fields

        private static ISettingsProvider _globalSettingsProvider;
        private static IUserInterface _userInterface;

        #endregion

        #region properties

        public static ISettingsProvider GlobalSettingsProvider
        {
            get
            {
                return _globalSettingsProvider;
            }
            set
            {
                _globalSettingsProvider = value;
            }
        }

        public static IUserInterface UserInterface
        {
            get
            {
                return _userInterface;
            }
            set
            {
                _userInterface = value;
            }
        }

        #endregion
    }
}
