/*
 * Points XDG_CONFIG_HOME at a new temporary folder before each test and restores the old value
 * afterwards, so ProxyDataFile writes to the test folder. The variable is process-wide while a
 * test runs. The tests check that saved proxy settings round-trip through a new ProxyDataFile,
 * that IsDirty changes only when a value changes, and that the user name and password are dropped
 * when SaveCredentials is "False".
 */
using System;
using TELTATRO.CoreKit;
using TELTATRO.XmlKit;
using Xunit;

namespace TELTATRO.Kits.Tests
{
    /// <summary>
    /// The proxy file lives in the user's application data folder, pointed here at a new folder.
    /// </summary>
    public sealed class ProxyDataFileTests : IDisposable
    {
        readonly TempFolder mFolder = new TempFolder();
        /// <summary>
        /// Field initializers run before the constructor body, so this captures the value before it
        /// is replaced; it may be null. Restoring null removes the variable again.
        /// </summary>
        readonly string mOldConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");

        public ProxyDataFileTests()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", mFolder.Path);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", mOldConfigHome);
            mFolder.Dispose();
        }

        /// <summary>
        /// The password has spaces at both ends; the test expects them back unchanged, so the
        /// password is not trimmed.
        /// </summary>
        static PropertyBag ProxyBag(string saveCredentials)
        {
            var bag = new PropertyBag(DialogPropertyPath.Delimiter);
            bag["UseProxyConnection"] = "True";
            bag["ProxyAddress"] = "proxy.example";
            bag["ProxyPort"] = "3128";
            bag["ProxyEnableAuthentication"] = "True";
            bag["ProxyUsername"] = "ann";
            bag["ProxyPassword"] = " secret ";
            bag["SaveCredentials"] = saveCredentials;
            return bag;
        }

        [Fact]
        public void SavedSettingsAreReadBackByANewFile()
        {
            var file = new ProxyDataFile();
            Assert.False(file.SourceUrl.DoesFileExist());
            file.SetFromPropertyBag(ProxyBag("True"));
            Assert.True(file.IsDirty);
            file.Save();

            var read = new ProxyDataFile();
            Assert.True(read.SourceUrl.DoesFileExist());
            Assert.True(read.UseProxyConnection);
            Assert.True(read.EnableAuthentication);
            Assert.Equal("proxy.example", read.Address);
            Assert.Equal("3128", read.Port);
            Assert.Equal("ann", read.Username);
            Assert.Equal(" secret ", read.Password);
            // A freshly loaded file is not dirty, and applying identical values leaves it clean;
            // only a real change sets IsDirty.
            Assert.False(read.IsDirty);

            read.SetFromPropertyBag(ProxyBag("True"));
            Assert.False(read.IsDirty);
        }

        [Fact]
        public void CredentialsAreDroppedUnlessTheUserSavesThem()
        {
            var file = new ProxyDataFile();
            file.SetFromPropertyBag(ProxyBag("True"));
            file.Save();

            file = new ProxyDataFile();
            file.SetFromPropertyBag(ProxyBag("False"));
            // Dirty because the stored user name and password are to be dropped. The
            // authentication flag itself stays True.
            Assert.True(file.IsDirty);
            file.Save();

            var read = new ProxyDataFile();
            Assert.True(read.EnableAuthentication);
            Assert.Null(read.Username);
            Assert.Null(read.Password);
        }
    }
}
