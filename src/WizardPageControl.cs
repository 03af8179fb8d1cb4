/*
 * Base class for LicenseWizard pages. Each virtual defaults to the most restrictive answer, so a
 * derived page must override ValidateInput and IsNextEnabled to allow forward moves, and NextPage
 * to name the target.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using TELTATRO;
using TELTATRO.CoreKit;
using TELTATRO.WpfKit;

namespace TELTATRO.LicensingWpfKit {
    public class WizardPageControl : UserControl {
        private LicenseWizard mWizardDialog = null;
        private string mPageName = null;

        public LicenseWizard WizardDialog {
            get { return mWizardDialog; }
            set { mWizardDialog = value; }
        }

        public PropertyBag PropertyBag { get { return null; } }

        virtual public Boolean CanFinish {
            get { return false; }
        }

        /// <summary>
        /// Must match a name registered with AddPage; null makes GoNext do nothing.
        /// </summary>
        virtual public String NextPage {
            get { return null; }
        }

        public String PageName {
            get { return mPageName; }
            set { mPageName = value; }
        }

        public WizardPageControl() {
        }

        /// <summary>
        /// Back is allowed by default, but the wizard still disables it while its history is empty.
        /// </summary>
        virtual public Boolean IsBackEnabled() {
            return true;
        }

        virtual public Boolean IsNextEnabled() {
            return false;
        }

        virtual public Boolean IsFinishEnabled() {
            return false;
        }

        // derived classes should return true if validation succeeded, false otherwise
        virtual public Boolean ValidateInput() {
            // Returning false blocks every forward move through SelectPage.
            return false;
        }

        /// <summary>
        /// SelectPage calls this on every visit, including returns through Back, so values are
        /// reloaded each time.
        /// </summary>
        virtual public void LoadContentBag() {
        }

        virtual public void SaveContentBag() {
        }
    }
}
