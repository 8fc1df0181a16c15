/*
 * Holds the scheduler's saved job settings and the helpers around them. Settings is the XML root
 * that carries the job's on/off switches and owns an AccpacSettings and an EmailSettings child.
 * Every setter feeds a change flag, and the parent's Changed flag both reports and clears the
 * children's flags. EmailSettings keeps the SMTP password only in encrypted form and passes it
 * through TripleDES whenever it is read, written or compared. Its Send method builds and sends a
 * Chilkat message from those values and reports failures through Logging instead of throwing.
 * Helper supplies path joining, stopwatch formatting and assembly metadata such as the build date.
 */
namespace XQScheduler
{
    using System;
    using System.IO;
    using System.Reflection;
    using System.Reflection.Emit;
    using System.Text;
    using System.Xml;
    using System.Xml.Serialization;
    using System.Collections.Generic;
    using System.Linq;
    using System.Security.Cryptography;

    /// <summary>
    /// Stateless utilities; each assembly property reads the executing assembly's attributes again
    /// every time it is called.
    /// </summary>
    static class Helper
    {
        /// <summary>
        /// Joins path parts left to right after trimming each one, using Path.Combine for every
        /// part after the first; a null part makes Trim throw.
        /// </summary>
        public static string AppendPath(params string[] elements)
        {
            // Example: (" C:\\data ", "logs ") trims to "C:\\data" and "logs" and gives
            // "C:\\data\\logs". While the accumulator is still empty the element itself is taken,
            // so a leading part that trims to empty is skipped.
            return elements
                .Select(t => t.Trim())
                .Aggregate(string.Empty, (current, element) => (current != string.Empty) ? Path.Combine(current, element) : element);
        }

        /// <summary>
        /// Formats hours, minutes, seconds and milliseconds with fixed widths; 1 h 2 min 5.5 s
        /// gives "01:02:05.500".
        /// </summary>
        public static string ElapsedTime(System.Diagnostics.Stopwatch stopWatch)
        {
            return string.Format("{0:00}:{1:00}:{2:00}.{3:000}", stopWatch.Elapsed.Hours, stopWatch.Elapsed.Minutes, 
                stopWatch.Elapsed.Seconds, stopWatch.Elapsed.Milliseconds);
        }

