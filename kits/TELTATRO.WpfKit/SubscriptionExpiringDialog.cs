using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TELTATRO.LicensingKit
{
    /// <summary>
    /// Tells the user that an evaluation or subscription key has expired, with Buy Now and Close.
    /// BuyNowClicked says which of the two closed it.
    /// </summary>
    public class SubscriptionExpiringDialog : Form
    {
        #region Fields

        readonly Label mMessage = new Label { Dock = DockStyle.Fill, Padding = new Padding(12) };
        readonly Button mBuyNow = new Button { AutoSize = true, DialogResult = DialogResult.OK };
        readonly Button mClose = new Button { AutoSize = true, DialogResult = DialogResult.Cancel };

        #endregion

        public SubscriptionExpiringDialog()
        {
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, FlowDirection = FlowDirection.RightToLeft, Padding = new Padding(8) };
            buttons.Controls.Add(mClose);
            buttons.Controls.Add(mBuyNow);
            Controls.Add(mMessage);
            Controls.Add(buttons);

            ClientSize = new Size(480, 260);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AcceptButton = mBuyNow;
            CancelButton = mClose;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string Message
        {
            get { return mMessage.Text; }
            set { mMessage.Text = value; }
        }

        /// <summary>
        /// True when Buy Now closed the dialog.
        /// </summary>
        public bool BuyNowClicked { get; private set; }

        public void InitLocalizedStrings()
        {
            Text = "License Key Expiring";
            mBuyNow.Text = "Buy Now";
            mClose.Text = "Remind Me Later";
        }

        /// <summary>
        /// Captions for a key that has expired: a subscription key, or else an evaluation key.
        /// </summary>
        public void SetExpiredStrings(bool subscription)
        {
            Text = subscription ? "Subscription Expired" : "Evaluation Expired";
        }

        public void SetClosedString()
        {
            mClose.Text = "Close";
        }

        /// <summary>
        /// Shows the dialog modal over the owner.
        /// </summary>
        public void Run(IWin32Window owner)
        {
            BuyNowClicked = ShowDialog(owner) == DialogResult.OK;
        }
    }
}
