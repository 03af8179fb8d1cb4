/*
 * Runs a licensing wizard inside one window. Window_Initialized copies an icon, then Window_Loaded
 * builds the theme brushes, fills a shared PropertyBag from the license controller's registry and
 * the proxy file, registers the pages by name and shows LicenseCode first. Pages move forward by
 * naming their NextPage. Each forward move validates and saves the current page, and a stack
 * records the route so Back can retrace it without validation. Button states are recomputed from
 * the current page on every layout pass. Finish, or Exit when IsLicenseOk is set, commits the
 * current page and writes the bag to the controller's data file, the proxy file and the registry.
 */
using TELTATRO.CoreKit;
using System;
using System.IO;
using TELTATRO.AppKit;
using System.Windows;
using System.Windows.Input;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Net.Http;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using TELTATRO.XmlKit;
using TELTATRO.LicensingKit;


namespace TELTATRO.LicensingWpfKit
{
    /// <summary>
    /// Interaction logic for PluginLicenseWizard.xaml
    /// </summary>
    public partial class PluginLicenseWizard : Window
    {
        #region Fields

        PluginLicenseController mController;
        /// <summary>
        /// Of these flags, IsLicenseOk is the one read in this class, by the Exit handler, to
        /// decide whether to save before closing.
        /// </summary>
        bool mIsActivated;
        bool mIsInTrial;
        bool mIsLicenseOk;

        // Shared between pages
        PropertyBag mBag;

        // Internal window content navigation
        private PluginWizardPageControl mCurrentPage;
        /// <summary>
        /// Pages keyed by the name given to AddPage; every NextPage value and history entry must be
        /// a key here, or SelectPage throws.
        /// </summary>
        private Dictionary<string, PluginWizardPageControl> mPages = new Dictionary<string, PluginWizardPageControl>();
        /// <summary>
        /// Names of pages left by a successful forward move, most recent on top; GoBack peeks first
        /// and pops only after the switch succeeds.
        /// </summary>
        private Stack<string> mPageHistory = new Stack<string>();

        #endregion

        #region Properties

        /// <summary>
        /// Loading reads this controller without null checks (InitializePropertyBag and the title
        /// line in InitializeWizard), so it must be assigned before the window loads.
        /// </summary>
        public PluginLicenseController LicenseController
        {
            get
            {
                return mController;
            }
            set
            {
                mController = value;
            }
        }

        public bool IsActivated
        {
            get
            {
                return mIsActivated;
            }
            set
            {
                mIsActivated = value;
            }
        }

        public bool IsInTrial
        {
            get
            {
                return mIsInTrial;
            }
            set
            {
                mIsInTrial = value;
            }
        }

        public bool IsLicenseOk
        {
            get
            {
                return mIsLicenseOk;
            }
            set
            {
                mIsLicenseOk = value;
            }
        }



        #endregion

        #region Constructor

        public PluginLicenseWizard()
        {
            InitializeComponent();
        }

        #endregion

        #region Loaded Event Handling

        void LoadIcon()
        {
            if ((System.Windows.Application.Current != null) &&
                (System.Windows.Application.Current.MainWindow != null) &&
                (System.Windows.Application.Current.MainWindow.Icon != null))
            {
                // Prefers the host application's main window icon; Clone gives this window its own
                // copy of the image source.
                this.Icon = System.Windows.Application.Current.MainWindow.Icon.Clone();
            }
            else if ((TELTATRO.AppKit.Application.Shared != null) &&
                     (TELTATRO.AppKit.Application.Shared.Icon != null))
            {
                var stream = new MemoryStream();
                // Writing to the memory stream leaves its position at the end, which is why the
                // rewind below comes before BitmapFrame reads it.
                TELTATRO.AppKit.Application.Shared.Icon.Save(stream);
                stream.Seek(0, SeekOrigin.Begin);        // NOTE: This is REQUIRED, otherwise the image doesn't show!

                this.Icon = BitmapFrame.Create(stream);
            }
        }

        /// <summary>
        /// Initialized fires before Loaded, so the icon is set before InitializeWizard builds the
        /// content.
        /// </summary>
        private void Window_Initialized(object sender, System.EventArgs e)
        {
            LoadIcon();
        }

        #endregion

        #region Event Handling

        private void mExitButton_Click(object sender,
                                      System.Windows.RoutedEventArgs e)
        {
            // Exit saves only when IsLicenseOk is set; otherwise it closes without touching
            // license data and without setting DialogResult.
            if (this.IsLicenseOk)
            {
                SaveValidLicense();
            }

            this.Close();
        }

        private void mNext_Click(object sender,
                                 System.Windows.RoutedEventArgs e)
        {
            GoNext();
        }

        private void mBack_Click(object sender,
                                 System.Windows.RoutedEventArgs e)
        {
            GoBack();
        }

