// Stand-in: a small working replacement for AccpacConfig from the maker's API library, which is
// not published. The installed accounting system's configuration is the file accpac.ini in the
// folder named by the environment variable ACCPAC_DATA:
//   [Version]  ENG=<version text>, one key a language
//   [Accpac]   ClientName=..., ClientID=..., IncreasedPasswordComplexity=1 (on) or 0 (off)
using System;
using System.IO;

namespace TaiRox.AccpacAPI
{
    public class AccpacConfig
    {
        private AccpacConfig(string folder)
        {
            string path = Path.Combine(folder ?? string.Empty, "accpac.ini");
            IsInstalled = !string.IsNullOrEmpty(folder) && File.Exists(path);
            _ini = new IniFile(path);
        }

        /// <summary>
        /// Reads the configuration as it is now, so a change to ACCPAC_DATA or the file is seen at
        /// the next call.
        /// </summary>
        public static AccpacConfig GetInstance()
        {
            return new AccpacConfig(Environment.GetEnvironmentVariable("ACCPAC_DATA"));
        }

        #region Properties

        public bool IsInstalled { get; }

        public string ClientName
        {
            get { return IsInstalled ? _ini.IniReadValue(SECTION, "ClientName") : string.Empty; }
        }

        public string ClientID
        {
            get { return IsInstalled ? _ini.IniReadValue(SECTION, "ClientID") : string.Empty; }
        }

        public bool SupportsIncreasedPasswordComplexity
        {
            get { return IsInstalled && _ini.IniReadValue(SECTION, "IncreasedPasswordComplexity") == "1"; }
        }

        #endregion

        /// <summary>
        /// The version text in the given language, e.g. "ENG".
        /// </summary>
        public string GetVersionString(string language)
        {
            return IsInstalled ? _ini.IniReadValue("Version", language) : string.Empty;
        }

        private const string SECTION = "Accpac";

        private readonly IniFile _ini;
    }
}
