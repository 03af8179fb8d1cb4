using System;
using System.Windows;

namespace TELTATRO.WpfKit
{
    /// <summary>
    /// Base of the kits' WPF dialogs. InitializeStrings runs once the dialog's XAML has been loaded,
    /// so its named controls exist there.
    /// </summary>
    public class WpfDialog : Window, IDisposable
    {
        /// <summary>
        /// The help topic shown for this dialog; empty for none.
        /// </summary>
        public string HelpSystemCSHID { get; set; }

        /// <summary>
        /// Sets the dialog's captions; derived dialogs override it.
        /// </summary>
        protected virtual void InitializeStrings()
        {
        }

        /// <summary>
        /// Raised at the end of InitializeComponent, after the named controls are connected.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            InitializeStrings();
        }

        /// <summary>
        /// Closes the dialog if it is still shown.
        /// </summary>
        public void Dispose()
        {
            if (IsVisible)
            {
                Close();
            }

            GC.SuppressFinalize(this);
        }
    }
}
