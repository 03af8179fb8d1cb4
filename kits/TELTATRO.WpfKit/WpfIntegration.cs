/*
 * Wraps a WPF window's native handle in the Windows Forms IWin32Window interface, so a Windows
 * Forms dialog can take the window as its owner.
 */
using System;
using System.Windows;
using System.Windows.Interop;

namespace TELTATRO.WpfKit
{
    /// <summary>
    /// Lets Windows Forms dialogs be owned by WPF windows.
    /// </summary>
    public static class WpfIntegration
    {
        public static System.Windows.Forms.IWin32Window GetWin32Window(Window window)
        {
            // The handle is read once, when this is called. WindowInteropHelper gives IntPtr.Zero
            // until the window's native window exists.
            return new Win32Window(new WindowInteropHelper(window).Handle);
        }

        sealed class Win32Window : System.Windows.Forms.IWin32Window
        {
            public Win32Window(IntPtr handle)
            {
                Handle = handle;
            }

            public IntPtr Handle { get; }
        }
    }
}
