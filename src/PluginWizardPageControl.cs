/*
 * Base class for the wizard's pages: PluginLicenseWizard sets PageName and WizardDialog in AddPage
 * and calls these virtuals to drive navigation and button states. The defaults make a dead-end
 * page: NextPage is null so GoNext does nothing, Next and Finish are disabled, Back is enabled,
 * and loading or saving content does nothing.
 */
using TELTATRO.CoreKit;
using System.Windows.Controls;

namespace TELTATRO.LicensingWpfKit
{

    public class PluginWizardPageControl : UserControl
    {
        #region Fields

        string mPageName;
        PluginLicenseWizard mWizardDialog;

        #endregion

        #region Properties

        public PluginLicenseWizard WizardDialog
        {
            get
            {
                return mWizardDialog;
            }

            set
            {
                mWizardDialog = value;
            }
        }
        
        /// <summary>
        /// Always returns null; the shared bag is available as WizardDialog.Bag.
        /// </summary>
        public PropertyBag PropertyBag
        {
            get
            {
                return null;
            }
        }

        public virtual bool CanFinish
        {
            get
            {
                return false;
            }
        }

        public virtual string NextPage
        {
            get
            {
                return null;
            }
        }

        public string PageName
        {
            get
            {
                return mPageName;
            }

            set
            {
                this.mPageName = value;
            }
        }

        #endregion

        virtual public bool IsBackEnabled()
        {
            return true;
        }

        virtual public bool IsNextEnabled()
        {
            return false;
        }

        virtual public bool IsFinishEnabled()
        {
            return false;
        }

        /// <summary>
        /// Returning false blocks any forward move away from a page that doesn't override this,
        /// because SelectPage checks it before saving.
        /// </summary>
        virtual public bool ValidateInput()
        {
            return false;
        }

        virtual public void LoadContentBag()
        {
        }

        virtual public void SaveContentBag()
        {
        }
    }
}
