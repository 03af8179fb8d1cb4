/*
 * Runs a multi-page license activation dialog. Pages are registered by name, and only one at a
 * time is shown inside mPageGrid. Moving forward asks the current page for its NextPage name,
 * validates and saves that page into the shared PropertyBag, then loads the new page from the bag.
 * Moving back uses a stack of visited page names and skips validation. The bag is filled from the
 * proxy file and the user license registry on load, and on Finish (or Exit with IsLicenseOk) it is
 * written back to the license data file, the proxy file and the registry.
 */
using TELTATRO.LicensingKit;
using TELTATRO.CoreKit;
using TELTATRO.WpfKit;
using TELTATRO.AppKit;
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using PropertyPath = TELTATRO.CoreKit.PropertyPath;

namespace TELTATRO.LicensingWpfKit {
    public partial class LicenseWizard : Window {
        /// <summary>
        /// Must be set before the window loads, because InitializeWizard and InitializePropertyBag
        /// dereference it without a null check.
        /// </summary>
        private LicenseController mController = null;
        private bool mIsActivated = false;
        private bool mIsInTrial = false;
        private bool mIsLicenseOk = false;
        private bool mInFreeReview = false;
        private PropertyBag mBag = null;
        private WizardPageControl mCurrentPage = null;
        /// <summary>
        /// Keyed by the name given to AddPage; a duplicate name makes Dictionary.Add throw.
        /// </summary>
        private Dictionary<string, WizardPageControl> mPages = new Dictionary<string, WizardPageControl>();
        /// <summary>
        /// Names of pages left by GoNext, newest on top; GoBack removes an entry only after the
        /// switch succeeds.
        /// </summary>
        private Stack<string> mPageHistory = new Stack<string>();

        public LicenseController LicenseController {
            get { return mController; }
            set { mController = value; }
        }

        public bool IsActivated {
            get { return mIsActivated; }
            set { mIsActivated = value; }
        }

        public bool IsInTrial {
            get { return mIsInTrial; }
            set { mIsInTrial = value; }
        }

        public bool IsLicenseOk {
            get { return mIsLicenseOk; }
            set { mIsLicenseOk = value; }
        }

        public bool InFreeReview {
            get { return mInFreeReview; }
            set { mInFreeReview = value; }
        }

        public LicenseWizard() {
            InitializeComponent();
        }

        /// <summary>
        /// Prefers a clone of the WPF main window's icon; otherwise it serializes the app-level
        /// icon into memory and decodes it as a BitmapFrame. If neither exists, the default window
        /// icon stays.
        /// </summary>
        private void LoadIcon() {
            if (System.Windows.Application.Current != null && System.Windows.Application.Current.MainWindow != null && System.Windows.Application.Current.MainWindow.Icon != null) {
                this.Icon = System.Windows.Application.Current.MainWindow.Icon.Clone();
            } else if (TELTATRO.AppKit.Application.Shared != null && TELTATRO.AppKit.Application.Shared.Icon != null) {
                MemoryStream stream = new MemoryStream();
                TELTATRO.AppKit.Application.Shared.Icon.Save(stream);
                // Save leaves the stream positioned at its end, so it is rewound before
                // BitmapFrame.Create reads it.
                stream.Seek(0, SeekOrigin.Begin);
                this.Icon = BitmapFrame.Create(stream);
            }
        }

        private void Window_Initialized(object sender, EventArgs e) {
            LoadIcon();
        }

        private void mExitButton_Click(object sender, RoutedEventArgs e) {
            // Exit still commits a good license, saving it and setting DialogResult true;
            // otherwise the window closes without writing anything.
            if (IsLicenseOk) {
                SaveValidLicense();
            }

            this.Close();
        }

        private void mNext_Click(object sender, RoutedEventArgs e) {
            GoNext();
        }

        private void mBack_Click(object sender, RoutedEventArgs e) {
            GoBack();
        }

        private void mFinish_Click(object sender, RoutedEventArgs e) {
            SaveValidLicense();
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e) {
            InitializeWizard();

            // An ownerless Topmost window would stay above every other application's windows, so
            // Topmost is cleared when no Owner was given.
            if ((Owner == null) && Topmost) {
                Topmost = false;
            }
        }

