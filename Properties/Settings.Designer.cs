using System.Configuration;

namespace XQScheduler.Properties
{
    /// <summary>
    /// The project settings: defaults that a new task takes for its Accpac sign-in and e-mail.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        #region Accpac

        [ApplicationScopedSetting]
        [DefaultSettingValue("SAMLTD")]
        public string DEFAULT_ACCPAC_COMPANY_ID
        {
            get { return (string)this["DEFAULT_ACCPAC_COMPANY_ID"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("ADMIN")]
        public string DEFAULT_ACCPAC_USER_ID
        {
            get { return (string)this["DEFAULT_ACCPAC_USER_ID"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("ADMIN")]
        public string DEFAULT_ACCPAC_PASSWORD
        {
            get { return (string)this["DEFAULT_ACCPAC_PASSWORD"]; }
        }

        #endregion

        #region E-mail

        [ApplicationScopedSetting]
        [DefaultSettingValue("")]
        public string DEFAULT_MAIL_TO
        {
            get { return (string)this["DEFAULT_MAIL_TO"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("")]
        public string DEFAULT_MAIL_FROM
        {
            get { return (string)this["DEFAULT_MAIL_FROM"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("localhost")]
        public string DEFAULT_SMTP_SERVER
        {
            get { return (string)this["DEFAULT_SMTP_SERVER"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("25")]
        public int DEFAULT_SMTP_PORT
        {
            get { return (int)this["DEFAULT_SMTP_PORT"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("False")]
        public bool DEFAULT_SMTP_ENABLE_SSL
        {
            get { return (bool)this["DEFAULT_SMTP_ENABLE_SSL"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("")]
        public string DEFAULT_SMTP_ACCOUNT_NAME
        {
            get { return (string)this["DEFAULT_SMTP_ACCOUNT_NAME"]; }
        }

        /// <summary>
        /// Space-separated byte numbers, read by TripleDES.StrToPassword. Empty: no password.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("")]
        public string DEFAULT_SMTP_ENCODED_PASSWORD
        {
            get { return (string)this["DEFAULT_SMTP_ENCODED_PASSWORD"]; }
        }

        #endregion
    }
}
