/*
 * Reads the service address and an optional "plugin" argument, then shows a licence wizard and
 * reports in a message box whether the program may run. It first sets the program title and
 * branding and creates the WPF application object. It then builds the program's LicenseController,
 * publishes it through AppKit.Application.Shared, and links it with a WpfLicenseUIController in
 * both directions. With "plugin", a PluginLicenseController with its own data folder is driven
 * through a PluginLicenseWizard; otherwise the UI controller runs the program's own dialog. The
 * exit code is 0 if the program may run, 1 if not, and 2 for wrong usage.
 */
using System;
using System.IO;
using System.Windows;
using TELTATRO.ActivationCommonKit;
using TELTATRO.CoreKit;
using TELTATRO.LicensingKit;
using TELTATRO.LicensingWpfKit;

namespace TELTATRO.Example
{
    /// <summary>
    /// A host program's part: Example SERVICE_URL shows the program's licence wizard, and
    /// Example SERVICE_URL plugin the wizard of a plug-in; then whether the program may run.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            // Only the first argument is required; a second argument other than "plugin" falls
            // through to the program wizard.
            if (args.Length < 1)
            {
                MessageBox.Show("usage: Example SERVICE_URL [plugin]");
                return 2;
            }

            string serviceUrl = args[0];
            string dataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TELTATRO", "Example");
            var version = new Version(2, 1, 0, 5);

            GlobalVariables.ProgramTitle = "Example Studio";
            Branding.Name = Brand.RadStudio;
            // The object is not kept, because WPF makes the first Application it constructs
            // Application.Current. OnExplicitShutdown stops the application from ending when the
            // wizard window closes, so the result message can still appear afterwards.
            new System.Windows.Application { ShutdownMode = ShutdownMode.OnExplicitShutdown };

            // The program and the plug-in keep their state in separate subfolders, "Program" and
            // "Plugin". The 30 sits where the tests' controller takes 30 and then reports
            // TrialDaysLeft as 30.
            var controller = new LicenseController(Path.Combine(dataFolder, "Program"), Branding.GetProductCodeForBrand(Branding.Name),
                GlobalVariables.ProgramTitle, version, 30, serviceUrl);
            AppKit.Application.Shared = new AppKit.Application { Version = version, ReleaseStatus = AppKit.ReleaseStatus.Release, LicenseController = controller };
            var ui = new WpfLicenseUIController { Controller = controller };
            // The controller and the UI controller reference each other, so this must be set
            // before any dialog runs.
            controller.UIController = ui;

            bool mayRun;
            if (args.Length > 1 && args[1] == "plugin")
            {
                var plugin = new PluginLicenseController(Path.Combine(dataFolder, "Plugin"), "TTPX", "Example Plug-in", new Version(1, 0), 14, serviceUrl,
                    new Url(Path.Combine(AppContext.BaseDirectory, "PluginResources.xaml")));
                // This is a static property, so every PluginLicenseController in the process shows
                // its dialogs through this same UI controller.
                PluginLicenseController.UIController = ui;

                var wizard = new PluginLicenseWizard { LicenseController = plugin };
                // ShowDialog returns bool?, and comparing it with true treats a null result the
                // same as cancelling.
                mayRun = wizard.ShowDialog() == true;
                if (mayRun)
                {
                    // The trial flag is copied to the plug-in controller first, so it holds even
                    // when the check on the next line fails.
                    plugin.InTrial = wizard.IsInTrial;
                    // Closing the wizard with OK is not enough: the plug-in may run only in trial,
                    // or with an accepted licence and an activated controller.
                    mayRun = wizard.IsInTrial || (wizard.IsLicenseOk && plugin.IsActivated);
                }
            }
            else
            {
                mayRun = ui.RunDialog(null);
            }

            MessageBox.Show(mayRun ? "The program may run." : "The program may not run.", GlobalVariables.ProgramTitle);
            return mayRun ? 0 : 1;
        }
    }
}
