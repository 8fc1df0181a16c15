/*
 * Exercises AccpacLink against a temporary company: sign-in and sign-off, how a failed sign-in is
 * reported, password case handling, and installed-application checks. Each test creates a Company
 * first, so the link finds its database through ACCPAC_DATA. The USERS and APPS rows that Company
 * inserts decide which sign-ins and version checks succeed.
 */
using System.Windows.Forms;
using XQScheduler.Properties;
using Xunit;

namespace XQScheduler.Tests
{
    public class AccpacLinkTests
    {
        /// <summary>
        /// Every link targets Company.ID; only the user and password vary.
        /// </summary>
        private static AccpacLink Link(string user, string password)
        {
            return new AccpacLink { CompanyId = Company.ID, UserId = user, Password = password };
        }

        [Fact]
        public void SignsInOpensLinksOnceAndSignsOff()
        {
            using (new Company())
            {
                AccpacLink link = Link("ADMIN", "admin");
                // No link exists before Login, repeated reads return the same instance, and Logoff
                // clears the session and both links.
                Assert.Null(link.CompanyDbLink);
                Assert.True(link.Login(new Logging()));
                Assert.True(link.Session.IsOpened);
                Assert.NotNull(link.CompanyDbLink);
                Assert.Same(link.CompanyDbLink, link.CompanyDbLink);
                Assert.NotNull(link.SystemDbLink);
                Assert.Same(link.SystemDbLink, link.SystemDbLink);

                link.Logoff();
                Assert.Null(link.Session);
                Assert.Null(link.CompanyDbLink);
                Assert.Null(link.SystemDbLink);
            }
        }

        [Fact]
        public void FailedSignInIsLoggedWithFailStatusOrShownOnScreenInTestMode()
        {
            using (Company company = new Company())
            {
                // The expected text fills the resource's two slots with the company ID and the
                // reason for the failure.
                string message = string.Format(Resources.ERROR_CONNECT_FAILED, Company.ID, "Invalid user ID or password.");

                // Without a TextBox the failure goes to the log file with a Fail prefix and raises
                // the exit code to Fail.
                Logging log = new Logging { LogFilePath = company.Folder };
                Assert.False(Link("ADMIN", "wrong").Login(log));
                Assert.Equal(Logging.ExitCodes.Fail, log.ExitCode);
                Assert.Contains("Fail: " + message, log.LogFileContents);

                // With a TextBox and the extra true argument, the message appears only in the box:
                // the exit code stays Success and no log file is created.
                Logging screen = new Logging { LogFilePath = company.Folder, TextBox = new TextBox() };
                Assert.False(Link("ADMIN", "wrong").Login(screen, true));
                Assert.Equal(message, screen.TextBox.Text);
                Assert.Equal(Logging.ExitCodes.Success, screen.ExitCode);
                Assert.Null(screen.LogFileName);

                // A null password together with a null log gives false rather than throwing.
                Assert.False(Link("ADMIN", null).Login(null));
            }
        }

        [Fact]
        public void PasswordIsUppercasedUnlessIncreasedComplexityIsOn()
        {
            // With complexity off the password is uppercased before comparison, so admin matches
            // the stored ADMIN, while MiXeD becomes MIXED and misses. With complexity on, case is
            // kept and the results reverse.
            using (new Company(complexity: "0"))
            {
                Assert.True(Link("ADMIN", "admin").Login(null));
                Assert.False(Link("MIXED", "MiXeD").Login(null));
            }
            using (new Company(complexity: "1"))
            {
                Assert.False(Link("ADMIN", "admin").Login(null));
                Assert.True(Link("MIXED", "MiXeD").Login(null));
            }
        }

        [Fact]
        public void IsAppActiveComparesInstalledVersions()
        {
            using (new Company())
            {
                AccpacLink link = Link("ADMIN", "ADMIN");
                // Before Login, IsAppActive is false even for the installed AR.
                Assert.False(link.IsAppActive("AR"));
                Assert.True(link.Login(null));
                Assert.True(link.IsAppActive("AR"));
                // The installed 61A passes 61a and 60A but not 62A, so the version test is
                // case-insensitive and means at least that level. The ID is case-sensitive, OE is
                // listed but not installed, and ZZ is absent.
                Assert.True(link.IsAppActive("AR", "61a"));
                Assert.True(link.IsAppActive("AR", "60A"));
                Assert.False(link.IsAppActive("AR", "62A"));
                Assert.False(link.IsAppActive("ar"));
                Assert.False(link.IsAppActive("OE"));
                Assert.False(link.IsAppActive("ZZ"));
                link.Logoff();
            }
        }
    }
}
