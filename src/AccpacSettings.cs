/*
 * Holds the connection settings (company id and name, user id, password) that XmlSerializer reads
 * and writes under an ACCPAC root element, and tracks whether any of them changed. Each setter
 * compares the old and new value and calls SetChanged, which can only raise Changed; nothing here
 * lowers it, so a caller resets Changed itself after saving. The password is kept and serialised
 * only as the byte array from TripleDES.Encrypt, and ClearPassword converts it to and from text.
 */
using System;
using System.Xml.Serialization;
using System.Reflection;

namespace XQScheduler
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    [XmlRoot(ElementName = "ACCPAC")]
    public class AccpacSettings
    {
        /// <summary>
        /// Every field starts null, so each assignment here takes the null branch of its setter,
        /// and a new instance already has Changed set to true; XmlSerializer runs the same setters
        /// when it reads a document.
        /// </summary>
        public AccpacSettings()
        {
            CompanyId       = XQScheduler.Properties.Settings.Default.DEFAULT_ACCPAC_COMPANY_ID;
            CompanyName     = String.Empty;
            Userid          = XQScheduler.Properties.Settings.Default.DEFAULT_ACCPAC_USER_ID;
            ClearPassword   = XQScheduler.Properties.Settings.Default.DEFAULT_ACCPAC_PASSWORD;
        }

        [XmlElement(ElementName="COMPANYID")]
        public String CompanyId
        {
            get { return _companyId; }
            set
            {
                // String.Equals with a null argument returns false, so clearing a value that was
                // set counts as a change.
                if (_companyId != null)
                    SetChanged(!_companyId.Equals(value));
                else
                    SetChanged(true);

                _companyId = value;
            }
        }

        [XmlElement(ElementName="COMPANYNAME")]
        public String CompanyName
        {
            get { return _companyname; }
            set
            {
                if (_companyname != null)
                    SetChanged(!_companyname.Equals(value));
                else
                    SetChanged(true);

                _companyname = value;
            }
        }

        [XmlElement(ElementName="USERID")]
        public String Userid
        {
            get { return _userid; }
            set
            {
                if (_userid != null)
                    SetChanged(!_userid.Equals(value));
                else
                    SetChanged(true);

                _userid = value;
            }
        }

        [XmlElement(ElementName="PASSWORD")]
        public byte[] Password
        {
            get { return _password; }
            set
            {
                // Compares the results of TripleDES.Decrypt on the old and new bytes, not the
                // bytes themselves; if either side is null, the change is recorded.
                if (_password != null && value != null)
                    SetChanged(!TripleDES.Decrypt(_password).Equals(TripleDES.Decrypt(value)));
                else
                    SetChanged(true);

                _password = value;
            }
        }

        [XmlIgnore]
        public String ClearPassword
        {
            get { return (Password == null) ? String.Empty : TripleDES.Decrypt(Password); }
            set { Password = TripleDES.Encrypt(value); }
        }

        [XmlIgnore]
        public Boolean Changed { get; set; }

        private void SetChanged(Boolean bChanged)
        {
            if (!bChanged) return;
            Changed = true;
        }

        private String _companyId;
        private String _companyname;
        private String _userid;
        private byte[] _password;
    }
}