        private void mFinish_Click(object sender,
                                   System.Windows.RoutedEventArgs e)
        {
            // Finish saves unconditionally; SaveLicenseData itself skips writing unless the
            // controller reports activation.
            SaveValidLicense();
            this.Close();
        }

        private void Window_Loaded(object sender,
                                   System.Windows.RoutedEventArgs e)
        {
            InitializeWizard();

            // Without an owner, a TopMost window would stay above all other windows, so turn TopMost off
            if ((this.Owner == null) &&
                (this.Topmost))
            {
                this.Topmost = false;
            }
        }

        private void Window_LayoutUpdated(object sender, System.EventArgs e)
        {
            // Runs after every layout pass, so the buttons track the current page's virtual checks
            // without explicit refresh calls; Back also needs at least one history entry.
            this.mBack.IsEnabled = (mPageHistory.Count > 0) && (mCurrentPage != null) && (mCurrentPage.IsBackEnabled());
            this.mNext.IsEnabled = (mCurrentPage != null) && mCurrentPage.IsNextEnabled();
            this.mFinish.IsEnabled = (mCurrentPage != null) && mCurrentPage.IsFinishEnabled();

            // A disabled button that keeps focus would leave keyboard focus stranded, so focus
            // moves on to the next element.
            if (!this.mBack.IsEnabled && this.mBack.IsFocused)
            {
                this.mBack.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }

            if (!this.mNext.IsEnabled && this.mNext.IsFocused)
            {
                this.mNext.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }

        #endregion

        #region

        private void mWindowBarGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws InvalidOperationException unless the left button is down, so presses
            // of other buttons are ignored.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }
        #endregion

        #region Utility Methods

        private void SaveValidLicense()
        {
            // Commit edits for current page
            if (mCurrentPage != null)
                mCurrentPage.SaveContentBag();

            // Order matters: the current page writes its fields into the bag before
            // SaveLicenseData reads from it.
            SaveLicenseData();

            // Setting DialogResult works only for a window shown with ShowDialog, where it also
            // closes the window; on a modeless window WPF throws InvalidOperationException.
            this.DialogResult = true;
        }

        #endregion


        /// <summary>
        /// Shared with the pages; InitializePropertyBag replaces it with a new bag on load, so a
        /// bag assigned before then is discarded.
        /// </summary>
        public PropertyBag Bag
        {
            get { return mBag; }
            set { mBag = value; }
        }

        #region Properties

        /// <summary>
        /// IsEnabled set on these buttons from outside is overwritten on the next layout pass by
        /// Window_LayoutUpdated.
        /// </summary>
        public Button NextButton
        {
            get
            {
                return mNext;
            }
        }

        public Button BackButton
        {
            get
            {
                return mBack;
            }
        }

        public Button FinishButton
        {
            get
            {
                return mFinish;
            }
        }

        #endregion Properties

        #region Wizard Management




        public void InitializeWizard()
        {
            // Theme resources are added once per application; later wizards reuse the stored brush
            // and color even if the theme string changes.
            if (!System.Windows.Application.Current.Resources.Contains("ProductColorBrush"))
            {
                System.Windows.Media.Color brandColor = Colors.White;  // Fallback color

                // Color source in order: the UI controller's theme string, else the built-in
                // default below; if parsing throws, the catch uses a second literal.
                string brandColorString = null;
                if (PluginLicenseController.UIController != null)
                {
                    brandColorString = PluginLicenseController.UIController.WizardColorTheme;
                }

                if (String.IsNullOrEmpty(brandColorString))
                {
                    brandColorString = "#FFbfd62f";
                }

                try
                {
                    brandColor = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(brandColorString);
                }
                catch
                {
                    brandColor = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#BED420");
                }

                var brush = new SolidColorBrush(brandColor);
                System.Windows.Application.Current.Resources.Add("ProductColorBrush", brush);

                // The raw Color is stored alongside the brush for resources that need a Color
                // rather than a Brush.
                System.Windows.Application.Current.Resources.Add("ProductColor", brandColor);
            }

            // The bag is built before the first SelectPage, which calls the new page's
            // LoadContentBag.
            InitializePropertyBag();
           
            // The discard evaluates the MachineFingerprint getter only for its effect; its value
            // isn't used here.
            _ = TELTATRO.LicensingKit.LicenseController.MachineFingerprint;

            PluginActivationCompletePage activationPage;

            // Kept in a local so its Resources can receive the check icon further down.
            activationPage = new PluginActivationCompletePage();
            // These names are what pages return from NextPage; a duplicate name would throw in
            // Dictionary.Add.
            AddPage("ActivateProduct", new PluginActivateProductPage());
            AddPage("End", activationPage);
            AddPage("ActivationCode", new PluginEnterActivationCodePage());
            AddPage("SelectMethod", new PluginEnterActivationMethodPage());
            AddPage("LicenseCode", new PluginEnterLicenseCodePage());
            AddPage("Proxy", new PluginEnterProxyInformationPage());
            AddPage("UserInfo", new PluginEnterUserInformationPage());

            // With no current page yet, no validation runs and nothing is pushed onto history, so
            // Back stays disabled.
            SelectPage("LicenseCode");

            // Branding is optional: the ?. skips a missing path, the ResourceDictionary indexer
            // yields null for an absent key, and as yields null for another type.
            if (this.LicenseController?.WizardResourcePath != null &&
                this.LicenseController.WizardResourcePath.DoesFileExist())
            {
                ResourceDictionary resources = new ResourceDictionary() { Source = this.LicenseController.WizardResourcePath.ToSystemUri() };

                DrawingImage logoImage = resources["logoDrawingImage"] as DrawingImage;

                if (logoImage != null)
                {
                    this.Resources.Add("ProductLogo", logoImage);
                }

                DrawingImage checkIconImage = resources["icon_checkDrawingImage"] as DrawingImage;

                if (checkIconImage != null)
                {
                    activationPage.Resources.Add("ProductIcon", checkIconImage);
                }
            }

            _PluginNameText.Text = this.LicenseController.ProgramTitle;
        }

        private void InitializePropertyBag()
        {
            this.mBag = new PropertyBag( DialogPropertyPath.Delimiter);
            // ProductKey starts as the program title and is later written to the registry under
            // RegistryProductKey.
            this.mBag["ProductKey"] = this.LicenseController.ProgramTitle;

            this.mBag["ActivationMethod"] = "Internet";

            // Load Settings from proxy file, if available
            var proxyDataController = new ProxyDataFile();

            // Proxy values enter the bag only when the proxy file exists and enables a proxy, and
            // credentials only when authentication is on; UseProxyConnection itself is not copied
            // into the bag here.
            if (proxyDataController.SourceUrl.DoesFileExist() &&
                proxyDataController.UseProxyConnection)
            {
                this.mBag["ProxyEnableAuthentication"] = proxyDataController.EnableAuthentication.ToString();
                this.mBag["ProxyAddress"] = proxyDataController.Address;
                this.mBag["ProxyPort"] = proxyDataController.Port;
                if (proxyDataController.EnableAuthentication)
                {
                    this.mBag["ProxyUsername"] = proxyDataController.Username;
                    this.mBag["ProxyPassword"] = proxyDataController.Password;
                }
            }

            // These registry reads override the earlier defaults, including the ActivationMethod
            // of Internet set above.
            this.mBag["LicenseKey"] = this.LicenseController.UserLicenseRegistry.GetAttributeString(this.LicenseController.LicenseKeyName);
            this.mBag["EmailAddress"] = this.LicenseController.UserLicenseRegistry.GetAttributeString(this.LicenseController.RegistryEmailAddress);
            this.mBag["FirstName"] = this.LicenseController.UserLicenseRegistry.GetAttributeString(this.LicenseController.RegistryFirstName);
            this.mBag["LastName"] = this.LicenseController.UserLicenseRegistry.GetAttributeString(this.LicenseController.RegistryLastName);
            this.mBag["ActivationMethod"] = this.LicenseController.UserLicenseRegistry.GetAttributeString(this.LicenseController.RegistryActivationMethod);

            // The placeholder value evaluationuser is replaced with an empty string in each of
            // these three fields.
            if (this.mBag.GetString("FirstName") == "evaluationuser")
                this.mBag["FirstName"] = String.Empty;
            if (this.mBag.GetString("LastName") == "evaluationuser")
                this.mBag["LastName"] = String.Empty;
            if (this.mBag.GetString("EmailAddress") == "evaluationuser")
                this.mBag["EmailAddress"] = String.Empty;
        }

        public void AddPage(string name, PluginWizardPageControl page)
        {
            // Name and back-reference are set before storing, so a duplicate name throws in Add
            // after the page has already been changed.
            page.PageName = name;
            page.WizardDialog = this;

            mPages.Add(name, page);
        }

        public void GoNext()
        {
            if (mCurrentPage == null)
            {
                return;
            }


            string prevPage = mCurrentPage.PageName;

            // A null or blank NextPage makes SelectPage return false and nothing changes; an
            // unknown name throws ArgumentException out of the click handler.
            string nextPage = mCurrentPage.NextPage;
            SelectPage(nextPage);

            // History is pushed only when the switch actually happened, since failed validation
            // leaves the old page current. E.g. on LicenseCode with NextPage SelectMethod and
            // valid input, history becomes [LicenseCode].
            if ((mCurrentPage != null) && (mCurrentPage.PageName == nextPage))
            {
                mPageHistory.Push(prevPage);
            }
        }

        public void GoBack()
        {
            if ((mCurrentPage == null) || (this.mPageHistory.Count == 0) )
            {
                return;
            }


            string currentPageName = mCurrentPage.PageName;

            string prevPage = this.mPageHistory.Peek();
            // Back skips validation and does not save the page being left into the bag.
            SelectPage(prevPage, false);

            // Popping only after a successful switch keeps the stack intact if SelectPage throws.
            // E.g. history [LicenseCode, SelectMethod] while on Proxy: Back shows SelectMethod and
            // leaves [LicenseCode].
            if ((mCurrentPage != null && mCurrentPage.PageName == prevPage))
            {
                this.mPageHistory.Pop();
            }
        }

        /// <summary>
        /// Returns false for a blank name or failed validation; throws ArgumentException for an
        /// unknown name before touching the current page.
        /// </summary>
        bool SelectPage(string pageName,
                         bool validateAndSave = true)
        {
            if (String.IsNullOrWhiteSpace(pageName))
            {
                return false;
            }


            PluginWizardPageControl page = null;
            this.mPages.TryGetValue(pageName, out page);

            if (page == null)
            {
                throw new System.ArgumentException(S.Get(329,"Can't find page named ") + pageName);
            }


            if (mCurrentPage != null)
            {
                if (validateAndSave)
                {
                    if (!mCurrentPage.ValidateInput())
                    {
                        return false;
                    }

                    mCurrentPage.SaveContentBag();
                }

                // The old page leaves the grid before the new one loads and is added, so mPageGrid
                // holds one wizard page at a time.
                this.mPageGrid.Children.Remove(mCurrentPage);
            }

            page.LoadContentBag();
            this.mPageGrid.Children.Add(page);

            page.HorizontalAlignment = HorizontalAlignment.Stretch;
            this.mCurrentPage = page;

            return true;
        }

        /// <summary>
        /// With history empty, the next layout pass disables Back.
        /// </summary>
        public void ClearPageHistory()
        {
            this.mPageHistory.Clear();
        }

        void SaveLicenseData()
        {
            // Nothing is written unless the controller exists and reports activation; the caller
            // still sets DialogResult either way.
            if (this.LicenseController != null && this.LicenseController.IsActivated)
            {
                // Set the LicenseData values
                this.LicenseController.DataFile.SetFromPropertyBag(this.mBag);

                // Save proxy settings to the proxy file, if a proxy is used
                string useProxy = this.mBag.GetString("UseProxyConnection");

                bool useProxyBool = false;
                // Boolean.TryParse accepts only true or false, ignoring case and surrounding
                // whitespace; a missing or other value skips the proxy file.
                if (Boolean.TryParse(useProxy, out useProxyBool))
                {
                    if (useProxyBool)
                    {
                        var proxyController = new ProxyDataFile();
                        proxyController.SetFromPropertyBag(this.mBag);

                        // The proxy file is written only when the new values changed it.
                        if (proxyController.IsDirty)
                        {
                            proxyController.Save();
                        }
                    }
                }

                // Remove stuff that should not be saved to the general settings file
                this.mBag.TryRemove(new TELTATRO.CoreKit.PropertyPath("UseProxyConnection"));
                this.mBag.TryRemove(new TELTATRO.CoreKit.PropertyPath("ProxyAddress"));
                this.mBag.TryRemove(new TELTATRO.CoreKit.PropertyPath("ProxyPort"));
                this.mBag.TryRemove(new TELTATRO.CoreKit.PropertyPath("ProxyEnableAuthentication"));
                this.mBag.TryRemove(new TELTATRO.CoreKit.PropertyPath("ProxyUsername"));
                this.mBag.TryRemove(new TELTATRO.CoreKit.PropertyPath("ProxyPassword"));
                this.mBag.TryRemove(new TELTATRO.CoreKit.PropertyPath("SaveCredentials"));

                // Maps bag keys to the controller's registry attribute names: the same names
                // InitializePropertyBag reads, plus ProductKey.
                Dictionary<string, string> keymap = new Dictionary<string, string>();
                keymap["LicenseKey"] = this.LicenseController.LicenseKeyName;
                keymap["EmailAddress"] = this.LicenseController.RegistryEmailAddress;
                keymap["FirstName"] = this.LicenseController.RegistryFirstName;
                keymap["LastName"] = this.LicenseController.RegistryLastName;
                keymap["ProductKey"] = this.LicenseController.RegistryProductKey;
                keymap["ActivationMethod"] = this.LicenseController.RegistryActivationMethod;
                this.LicenseController.UserLicenseRegistry.Set(this.mBag, keymap);
            }
        }

        #endregion
    }
}
