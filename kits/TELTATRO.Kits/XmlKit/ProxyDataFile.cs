using System.IO;
using TELTATRO.CoreKit;

namespace TELTATRO.XmlKit
{
    /// <summary>
    /// The proxy server the licensing dialogs reach the activation service through, kept in
    /// Proxy.xml in the user's application data folder.
    /// </summary>
    public class ProxyDataFile : XmlDataFile
    {
        public ProxyDataFile()
            : base(new Url(Path.Combine(UserDataFolder, "Proxy.xml")))
        {
        }

        public bool UseProxyConnection
        {
            get { return GetBoolean("UseProxyConnection"); }
        }

        public bool EnableAuthentication
        {
            get { return GetBoolean("EnableAuthentication"); }
        }

        public string Address
        {
            get { return GetValue("Address"); }
        }

        public string Port
        {
            get { return GetValue("Port"); }
        }

        public string Username
        {
            get { return GetValue("Username"); }
        }

        public string Password
        {
            get { return GetValue("Password"); }
        }

        /// <summary>
        /// Takes the entries the proxy pages write. The user name and password are kept only when
        /// authentication is on and SaveCredentials is "True"; otherwise stored ones are dropped.
        /// </summary>
        public void SetFromPropertyBag(PropertyBag bag)
        {
            SetValue("UseProxyConnection", bag.GetBoolean("UseProxyConnection", false).ToString());
            SetValue("Address", bag.GetString("ProxyAddress"));
            SetValue("Port", bag.GetString("ProxyPort"));

            bool authentication = bag.GetBoolean("ProxyEnableAuthentication", false);
            SetValue("EnableAuthentication", authentication.ToString());

            bool keepCredentials = authentication && bag.GetBoolean("SaveCredentials", false);
            SetValue("Username", keepCredentials ? bag.GetString("ProxyUsername") : null);
            SetValue("Password", keepCredentials ? bag.GetString("ProxyPassword") : null);
        }
    }
}
