using System;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Windows.Forms;

namespace DorriDex.SetupClass
{
    // Please set the "RunInstaller" attribute to true on your installer
    // so Visual Studio's installation utilities know to run it.
    [RunInstaller(true)]
    public class InstallerClass : System.Configuration.Install.Installer
    {
        private System.ComponentModel.IContainer components;

        public InstallerClass()
        {
            InitializeComponent();
        }

        private static string AppDataFolderPath
        {
            get
            {
                // Resolves against the roaming profile of the user running the installer.
                return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\TeldatroCRM";
            }
        }

        private static string DatabaseFilePath
        {
            get
            {
                return AppDataFolderPath + "\\Databases\\CrmDB.db";
            }
        }

        /// <summary>
        /// Runs after the base uninstall completes; any IO failure is shown to the user and
        /// swallowed, so uninstall still succeeds with leftover files.
        /// </summary>
        protected override void OnAfterUninstall(System.Collections.IDictionary savedState)
        {
            base.OnAfterUninstall(savedState);

            try
            {
                // The database file lives inside AppDataFolderPath, so the recursive delete below
                // would remove it too; deleting it first only changes which error is reported if
                // it is locked.
                if (File.Exists(DatabaseFilePath))
                {
                    File.Delete(DatabaseFilePath);
                }

                if (Directory.Exists(AppDataFolderPath))
                {
                    // Recursive: removes every file and subfolder under the roaming TeldatroCRM
                    // folder, not only the database.
                    Directory.Delete(AppDataFolderPath, true);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        protected override void OnAfterInstall(System.Collections.IDictionary savedState)
        {
            base.OnAfterInstall(savedState);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }
}