        public static string AssemblyTitle
        {
            get
            {
                object[] attributes = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyTitleAttribute), false);
                // The title attribute is used only when present and non-empty; otherwise control
                // falls through to the file-name fallback below.
                if (attributes.Length > 0)
                {
                    AssemblyTitleAttribute titleAttribute = (AssemblyTitleAttribute)attributes[0];
                    if (titleAttribute.Title != "")
                    {
                        return titleAttribute.Title;
                    }
                }
                // CodeBase is a location string for the assembly; its last segment without the
                // extension serves as the title.
                return System.IO.Path.GetFileNameWithoutExtension(System.Reflection.Assembly.GetExecutingAssembly().CodeBase);
            }
        }

        public static string AssemblyProduct
        {
            get
            {
                object[] attributes = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyProductAttribute), false);
                // A missing attribute yields an empty string, never null, so callers can
                // concatenate the result directly.
                if (attributes.Length == 0)
                {
                    return "";
                }
                return ((System.Reflection.AssemblyProductAttribute)attributes[0]).Product;
            }
        }

        public static string AssemblyVersion
        {
            get
            {
                return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
        }

        public static string AssemblyCopyright
        {
            get
            {
                object[] attributes = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyCopyrightAttribute), false);
                if (attributes.Length == 0)
                {
                    return "";
                }
                return ((System.Reflection.AssemblyCopyrightAttribute)attributes[0]).Copyright;
            }
        }

        public static string BuildNumber
        {
            get
            {
                // In the custom format below, "/" is replaced by the current culture's date
                // separator, so the text varies with culture.
                Version version = new Version(AssemblyVersion);
                return $"Build {version.Build} created on {BuildDate:yyyy/MM/dd}";
            }

        }

        public static DateTime BuildDate
        {
            get
            {
                // The build part of the version counts days after the base date, and the revision
                // counts two-second steps after midnight.
                Version version = new Version(AssemblyVersion);
                DateTime baseDate = new DateTime(2000, 1, 1);
                // TimeSpan(days, hours, minutes, seconds): a revision of 1800 adds 3600 seconds,
                // which is one hour past midnight of the build day.
                TimeSpan ts = new TimeSpan(version.Build, 0, 0, version.Revision * 2);
                return baseDate + ts;
            }
        }
    }

    /// <summary>
    /// Encrypts and decrypts short strings with the fixed Key and Iv below and the provider's
    /// default mode and padding. Encrypt and Decrypt must share all three, or stored passwords no
    /// longer decrypt.
    /// </summary>
    public static class TripleDES
    {
        // Placeholder key material; replace with the deployment's own values.
        private static readonly byte[] Key =
            {
                0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23
            };

        /// <summary>
        /// Triple DES works on 8-byte blocks, so the IV must be 8 bytes long; the 24-byte key above
        /// is the three-key size.
        /// </summary>
        private static readonly byte[] Iv = { 0, 1, 2, 3, 4, 5, 6, 7 };

        public static byte[] Encrypt(string plainText)
        {
            // First we need to turn the input string into a byte array.
            UTF8Encoding textConverter = new UTF8Encoding();
            // A null plainText makes GetBytes throw, and nothing here catches it.
            byte[] plainTextBytes = textConverter.GetBytes(plainText);

            // Create a encryptor from the existing Key Bytes to encrypt pdata: 
            ICryptoTransform desencrypt = new TripleDESCryptoServiceProvider().CreateEncryptor(Key, Iv);

            // create stream to encrypted memory... not to a file...
            MemoryStream msEncrypt = new MemoryStream();

            // Define cryptographic stream (always use Write mode for encryption).
            CryptoStream csEncrypt = new CryptoStream(msEncrypt,
                desencrypt, CryptoStreamMode.Write);

            // Using cStream (object) write Encyrpted data to memStream...
            // Start the encryption process...
            csEncrypt.Write(plainTextBytes, 0, plainTextBytes.Length);
            // FlushFinalBlock pads and writes the last block; without it the final block never
            // reaches the memory stream. With padding, 5 input bytes give 8 output bytes and 8
            // input bytes give 16.
            csEncrypt.FlushFinalBlock();

            // The stream must be rewound after writing, or Read would start at the end and copy
            // nothing.
            msEncrypt.Position = 0;
            byte[] result = new byte[msEncrypt.Length];
            msEncrypt.Read(result, 0, (int)msEncrypt.Length);

            // Close the streams.
            csEncrypt.Close();
            return result;
        }

        /// <summary>
        /// Reverses Encrypt. The bytes are decrypted with the same key and IV, then the plaintext
        /// is decoded as UTF-8.
        /// </summary>
        public static string Decrypt(byte[] inputInBytes)
        {
            try
            {
                // Create a decryptor from the existing Key Bytes
                // to decrypt the pdata: 
                ICryptoTransform desdecrypt = new TripleDESCryptoServiceProvider().CreateDecryptor(Key, Iv);

                // create stream to encrypted memory... not to a file...
                MemoryStream msDecrypt = new MemoryStream();

                // Define cryptographic stream (always use Write mode for encryption).
                CryptoStream csDecrypt = new CryptoStream(msDecrypt,
                    desdecrypt, CryptoStreamMode.Write);

                // Using cStream (object) write Encyrpted data to memStream...
                // Start the decryption process...
                csDecrypt.Write(inputInBytes, 0, inputInBytes.Length);
                // The padding check happens here, so bytes from another key or a truncated array
                // usually throw at this point and land in the catch below.
                csDecrypt.FlushFinalBlock();

                msDecrypt.Position = 0;
                byte[] result = new byte[msDecrypt.Length];
                msDecrypt.Read(result, 0, (int)msDecrypt.Length);

                // Close the streams.
                csDecrypt.Close();

                // Create a new instance of the UTF8Encoding object 
                // to convert the resulting byte array to a string:
                UTF8Encoding textConverter = new UTF8Encoding();
                return textConverter.GetString(result);
            }
            catch
            {
                // Every failure returns an empty string, so callers cannot tell a failed
                // decryption from an encrypted empty password.
                return string.Empty;
            }
        }

        /// <summary>
        /// Turns a whitespace-separated list of decimal numbers into bytes; "12 7  200" gives {12,
        /// 7, 200}.
        /// </summary>
        public static byte[] StrToPassword(string str)
        {
            // Split() with no arguments splits on any whitespace, so runs of spaces leave empty
            // entries that the check below skips.
            string[] strArray = str.Split();
            List<byte> raw = new List<byte>();
            foreach (string comp in strArray)
            {
                if (!string.IsNullOrEmpty(comp))
                {
                    // Non-numeric text throws FormatException, and values outside 0..255 throw
                    // OverflowException in ToByte.
                    raw.Add(Convert.ToByte(Convert.ToInt64(comp)));
                }
            }
            return raw.ToArray();
        }
    }

    /// <summary>
    /// Root of the settings XML. Each serialized property is a backing field whose setter records
    /// whether the value changed, and Changed also covers the Accpac and Email children.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    [XmlRoot(ElementName = "SETTINGS")]
    public class Settings
    {
        /// <summary>
        /// Every assignment below goes through a tracking setter and marks the object changed, so
        /// Changed = false must come last. It must also follow the creation of Accpac and Email so
        /// that their flags are cleared as well.
        /// </summary>
        public Settings()
        {
            JobName = Properties.Resources.DEFAULT_TASK_NAME;
            ProcessOPRs = false;
            ProcessCustomerOPRs = false;
            ProcessNationalAccountOPRs = false;
            ProcessPDAs = false;
            UpdateOIs = false;
            CloseDisputedInvoices = false;
            CloseTrackedInvoices = false;
            ClosePromisedPayments = false;
            SendInvoices = false;
            SendStatements = false;
            Accpac = new AccpacSettings();
            Email = new EmailSettings();
            Changed = false;
        }

        #region Properties
        private string _jobName;
        [XmlElement("JOBNAME")]
        public string JobName
        {
            get { return _jobName; }

            set
            {
                // A null previous value counts as a change whatever is assigned; otherwise the
                // strings are compared by value.
                if (_jobName != null)
                {
                    SetChanged(_jobName != value);
                }
                else
                {
                    SetChanged(true);
                }
                _jobName = value;
            }
        }

        private bool _processOPRs;
        [XmlElement("PROCESSOPRS")]
        public bool ProcessOPRs
        {
            get { return _processOPRs; }
            // The flag is only ever raised here; assigning the current value leaves Changed as it
            // was and never clears it.
            set { SetChanged(_processOPRs != value); _processOPRs = value; }
        }

        private bool _processCustomerOPRs;
        [XmlElement("PROCESSCUSTOPRS")]
        public bool ProcessCustomerOPRs
        {
            get { return _processCustomerOPRs; }
            set { SetChanged(_processCustomerOPRs != value); _processCustomerOPRs = value; }
        }

        private bool _processNationalAccountOPRs;
        [XmlElement("PROCESSNATACCTOPRS")]
        public bool ProcessNationalAccountOPRs
        {
            get { return _processNationalAccountOPRs; }
            set { SetChanged(_processNationalAccountOPRs != value); _processNationalAccountOPRs = value; }
        }

        private bool _processPDAs;
        [XmlElement("PROCESSPDAS")]
        public bool ProcessPDAs
        {
            get { return _processPDAs; }
            set { SetChanged(_processPDAs != value); _processPDAs = value; }
        }

        private bool _updateOIs;
        [XmlElement("UPDATEOIS")]
        public bool UpdateOIs
        {
            get { return _updateOIs; }
            set { SetChanged(_updateOIs != value); _updateOIs = value; }
        }

        private bool _closeDisputedInvoices;
        [XmlElement("CLOSEDISPUTEDINVOICES")]
        public bool CloseDisputedInvoices
        {
            get { return _closeDisputedInvoices; }
            set { SetChanged(_closeDisputedInvoices != value); _closeDisputedInvoices = value; }
        }

        private bool _closeTrackedInvoices;
        [XmlElement("CLOSETRACKEDINVOICES")]
        public bool CloseTrackedInvoices
        {
            get { return _closeTrackedInvoices; }
            set { SetChanged(_closeTrackedInvoices != value); _closeTrackedInvoices = value; }
        }

        private bool _closePromisedPayments;
        [XmlElement("CLOSEPROMISEDPAYMENTS")]
        public bool ClosePromisedPayments
        {
            get { return _closePromisedPayments; }
            set { SetChanged(_closePromisedPayments != value); _closePromisedPayments = value; }
        }

        private bool _sendInvoices;
        [XmlElement("SENDINVOICES")]
        public bool SendInvoices
        {
            get { return _sendInvoices; }
            set { SetChanged(_sendInvoices != value); _sendInvoices = value; }
        }

        private bool _sendStatements;
        [XmlElement("SENDSTATEMENTS")]
        public bool SendStatements
        {
            get { return _sendStatements; }
            set { SetChanged(_sendStatements != value); _sendStatements = value; }
        }

        private bool _checkDataIntegrity;
        /// <summary>
        /// Not assigned in the constructor, so this and the form flags below start at false.
        /// </summary>
        [XmlElement("CHECKDATAINTEGRITY")]
        public bool CheckDataIntegrity
        {
            get { return _checkDataIntegrity; }
            set { SetChanged(_checkDataIntegrity != value); _checkDataIntegrity = value; }
        }

        private bool _fixMinorErrors;
        [XmlElement("FIXMINORERRORS")]
        public bool FixMinorErrors
        {
            get { return _fixMinorErrors; }
            set { SetChanged(_fixMinorErrors != value); _fixMinorErrors = value; }
        }

        private bool _sendFormARIN;
        [XmlElement("SENDFORMARIN")]
        public bool SendFormARIN
        {
            get { return _sendFormARIN; }
            set { SetChanged(_sendFormARIN != value); _sendFormARIN = value; }
        }

        private bool _sendFormOEIN;
        [XmlElement("SENDFORMOEIN")]
        public bool SendFormOEIN
        {
            get { return _sendFormOEIN; }
            set { SetChanged(_sendFormOEIN != value); _sendFormOEIN = value; }
        }

        private bool _sendFormOECR;
        [XmlElement("SENDFORMOECR")]
        public bool SendFormOECR
        {
            get { return _sendFormOECR; }
            set { SetChanged(_sendFormOECR != value); _sendFormOECR = value; }
        }

        private bool _sendFormVMIN;
        [XmlElement("SENDFORMVMIN")]
        public bool SendFormVMIN
        {
            get { return _sendFormVMIN; }
            set { SetChanged(_sendFormVMIN != value); _sendFormVMIN = value; }
        }

        private bool _sendFormVMCR;
        [XmlElement("SENDFORMVMCR")]
        public bool SendFormVMCR
        {
            get { return _sendFormVMCR; }
            set { SetChanged(_sendFormVMCR != value); _sendFormVMCR = value; }
        }

        private Logging.LogLevel _loglevel;
        /// <summary>
        /// Not assigned in the constructor, so it starts at the enum's default value.
        /// </summary>
        [XmlElement("LOGLEVEL")]
        public Logging.LogLevel Loglevel
        {
            get { return _loglevel; }
            set { SetChanged(_loglevel != value); _loglevel = value; }
        }

        private AccpacSettings _accpac;
        [XmlElement("ACCPAC")]
        public AccpacSettings Accpac
        {
            get { return _accpac; }
            set
            {
                // The old and new values are compared with !=, so assigning a different
                // AccpacSettings instance counts as a change unless that type overloads the
                // operator.
                if (_accpac != null)
                {
                    SetChanged(value != _accpac);
                }
                else
                {
                    // Unlike Email below, any assignment over a null Accpac marks a change, even
                    // assigning null.
                    SetChanged(true);
                }
                _accpac = value;
            }
        }

        private EmailSettings _email;
        [XmlElement("EMAIL")]
        public EmailSettings Email
        {
            get { return _email; }
            set
            {
                if (_email != null)
                {
                    SetChanged(value != _email);
                }
                else
                {
                    // Assigning null over null is not a change here; any other value is.
                    SetChanged(value != null);
                }
                _email = value;
            }
        }

        private bool _changed;
        [XmlIgnore]
        public bool Changed
        {
            // The object counts as changed when its own flag or either child's flag is set; a null
            // child simply adds nothing.
            get
            {
                if (_changed)
                {
                    return true;
                }
                if ((Accpac != null) && Accpac.Changed)
                {
                    return true;
                }
                if ((Email != null) && Email.Changed)
                {
                    return true;
                }
                return false;
            }

            set
            {
                // Clearing cascades to both children, but setting true only raises this object's
                // own flag.
                if (!value)
                {
                    if (Accpac != null)
                    {
                        Accpac.Changed = false;
                    }
                    if (Email != null)
                    {
                        Email.Changed = false;
                    }
                }
                _changed = value;
            }
        }
        #endregion

        #region StaticProperties

        /// <summary>
        /// Builds a "Logs" folder under the path given by CommonApplicationData for the
        /// application's company and product names, creating it when absent.
        /// </summary>
        public static string ApplicationLogFolder
        {
            get
            {
                try
                {
                    CommonApplicationData appData = new CommonApplicationData(
                        System.Windows.Forms.Application.CompanyName,
                        System.Windows.Forms.Application.ProductName);

                    string strLogFolder = System.IO.Path.Combine(appData.ApplicationFolderPath, "Logs");
                    if (!System.IO.Directory.Exists(strLogFolder))
                    {
                        System.IO.Directory.CreateDirectory(strLogFolder);
                    }
                    return strLogFolder;
                }
                catch (Exception)
                {
                    // Any failure yields an empty string, so EmailLogFile then becomes the
                    // relative "EMAIL.log", because Path.Combine("", "EMAIL.log") returns
                    // "EMAIL.log".
                    return string.Empty;
                }
            }
        }

        #endregion

        #region Helper Functions

        /// <summary>
        /// Raises the flag only; clearing is done solely through the Changed setter.
        /// </summary>
        private void SetChanged(bool bChanged)
        {
            if (bChanged)
            {
                Changed = true;
            }
            return;
        }
        #endregion
    }

    /// <summary>
    /// SMTP settings and sending for notification mail. Values serialize to XML with change
    /// tracking like Settings, while Body and Attachments are per-send data kept out of both.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    [XmlRoot(ElementName = "EMAIL")]
    public class EmailSettings
    {
        /// <summary>
        /// Maps Chilkat's SmtpFailReason keywords to readable text for failure messages; lookups
        /// ignore case.
        /// </summary>
        private static readonly Dictionary<string, string> SmtpFailReasonDictionary = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase)
            {
               {"Success","The method call was successful."},
               {"Failed","A general failure not covered by any of the other possible keywords."},
               {"NoValidRecipients","The SMTP server rejected all receipients."},
               {"NoRecipients","The app failed to provide any recipients (TO, CC, or BCC)."},
               {"SomeBadRecipients","The AllOrNone property is true, and some recipients were rejected by the SMTP server."},
               {"Aborted","The application aborted the method."},
               {"NoFrom","The failed to provide a FROM address."},
               {"FromFailure","The SMTP replied with an error in response to the 'MAIL FROM' command."},
               {"NoCredentials","The application did not provide the required credentials, such as username or password."},
               {"AuthFailure","The login (authentication) failed."},
               {"DataFailure","The SMTP replied with an error in response to the 'DATA' command."},
               {"NoSmtpHostname","The application failed to provide an SMTP hostname or IP address."},
               {"StartTlsFailed","Failed to convert the TCP connection to TLS via STARTTLS."},
               {"ConnectFailed","Unable to establish a TCP or TLS connection to the SMTP server."},
               {"GreetingError","The SMTP server immediately responded with an error status in the initial greeting."},
               {"ConnectionLost","The connection to the SMTP server was lost at some point during the method call."},
               {"Timeout","A timeout occurred when reading or writing the socket connection."},
               {"RenderFailed","A failure occurred when rendering the email. (Rendering the email for sending includes tasks such as signing or encrypting.)"},
               {"NotUnlocked","The UnlockComponent method was not previously called on at least one instance of the mailman object."},
               {"InternalFailure","An internal failure that should be reported to Chilkat support."},
            };

        public EmailSettings()
        {
            InitializeClass();
        }

        #region Initialization
        /// <summary>
        /// Loads defaults from the application settings, then clears the change flag that these
        /// assignments raised.
        /// </summary>
        void InitializeClass()
        {
            #region Email Defaults
            Notification = false;
            To = Properties.Settings.Default.DEFAULT_MAIL_TO;
            From = Properties.Settings.Default.DEFAULT_MAIL_FROM;
            ServerName = Properties.Settings.Default.DEFAULT_SMTP_SERVER;
            ServerPort = Properties.Settings.Default.DEFAULT_SMTP_PORT;
            Subject = DefaultMailSubject;
            Body = string.Empty;
            EnableSsl = Properties.Settings.Default.DEFAULT_SMTP_ENABLE_SSL;
            Account = Properties.Settings.Default.DEFAULT_SMTP_ACCOUNT_NAME;
            // The stored default is already the encrypted byte form, written as space-separated
            // decimal numbers, so it is parsed rather than encrypted.
            Password = TripleDES.StrToPassword(Properties.Settings.Default.DEFAULT_SMTP_ENCODED_PASSWORD);
            Attachments = new List<string>();
            Changed = false;
            #endregion
        }
        #endregion

        #region Properties

        private bool _notification;
        [XmlElement("NOTIFICATION")]
        public bool Notification
        {
            get { return _notification; }
            set { SetChanged(_notification != value); _notification = value; }
        }

        private string _serverName;
        [XmlElement("SERVERNAME")]
        public string ServerName
        {
            get { return _serverName; }
            set
            {
                // Same rule as Settings.JobName: a null previous value always counts as a change.
                if (_serverName != null)
                {
                    SetChanged(_serverName != value);
                }
                else
                {
                    SetChanged(true);
                }
                _serverName = value;
            }
        }

        private int _serverPort;
        [XmlElement("SERVERPORT")]
        public int ServerPort
        {
            get { return _serverPort; }
            // Plain value comparison; the port is not range-checked here.
            set { SetChanged(_serverPort != value); _serverPort = value; }
        }

        private bool _enableSsl;
        [XmlElement("ENABLESSL")]
        public bool EnableSsl
        {
            get { return _enableSsl; }
            set { SetChanged(_enableSsl != value); _enableSsl = value; }
        }

        private string _account;
        [XmlElement("ACCOUNT")]
        public string Account
        {
            get { return _account; }
            set
            {
                if (_account != null)
                {
                    SetChanged(_account != value);
                }
                else
                {
                    SetChanged(true);
                }
                _account = value;
            }
        }

        private byte[] _password;
        /// <summary>
        /// Holds the encrypted bytes, which XmlSerializer writes as base64 text.
        /// </summary>
        [XmlElement("PASSWORD")]
        public byte[] Password
        {
            get { return _password; }
            set
            {
                // When both are present, the decrypted texts are compared rather than the byte
                // arrays. Two values that both fail to decrypt compare equal as empty strings; if
                // either side is null, the assignment counts as a change.
                if ((_password != null) && (value != null))
                {
                    SetChanged(!TripleDES.Decrypt(_password).Equals(TripleDES.Decrypt(value)));
                }
                else
                {
                    SetChanged(true);
                }
                _password = value;
            }
        }

        private string _to;
        [XmlElement("TO")]
        public string To
        {
            get { return _to; }
            set
            {
                if (_to != null)
                {
                    SetChanged(_to != value);
                }
                else
                {
                    SetChanged(true);
                }
                _to = value;
            }
        }

        private string _from;
        [XmlElement("FROM")]
        public string From
        {
            get { return _from; }
            set
            {
                if (_from != null)
                {
                    SetChanged(_from != value);
                }
                else
                {
                    SetChanged(true);
                }
                _from = value;
            }
        }

        /// <summary>
        /// Plaintext view of Password that is never serialized. A null Password reads as an empty
        /// string, and a failed decryption also reads as empty.
        /// </summary>
        [XmlIgnore]
        public string ClearPassword
        {
            get
            {
                if (Password == null)
                {
                    return string.Empty;
                }
                return TripleDES.Decrypt(Password);
            }
            set
            {
                // Encrypts on every assignment, so a null value throws from Encrypt. The change
                // check then runs inside the Password setter.
                Password = TripleDES.Encrypt(value);
            }
        }

        private string _subject;
        [XmlElement("SUBJECT")]
        public string Subject
        {
            get { return _subject; }
            set
            {
                if (_subject != null)
                {
                    SetChanged(_subject != value);
                }
                else
                {
                    SetChanged(true);
                }
                _subject = value;
            }
        }

        /// <summary>
        /// Not serialized and not change-tracked; Send builds its own body and does not read this
        /// property.
        /// </summary>
        [XmlIgnore]
        public string Body { get; set; }

        /// <summary>
        /// Not serialized; files listed here are attached only to regular, non-test sends.
        /// </summary>
        [XmlIgnore]
        public List<string> Attachments { get; set; }

        /// <summary>
        /// Debug log that Chilkat writes during test sends; it lives under ApplicationLogFolder.
        /// </summary>
        public static string EmailLogFile
        {
            get { return System.IO.Path.Combine(Settings.ApplicationLogFolder, "EMAIL.log"); }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Sends one message and returns true on success. Errors are reported through the log and
        /// the event log, never thrown. bSucceededInsecure is true only when a test send worked
        /// after falling back to no encryption. The subject comes from emailSubject, not from the
        /// Subject property.
        /// </summary>
        public bool Send(Logging log, bool bTestEmail, out bool bSucceededInsecure, string emailSubject)
        {
            // The nesting level is saved before anything can throw, so the finally block can
            // restore it on every exit path.
            int startingNestingPosition = log.Nesting;
            bSucceededInsecure = false;

            try
            {
                log.Nesting++;
                using (Chilkat.MailMan mailMan = new Chilkat.MailMan())
                {
                    #region Email Server Information
                    // Test sends start a fresh verbose debug log; if the old file can't be
                    // deleted, the new output goes to the same path.
                    if (bTestEmail)
                    {
                        if (System.IO.File.Exists(EmailLogFile))
                        {
                            try
                            {
                                System.IO.File.Delete(EmailLogFile);
                            }
                            catch
                            {
                                // Ignore Error
                            }
                        }
                        mailMan.DebugLogFilePath = EmailLogFile;
                        mailMan.VerboseLogging = true;
                    }

                    mailMan.SmtpHost = ServerName;
                    mailMan.SmtpPort = ServerPort;
                    mailMan.StartTLS = EnableSsl;
                    mailMan.SmtpUsername = Account;
                    // Chilkat receives the decrypted password; an undecryptable Password sends an
                    // empty string.
                    mailMan.SmtpPassword = ClearPassword;

                    Chilkat.Email mail = new Chilkat.Email
                    {
                        From = From
                    };

                    foreach (string address in To.Split(new[] { ' ', ',', ';' }))
                    {
                        if (address.Trim() != string.Empty)
                        {
                            // The trimmed address also serves as the display name.
                            mail.AddTo(address.Trim(), address.Trim());
                        }
                    }

                    #endregion

                    mail.Subject = emailSubject ?? String.Empty;
                    // Regular sends mail the current log contents; test sends use a fixed resource
                    // text naming the product.
                    mail.Body = !bTestEmail
                        ? log.LogFileContents
                        : string.Format(Properties.Resources.TEST_EMAIL_BODY, System.Windows.Forms.Application.ProductName);

                    // Only include attachments on regular emails
                    if (!bTestEmail && (Attachments != null))
                    {
                        foreach (string attachment in Attachments)
                        {
                            mail.AddFileAttachment(attachment);
                        }
                    }

                    if (mailMan.SendEmail(mail))
                    {
                        return true;
                    }

                    // Try again without encryption, if test email and no account would sign in
                    // in clear text
                    if (bTestEmail)
                    {
                        // The retry happens only for test sends that used TLS or SSL and have no
                        // username, so no credentials ever travel unencrypted.
                        if ((mailMan.StartTLS || mailMan.SmtpSsl) && string.IsNullOrEmpty(mailMan.SmtpUsername))
                        {
                            // AutoFix is turned off before StartTLS and SmtpSsl are cleared, so
                            // that Chilkat's own adjustment of these settings does not undo the
                            // change.
                            mailMan.AutoFix = false;
                            mailMan.StartTLS = false;
                            mailMan.SmtpSsl = false;
                            if (mailMan.SendEmail(mail))
                            {
                                bSucceededInsecure = true;
                                return true;
                            }
                        }
                    }

                    string message = string.Format(Properties.Resources.ERROR_EMAIL_FAILED, To);
                    // Adds the readable description when Chilkat's reason keyword is known;
                    // otherwise only the raw keyword is shown.
                    if (SmtpFailReasonDictionary.ContainsKey(mailMan.SmtpFailReason))
                    {
                        message += $" Error={mailMan.SmtpFailReason}. {SmtpFailReasonDictionary[mailMan.SmtpFailReason]}";
                    }
                    else
                    {
                        message += $" Error={mailMan.SmtpFailReason}.";
                    }

                    // Regular sends log a warning, and also write to the Windows event log when
                    // not running interactively. Test sends only show the message on screen.
                    if (!bTestEmail)
                    {
                        // Not throwing an exception when the program is run from a scheduled task - causes problems for Microsoft Task Scheduler
                        if (!Logging.Interactive)
                        {
                            Logging.WriteToEventLog(message,
                                System.Diagnostics.EventLogEntryType.Warning);
                        }
                        log.Append(message, System.Diagnostics.EventLogEntryType.Warning);
                    }
                    else
                    {
                        log.Screen(message);
                    }

                    return false;
                }
            }
            catch (Exception ex)
            {
                string message = string.Format(Properties.Resources.ERROR_EMAIL_FAILED, To) +
                                 " Error=" + ex.Message;
                if (!bTestEmail)
                {
                    // Not throwing an exception when the program is run from a scheduled task - causes problems for Microsoft Task Scheduler
                    if (!Logging.Interactive)
                    {
                        Logging.WriteToEventLog(message,
                            System.Diagnostics.EventLogEntryType.Warning);
                    }
                    // In the catch path, only the exception text goes to the job log, while the
                    // event log and the screen get the full message naming the recipients.
                    log.Append(ex.Message, System.Diagnostics.EventLogEntryType.Warning);
                }
                else
                {
                    log.Screen(message);
                }

                return false;
            }
            finally
            {
                // Restores the nesting saved on entry, whatever path left the try block.
                log.Nesting = startingNestingPosition;
            }
        }
        #endregion

        #region Helper Functions
        /// <summary>
        /// Three resource strings joined by single spaces; used as the initial Subject.
        /// </summary>
        private string DefaultMailSubject =>
            $"{Properties.Resources.MAIL_SUBJECT_TASK} {Properties.Resources.MAIL_SUBJECT_DATETIME} {Properties.Resources.MAIL_SUBJECT_STATUS}";

        /// <summary>
        /// Plain flag raised by the tracking setters; Settings clears it when its own Changed is
        /// set to false.
        /// </summary>
        [XmlIgnore]
        public bool Changed { get; set; }

        /// <summary>
        /// Raises the flag only; clearing means assigning Changed directly.
        /// </summary>
        private void SetChanged(bool bChanged)
        {
            if (bChanged)
            {
                Changed = true;
            }
            return;
        }
        #endregion
    }
}
