using System;
using TaiRox.AccpacAPI;

namespace XQScheduler
{
    public class LicenseFile
    {
        #region constant declarations
        public const string LICENSE_FILE = "TaiRoxCRM.ini";
        public const string INI_SECTION_LICENSE = "License";
        public const string INI_KEY_LICENSEE = "Licensee";
        public const string INI_KEY_LICENSEKEY = "LicenseKey";
        #endregion

        #region private fields

        private readonly IniFile _iniFile;

        #endregion

        /// <summary>
        /// Delete the license Licensee from the license file.
        /// This should be called before attempting to obtain the Licensee from the server.
        /// </summary>
        public void DeleteLicensee()
        {
            // Only the Licensee key is removed; LicenseKey stays in the file.
            _iniFile.DeleteKey(INI_SECTION_LICENSE, INI_KEY_LICENSEE);
        }

        /// <summary>
        /// Return or set the Licensee to/from the license file
        /// </summary>
        public String Licensee
        {
            get
            {
                // Every read goes to the file; nothing is cached in this object.
                return _iniFile.IniReadValue(INI_SECTION_LICENSE, INI_KEY_LICENSEE);
            }
            set
            {
                // Null is written as an empty value, so the key is kept but blank.
                _iniFile.IniWriteValue(INI_SECTION_LICENSE, INI_KEY_LICENSEE, value ?? string.Empty);
            }
        }


        /// <summary>
        /// Return or set the license key (Licensee) to/from the license file
        /// </summary>
        public String LicenseKey
        {
            get
            {
                return _iniFile.IniReadValue(INI_SECTION_LICENSE, INI_KEY_LICENSEKEY);
            }
            set
            {
                if (value != null)
                {
                    // Dashes are stripped before saving, so "ABCD-1234" is stored and read back as
                    // "ABCD1234".
                    value = value.Replace("-", string.Empty);
                    _iniFile.IniWriteValue(INI_SECTION_LICENSE, INI_KEY_LICENSEKEY, value);
                }
                else
                {
                    // Null blanks the key rather than deleting it.
                    _iniFile.IniWriteValue(INI_SECTION_LICENSE, INI_KEY_LICENSEKEY, string.Empty);
                }
            }
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="sIniFile"></param>
        public LicenseFile(string sIniFile)
        {
            _iniFile = new IniFile(sIniFile);
        }

    }
}
