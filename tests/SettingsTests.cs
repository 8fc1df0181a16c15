/*
 * Tests the task Settings class: its XML form, its change tracking across the task and its Accpac
 * and Email parts, and the defaults a new task takes from the project settings. The XML test fills
 * every flag, then serializes, reads back and serializes again, so any property that does not
 * survive the round trip makes the two strings differ.
 */
using System.IO;
using System.Xml.Serialization;
using Xunit;

namespace XQScheduler.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void TaskIsSavedAndLoadedAsXmlWithPasswordsOnlyEncrypted()
        {
            // Every flag is set to true, so each must be written and read back for the two
            // serializations to match.
            Settings task = new Settings
            {
                JobName = "Nightly", ProcessOPRs = true, ProcessCustomerOPRs = true, ProcessNationalAccountOPRs = true, ProcessPDAs = true,
                UpdateOIs = true, CloseDisputedInvoices = true, CloseTrackedInvoices = true, ClosePromisedPayments = true, SendInvoices = true,
                SendStatements = true, CheckDataIntegrity = true, FixMinorErrors = true, SendFormARIN = true, SendFormOEIN = true,
                SendFormOECR = true, SendFormVMIN = true, SendFormVMCR = true, Loglevel = Logging.LogLevel.Summary,
            };
            task.Accpac = new AccpacSettings { CompanyId = "OTHER", CompanyName = "Other Inc.", Userid = "CLERK", ClearPassword = "Accpac-Secret" };
            task.Email = new EmailSettings
            {
                Notification = true, ServerName = "mail.example.com", ServerPort = 587, EnableSsl = true, Account = "xq",
                ClearPassword = "Smtp-Secret", To = "a@example.com", From = "xq@example.com", Subject = "Run",
            };

            XmlSerializer serializer = new XmlSerializer(typeof(Settings));
            StringWriter xml = new StringWriter();
            serializer.Serialize(xml, task);
            // The root element is named SETTINGS in upper case.
            Assert.Contains("<SETTINGS", xml.ToString());
            // Neither clear password appears in the XML, yet both come back after loading, so only
            // an encrypted form is stored.
            Assert.DoesNotContain("Secret", xml.ToString());

            Settings loaded = (Settings)serializer.Deserialize(new StringReader(xml.ToString()));
            StringWriter again = new StringWriter();
            serializer.Serialize(again, loaded);
            // Equal output from the original and the reloaded task shows that saving and loading
            // are stable.
            Assert.Equal(xml.ToString(), again.ToString());
            Assert.Equal(Logging.LogLevel.Summary, loaded.Loglevel);
            Assert.Equal("Accpac-Secret", loaded.Accpac.ClearPassword);
            Assert.Equal("Smtp-Secret", loaded.Email.ClearPassword);
            Assert.Equal(587, loaded.Email.ServerPort);
            Assert.True(loaded.SendFormVMCR);
        }

        [Fact]
        public void ChangesAreTrackedAcrossTheTaskAndItsParts()
        {
            Settings task = new Settings();
            Assert.False(task.Changed);
            // Assigning a property its current value does not mark the task as changed; only a
            // real difference does.
            task.JobName = task.JobName;
            task.Email.ServerPort = task.Email.ServerPort;
            task.Accpac.ClearPassword = task.Accpac.ClearPassword;
            Assert.False(task.Changed);

            // A change in the Accpac part shows through task.Changed, and clearing task.Changed
            // also clears the part's flag.
            task.Accpac.Userid = "CLERK";
            Assert.True(task.Changed);
            task.Changed = false;
            Assert.False(task.Accpac.Changed);

            // The Email part and the task's own flags report changes the same way.
            task.Email.To = "a@example.com";
            Assert.True(task.Changed);
            task.Changed = false;
            task.SendInvoices = true;
            Assert.True(task.Changed);
        }

        [Fact]
        public void NewTaskTakesItsDefaultsFromTheProjectSettings()
        {
            // Properties.Settings is written out in full because Settings here means the task
            // type.
            Properties.Settings defaults = Properties.Settings.Default;
            Settings task = new Settings();
            Assert.Equal(Properties.Resources.DEFAULT_TASK_NAME, task.JobName);
            Assert.Equal(defaults.DEFAULT_ACCPAC_COMPANY_ID, task.Accpac.CompanyId);
            Assert.Equal(defaults.DEFAULT_ACCPAC_USER_ID, task.Accpac.Userid);
            Assert.Equal(defaults.DEFAULT_ACCPAC_PASSWORD, task.Accpac.ClearPassword);
            Assert.Equal(defaults.DEFAULT_SMTP_SERVER, task.Email.ServerName);
            // The port and SSL flag match the project defaults of 25 and False, and the empty
            // encoded password gives an empty clear password.
            Assert.Equal(25, task.Email.ServerPort);
            Assert.False(task.Email.EnableSsl);
            Assert.Equal(string.Empty, task.Email.ClearPassword);
            // A new task's subject holds only the three placeholders that are replaced when the
            // mail is sent.
            Assert.Equal("[Task] [Date and Time] [Status]", task.Email.Subject);
        }
    }
}
