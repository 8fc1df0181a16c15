using System.Resources;

namespace XQScheduler.Properties
{
    /// <summary>
    /// Strongly typed access to the strings in Resources.resx, looked up in the UI culture.
    /// </summary>
    public class Resources
    {
        private static ResourceManager resourceMan;

        #region Properties

        public static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("XQScheduler.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        #endregion

        #region Strings

        public static string DEFAULT_TASK_NAME
        {
            get { return ResourceManager.GetString("DEFAULT_TASK_NAME"); }
        }

        public static string ERROR_CONNECT_FAILED
        {
            get { return ResourceManager.GetString("ERROR_CONNECT_FAILED"); }
        }

        public static string ERROR_EMAIL_FAILED
        {
            get { return ResourceManager.GetString("ERROR_EMAIL_FAILED"); }
        }

        public static string ERROR_EXCEPTION
        {
            get { return ResourceManager.GetString("ERROR_EXCEPTION"); }
        }

        public static string MAIL_SUBJECT_TASK
        {
            get { return ResourceManager.GetString("MAIL_SUBJECT_TASK"); }
        }

        public static string MAIL_SUBJECT_DATETIME
        {
            get { return ResourceManager.GetString("MAIL_SUBJECT_DATETIME"); }
        }

        public static string MAIL_SUBJECT_STATUS
        {
            get { return ResourceManager.GetString("MAIL_SUBJECT_STATUS"); }
        }

        public static string MSG_PROTECT_THE_INNOCENT
        {
            get { return ResourceManager.GetString("MSG_PROTECT_THE_INNOCENT"); }
        }

        public static string MSG_TITLE_ERROR
        {
            get { return ResourceManager.GetString("MSG_TITLE_ERROR"); }
        }

        public static string MSG_TITLE_INFORMATION
        {
            get { return ResourceManager.GetString("MSG_TITLE_INFORMATION"); }
        }

        public static string STATUS_FAIL
        {
            get { return ResourceManager.GetString("STATUS_FAIL"); }
        }

        public static string STATUS_WARNING
        {
            get { return ResourceManager.GetString("STATUS_WARNING"); }
        }

        public static string TEST_EMAIL_BODY
        {
            get { return ResourceManager.GetString("TEST_EMAIL_BODY"); }
        }

        public static string URL_PRODUCT
        {
            get { return ResourceManager.GetString("URL_PRODUCT"); }
        }

        public static string URL_TAIROX
        {
            get { return ResourceManager.GetString("URL_TAIROX"); }
        }

        #endregion
    }
}
