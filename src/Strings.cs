/*
 * Holds the wizard's user-visible texts as public static string fields, most of them set from
 * S.Get calls that pass a number and an English text. As fields rather than properties, each value
 * is computed once when the static initializers run, before any of these fields is first read, and
 * is never recomputed afterwards. A value changes later only if code assigns to the field
 * directly, since none of them is readonly.
 */
using System;
using System.Linq;
using TELTATRO.CoreKit;

namespace TELTATRO.LicensingWpfKit
{
    public static class Strings
    {
        public static string Header = S.Get(344, "TRIAL & ACTIVATION");

        /// <summary>
        /// Captions for the navigation buttons; whether those buttons are enabled is decided in
        /// PluginLicenseWizard, not here.
        /// </summary>
        public static string Next = S.Get(345, "NEXT");
        public static string Back = S.Get(346, "BACK");

        public static string Finish = S.Get(347, "FINISH");

        public static string ActivatingHeader = S.Get(75, "Activating Product");
        public static string ActivatingProgress = S.Get(202, "Attempting to activate your product. Please wait while we contact TorbeTra Activation Service.");
        public static string ActivatingWaiting = S.Get(23, "Waiting for response from zenretra.example...");

        public static string ManualActivationHeader = S.Get(348, "Enter the Manual Activation Code");
        public static string ActivationCode = S.Get(349, "Activation Code");
        public static string ActivationCodeHeader = S.Get(350, "Copy and paste the activation code below, or click the Browse button to import the activation file that was attached to the email provided by TorbeTra Software. Then click Next.");
        public static string Browse = S.Get(351, "BROWSE");


        public static string SelectActivationMethodHeader = S.Get(352, "Select Activation Method");
        public static string InternetActivation = S.Get(218, "Internet Activation");
        public static string UseProxy = S.Get(220, "Use Proxy Server");

        public static string InternetActivationMessage = S.Get(353, "This method will have your product contact the TorbeTra activation service to activate.");
        public static string ManualActivation = S.Get(219, "Manual Activation");
        public static string ProductVersion = S.Get(354, "Product Version");
        public static string LicenseCode = S.Get(355, "License Code");
        public static string MachineID = S.Get(356, "Machine ID");

        /// <summary>
        /// GlobalVariables.ProgramTitle is read once, when this initializer runs, so a title set
        /// afterwards does not appear here; the S.Get result serves as the format string, with {0}
        /// as the title slot.
        /// </summary>
        public static string ProductActivationHeader = string.Format(S.Get(357,"Welcome! Please activate your copy of {0}"), GlobalVariables.ProgramTitle);
        public static string EnterLicenseMessage = S.Get(358, "Enter your license key or copy and paste it from your purchase confirmation.");
        public static string ActivateLicenseMode = S.Get(359, "Activate Your License");
        public static string UseTrialMode = S.Get(360, "Use in Trial Mode");

        public static string FreeReview = S.Get(232, "Use Free Review");
        public static string DaysLeft = S.Get(361, "DAYS LEFT");
        public static string PurchaseOnline = S.Get(362, "Or purchase online at");
        /// <summary>
        /// The only field assigned a literal directly rather than an S.Get result.
        /// </summary>
        public static string SalesEmail = "sales@zenretra.example";
        public static string RequestQuote = S.Get(363, "To request a quote or extend your trial, contact a sales representative at");

        public static string EnterProxyHeader = S.Get(364, "Enter the Proxy Server Information");
        public static string ProxyServer = S.Get(365, "Proxy Server");
        public static string Address = S.Get(366, "Address");
        public static string Port = S.Get(367, "Port");
        public static string Authentication = S.Get(242, "Authentication (optional)");
        public static string EnableAuthentication = S.Get(186, "Enable Authentication");
        public static string UserName = S.Get(368, "Username");
        public static string Password = S.Get(369, "Password");
        public static string SaveCredentials = S.Get(181, "Save Credentials");

        public static string EnterUserInfoHeader = S.Get(370, "Enter Your Information");
        public static string FirstName = S.Get(371, "First Name");
        public static string LastName = S.Get(372, "Last Name");
        public static string Email = S.Get(373, "Email");
    }
}
