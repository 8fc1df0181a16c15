/*
 * Checks that LicenseFile keeps the licensee and key in an ini file at the given path, reading
 * them back through a second instance. Setting a value writes straight to the file, and the key is
 * stored without its dashes. DeleteLicensee removes the entry, while null values leave an empty
 * one.
 */
using System.IO;
using Xunit;

namespace XQScheduler.Tests
{
    public class LicenseFileTests
    {
        [Fact]
        public void KeepsLicenseeAndKeyInTheIniFile()
        {
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), LicenseFile.LICENSE_FILE);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            LicenseFile license = new LicenseFile(path);
            // A file that does not exist yet reads as empty strings.
            Assert.Equal(string.Empty, license.Licensee);

            license.Licensee = "Sample Company Inc.";
            license.LicenseKey = "ABCD-1234-EFGH";
            LicenseFile reread = new LicenseFile(path);
            Assert.Equal("Sample Company Inc.", reread.Licensee);
            // ABCD-1234-EFGH is read back as ABCD1234EFGH.
            Assert.Equal("ABCD1234EFGH", reread.LicenseKey);

            reread.DeleteLicensee();
            // The first instance sees the deletion made through the second, so values are read
            // from the file on each access.
            Assert.Equal(string.Empty, license.Licensee);
            Assert.Equal("ABCD1234EFGH", license.LicenseKey);
            Assert.DoesNotContain("Licensee=", File.ReadAllText(path));

            license.Licensee = null;
            license.LicenseKey = null;
            // Null writes an empty Licensee= line instead of removing it, and a null key reads
            // back as empty.
            Assert.Contains("Licensee=", File.ReadAllText(path));
            Assert.Equal(string.Empty, license.LicenseKey);
            Directory.Delete(Path.GetDirectoryName(path), true);
        }
    }
}