        private void Window_LayoutUpdated(object sender, EventArgs e) {
            // Buttons are recomputed on every layout pass, so pages only answer the IsXxxEnabled
            // queries; Back also needs a non-empty history.
            mBack.IsEnabled = mPageHistory.Count > 0 && mCurrentPage != null && mCurrentPage.IsBackEnabled();
            mNext.IsEnabled = mCurrentPage != null && mCurrentPage.IsNextEnabled();
            mFinish.IsEnabled = mCurrentPage != null && mCurrentPage.IsFinishEnabled();

            // A focused button that becomes disabled hands focus to the next control so keyboard
            // input is not stranded.
            if (!mBack.IsEnabled && mBack.IsFocused) {
                mBack.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
            if (!mNext.IsEnabled && mNext.IsFocused) {
                mNext.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }

        private void mWindowBarGrid_MouseDown(object sender, MouseButtonEventArgs e) {
            if (e.LeftButton == MouseButtonState.Pressed) {
                DragMove();
            }
        }

        private void SaveValidLicense() {
            // The visible page writes its fields into the bag first so SaveLicenseData persists
            // the latest values.
            if (mCurrentPage != null) {
                mCurrentPage.SaveContentBag();
            }
            SaveLicenseData();
            this.DialogResult = true;
        }

        public PropertyBag Bag {
            get { return mBag; }
            set { mBag = value; }
        }

        public Button NextButton {
            get { return mNext; }
        }

        public Button BackButton {
            get { return mBack; }
        }

        public Button FinishButton {
            get { return mFinish; }
        }

        public void InitializeWizard() {
            // Add shared resources
            if (!System.Windows.Application.Current.Resources.Contains("ProductColorBrush")) {
                // Runs once per application: later wizards find ProductColorBrush already present
                // and reuse both resources.
                Color theColor = Colors.White;
                string colorTheme = null;
                if (mController.UIController != null) {
                    colorTheme = mController.UIController.WizardColorTheme;
                }
                // With no UIController or an empty theme, a built-in default theme string is used.
                if (string.IsNullOrEmpty(colorTheme)) {
                    colorTheme = "#FFbfd62f";
                }

                // A theme string that ColorConverter cannot parse falls back to a second fixed
                // color instead of failing the wizard.
                try {
                    theColor = (Color)ColorConverter.ConvertFromString(colorTheme);
                } catch {
                    theColor = (Color)ColorConverter.ConvertFromString("#BED420");
                }

                // Add the brush to the Resources for the app.
                SolidColorBrush colorBrush = new SolidColorBrush(theColor);
                // Stored at application level so page styles can resolve these keys.
                System.Windows.Application.Current.Resources.Add("ProductColorBrush", colorBrush);
                System.Windows.Application.Current.Resources.Add("ProductColor", theColor);
            }

            // Register property bag sources and targets here
            InitializePropertyBag();

            // The value is read and discarded, so whatever the getter does happens before any page
            // is created.
            _ = LicenseController.MachineFingerprint;

            // Register wizard pages here
            AddPage("ActivateProduct", new ActivateProductPage());
            // Registration order does not matter; pages are found by these names, which the pages'
            // NextPage values must match.
            AddPage("End", new ActivationCompletePage());
            AddPage("ActivationCode", new EnterActivationCodePage());
            AddPage("SelectMethod", new EnterActivationMethodPage());
            AddPage("LicenseCode", new EnterLicenseCodePage());
            AddPage("Proxy", new EnterProxyInformationPage());
            AddPage("UserInfo", new EnterUserInformationPage());

            // The wizard always opens on LicenseCode with an empty history, so Back starts
            // disabled.
            SelectPage("LicenseCode");
        }

        /// <summary>
        /// Seeds the bag with defaults, stored proxy settings when the proxy file exists and is
        /// enabled, and user details from the license registry.
        /// </summary>
        private void InitializePropertyBag() {
            mBag = new PropertyBag(DialogPropertyPath.Delimiter);
            mBag["ProductKey"] = GlobalVariables.ProgramTitle;
            mBag["ActivationMethod"] = "Internet";
            TELTATRO.XmlKit.ProxyDataFile proxyFile = new TELTATRO.XmlKit.ProxyDataFile();
            if (proxyFile.SourceUrl.DoesFileExist() && proxyFile.UseProxyConnection) {
                // The authentication flag is stored as text, and credentials are copied only when
                // it is true.
                mBag["ProxyEnableAuthentication"] = proxyFile.EnableAuthentication.ToString();
                mBag["ProxyAddress"] = proxyFile.Address;
                mBag["ProxyPort"] = proxyFile.Port;
                if (proxyFile.EnableAuthentication) {
                    mBag["ProxyUsername"] = proxyFile.Username;
                    mBag["ProxyPassword"] = proxyFile.Password;
                }
            }

            mBag["LicenseKey"] = LicenseController.UserLicenseRegistry.GetAttributeString(LicenseController.LicenseKeyName);
            mBag["EmailAddress"] = LicenseController.UserLicenseRegistry.GetAttributeString(LicenseController.RegistryEmailAddress);
            mBag["FirstName"] = LicenseController.UserLicenseRegistry.GetAttributeString(LicenseController.RegistryFirstName);
            mBag["LastName"] = LicenseController.UserLicenseRegistry.GetAttributeString(LicenseController.RegistryLastName);

            mBag["ActivationMethod"] = LicenseController.UserLicenseRegistry.GetAttributeString(LicenseController.RegistryActivationMethod);

            // A stored name or email equal to the literal "evaluationuser" is blanked so the pages
            // show an empty field instead.
            if (mBag.GetString("FirstName") == "evaluationuser") {
                mBag["FirstName"] = string.Empty;
            }
            if (mBag.GetString("LastName") == "evaluationuser") {
                mBag["LastName"] = string.Empty;
            }
            if (mBag.GetString("EmailAddress") == "evaluationuser") {
                mBag["EmailAddress"] = string.Empty;
            }
        }

        public void AddPage(string name, WizardPageControl page) {
            // Gives the page its name and a back-reference to this wizard; it is not displayed
            // until SelectPage.
            page.PageName = name;
            page.WizardDialog = this;
            mPages.Add(name, page);
        }

        /// <summary>
        /// The history push happens only if SelectPage really switched to next. A failed validation
        /// or a null NextPage leaves both page and history unchanged. Example: on LicenseCode with
        /// NextPage "UserInfo" and valid input, "LicenseCode" is pushed and UserInfo is shown.
        /// </summary>
        public void GoNext() {
            if (mCurrentPage != null) {
                string current = mCurrentPage.PageName;
                string next = mCurrentPage.NextPage;

                SelectPage(next);
                if (mCurrentPage != null && mCurrentPage.PageName == next) {
                    mPageHistory.Push(current);
                }
            }
        }

        /// <summary>
        /// Peeks rather than pops so the entry survives a failed switch. Passing false skips
        /// validation, letting the user leave a page with invalid input, and that page's edits are
        /// not saved to the bag.
        /// </summary>
        public void GoBack() {
            if (mCurrentPage != null && mPageHistory.Count > 0) {
                string next = mPageHistory.Peek();

                SelectPage(next, false);
                if (mCurrentPage != null && mCurrentPage.PageName == next) {
                    mPageHistory.Pop();
                }
            }
        }

        /// <summary>
        /// Returns false for a blank name or failed validation, and throws ArgumentException for an
        /// unknown name. Otherwise it swaps the current page out of mPageGrid for the new one after
        /// the new page loads its values from the bag.
        /// </summary>
        private bool SelectPage(string pageName, bool validateAndSave = true) {
            if (string.IsNullOrWhiteSpace(pageName)) {
                return false;
            }


            WizardPageControl page = null;
            mPages.TryGetValue(pageName, out page);
            if (page == null) {
                throw new ArgumentException(S.Get(257, "Can't find page named ") + pageName);
            }
            if (mCurrentPage != null) {
                if (validateAndSave) {
                    // Validation runs before SaveContentBag, so rejected input never reaches the
                    // bag.
                    if (!mCurrentPage.ValidateInput()) {
                        return false;
                    } else {
                        mCurrentPage.SaveContentBag();
                    }
                }
                mPageGrid.Children.Remove(mCurrentPage);
            }
            page.LoadContentBag();
            mPageGrid.Children.Add(page);
            page.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            this.mCurrentPage = page;

            return true;
        }

        public void ClearPageHistory() {
            // Emptying the stack disables Back on the next layout pass.
            mPageHistory.Clear();
        }

        private void SaveLicenseData() {
            // Writes only when the controller reports activation. The data file gets the full bag
            // first, while it still holds the proxy keys. The proxy and credential keys are then
            // removed before the registry write.
            if (LicenseController != null && LicenseController.IsActivated) {
                LicenseController.DataFile.SetFromPropertyBag(mBag);

                // save proxy values if using a proxy connection
                string useProxy = mBag.GetString("UseProxyConnection");
                bool bUseProxy = false;
                // A missing or non-boolean value leaves bUseProxy false, so the proxy file is
                // untouched.
                bool.TryParse(useProxy, out bUseProxy);
                if (bUseProxy) {
                    TELTATRO.XmlKit.ProxyDataFile proxyFile = new TELTATRO.XmlKit.ProxyDataFile();
                    proxyFile.SetFromPropertyBag(mBag);
                    // The proxy file is rewritten only when the bag changed one of its values.
                    if (proxyFile.IsDirty) {
                        proxyFile.Save();
                    }
                }

                // remove from the property bag so that we don't save it into our user license data file
                mBag.TryRemove(new PropertyPath("UseProxyConnection"));
                mBag.TryRemove(new PropertyPath("ProxyAddress"));
                mBag.TryRemove(new PropertyPath("ProxyPort"));

                mBag.TryRemove(new PropertyPath("ProxyEnableAuthentication"));
                mBag.TryRemove(new PropertyPath("ProxyUsername"));
                mBag.TryRemove(new PropertyPath("ProxyPassword"));
                mBag.TryRemove(new PropertyPath("SaveCredentials"));

                // register key/name pairs to make it easy to persist important values that we want to
                // keep track of
                Dictionary<string, string> keysToPersist = new Dictionary<string, string>();
                keysToPersist["LicenseKey"] = LicenseController.LicenseKeyName;
                keysToPersist["EmailAddress"] = LicenseController.RegistryEmailAddress;
                keysToPersist["FirstName"] = LicenseController.RegistryFirstName;
                keysToPersist["LastName"] = LicenseController.RegistryLastName;
                keysToPersist["ProductKey"] = LicenseController.RegistryProductKey;
                keysToPersist["ActivationMethod"] = LicenseController.RegistryActivationMethod;


                LicenseController.UserLicenseRegistry.Set(mBag, keysToPersist);
            }
        }
    }
}
