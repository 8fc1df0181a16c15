/*
 * Resolves and creates a company folder, and an application folder inside it, under the
 * machine-wide common application data directory. The constructor cleans both names and creates
 * any missing folder at once, so the paths exist when the instance is returned. A folder created
 * here gets a Modify rule for the Authenticated Users group; a folder that already exists keeps
 * its current permissions.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Windows.Forms;

namespace XQScheduler
{
    public class CommonApplicationData
    {
        public CommonApplicationData(String companyFolder, String applicationFolder)
        {
            // Removing backslashes, forward slashes and dots keeps each name to one folder level:
            // ..\Co/Ltd. becomes CoLtd. A null name throws.
            _companyFolder      = companyFolder.Replace("\\", "").Replace("/", "").Replace(".", "");
            _applicationFolder  = applicationFolder.Replace("\\", "").Replace("/", "").Replace(".", "");

            CreateFolders();
        }

        private static readonly String _directory = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

        public String ApplicationFolderPath
        {
            get { return Path.Combine(CompanyFolderPath, _applicationFolder); }
        }

        public String CompanyFolderPath
        {
            get { return Path.Combine(_directory, _companyFolder); }
        }

        private void CreateFolders()
        {
            SecurityIdentifier identity = new SecurityIdentifier(WellKnownSidType.AuthenticatedUserSid, null);

            if (!Directory.Exists(CompanyFolderPath))
            {
                DirectoryInfo directoryInfo = Directory.CreateDirectory(CompanyFolderPath);

                DirectorySecurity directorySecurity = directoryInfo.GetAccessControl();

                // With no inheritance flags, Modify covers the company folder itself only, not
                // what is later created in it.
                FileSystemAccessRule accessRule = new FileSystemAccessRule(identity, FileSystemRights.Modify, AccessControlType.Allow);

                Boolean modified;

                directorySecurity.ModifyAccessRule(AccessControlModification.Add, accessRule, out modified);

                directoryInfo.SetAccessControl(directorySecurity);
            }

            if (!Directory.Exists(ApplicationFolderPath))
            {
                DirectoryInfo directoryInfo = Directory.CreateDirectory(ApplicationFolderPath);

                DirectorySecurity directorySecurity = directoryInfo.GetAccessControl();

                // InheritOnly with container and object inheritance: Modify reaches subfolders and
                // files created later, but not the application folder itself.
                FileSystemAccessRule accessRule = new FileSystemAccessRule(identity, 
                                                                           FileSystemRights.Modify,
                                                                           InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                                                                           PropagationFlags.InheritOnly,
                                                                           AccessControlType.Allow);

                Boolean modified;

                directorySecurity.ModifyAccessRule(AccessControlModification.Add, accessRule, out modified);

                directoryInfo.SetAccessControl(directorySecurity);
            }
        }

        /// <summary>
        /// Returns the application path, so the instance can stand in directly wherever a path
        /// string is formatted.
        /// </summary>
        public override String ToString()
        {
            return ApplicationFolderPath;
        }

        private readonly String _applicationFolder;
        private readonly String _companyFolder;
    }
}
