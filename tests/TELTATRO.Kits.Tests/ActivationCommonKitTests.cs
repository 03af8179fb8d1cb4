/*
 * Checks the activation client against a service that is missing or listens on the wrong path, and
 * checks that licence keys without a valid vendor signature are refused. It also checks the
 * integer and email validators. FreeLoopbackPort, Activate, UnsignedKey and ForgedKey are internal
 * because LicenseControllerTests reuses them to drive RefusingActivationService and the
 * controller's checks.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using TELTATRO.ActivationCommonKit;
using TELTATRO.AppKit;
using TELTATRO.Stubs.ActivationService;
using Xunit;

namespace TELTATRO.Kits.Tests
{
    public class ActivationCommonKitTests
    {
        /// <summary>
        /// Well-formed XML with serial, product and type, but no signature. Every verification must
        /// refuse it even though its type reads Subscription.
        /// </summary>
        internal const string UnsignedKey = "<LicenseKey Serial=\"A1B2-C3D4\" Product=\"TTST\" Type=\"Subscription\" />";

        /// <summary>
        /// The key above with a signature element whose value the vendor never made.
        /// </summary>
        internal const string ForgedKey =
            "<LicenseKey Serial=\"A1B2-C3D4\" Product=\"TTST\" Type=\"Subscription\">" +
            "<Signature xmlns=\"http://www.w3.org/2000/09/xmldsig#\"><SignedInfo>" +
            "<CanonicalizationMethod Algorithm=\"http://www.w3.org/TR/2001/REC-xml-c14n-20010315\" />" +
            "<SignatureMethod Algorithm=\"http://www.w3.org/2001/04/xmldsig-more#rsa-sha256\" />" +
            "<Reference URI=\"\"><Transforms><Transform Algorithm=\"http://www.w3.org/2000/09/xmldsig#enveloped-signature\" /></Transforms>" +
            "<DigestMethod Algorithm=\"http://www.w3.org/2001/04/xmlenc#sha256\" /><DigestValue>AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAA=</DigestValue></Reference>" +
            "</SignedInfo><SignatureValue>AAAA</SignatureValue></Signature></LicenseKey>";

        /// <summary>
        /// Port 0 makes the operating system pick a free loopback port. The listener is stopped
        /// before returning, so the caller can bind the same port.
        /// </summary>
        internal static int FreeLoopbackPort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        internal static System.Threading.Tasks.Task<AppActivation> Activate(string servicePath)
        {
            var client = new ActivationClient(servicePath, null);
            return client.ActivateProduct(UnsignedKey, "TTST", new UpdateVersion(new Version(2, 1, 0, 5)), "F1-F2", "host",
                "", "ann@example.com", "Ann", "Lee", "", ActivationCode.CurrentActivationRequestVersion);
        }

        [Fact]
        public async System.Threading.Tasks.Task UnreachableOrWrongServiceFailsTheTask()
        {
            int port = FreeLoopbackPort();
            // Nothing listens on the port yet, so the request itself fails.
            await Assert.ThrowsAsync<HttpRequestException>(() => Activate(string.Format("http://127.0.0.1:{0}/", port)));

            using (new RefusingActivationService(port))
            {
                // The service is listening now, but a request under /missing/ still ends in
                // HttpRequestException. The root path instead gives an answer with a status, as
                // LicenseControllerTests shows.
                await Assert.ThrowsAsync<HttpRequestException>(() => Activate(string.Format("http://127.0.0.1:{0}/missing/", port)));
            }
        }

        [Theory]
        [InlineData(null)]
        [InlineData("")]
        [InlineData("ABCD-EFGH-IJKL-MNOP")]
        [InlineData("<LicenseKey Serial=\"1\"")]
        [InlineData(UnsignedKey)]
        [InlineData(ForgedKey)]
        public void KeysTheVendorDidNotSignAreRefused(string key)
        {
            // Null, empty, serial-like text, truncated XML, the unsigned key and the forged key
            // all give Unknown. None counts as an evaluation or trial-extending key, so without a
            // valid signature the key's own Type attribute is not believed.
            Assert.False(LicenseKey.VerifyLicenseKey(key));
            Assert.Equal(LicenseType.Unknown, LicenseKey.GetLicenseType(key));
            Assert.False(LicenseKey.IsEvaluationKey(key));
            Assert.False(LicenseKey.IsTrialExtendingKey(key));
        }

        [Fact]
        public void PortMustBeAWholeNumber()
        {
            // The second argument decides whether empty text is allowed: false refuses "", and
            // true accepts it.
            var port = new IntegerValidator("Port", false);
            Assert.True(port.TryValidate("8080"));
            Assert.False(port.TryValidate(""));
            Assert.False(port.TryValidate("80a"));
            Assert.False(port.TryValidate("3.5"));
            // This is all digits but exceeds int.MaxValue (2147483647), and it is still refused.
            Assert.False(port.TryValidate("99999999999"));
            Assert.True(new IntegerValidator("Port", true).TryValidate(""));
        }

        [Theory]
        [InlineData("ann@example.com", true)]
        [InlineData("ann.lee+licensing@mail.example.co.uk", true)]
        [InlineData("", false)]
        [InlineData("ann", false)]
        [InlineData("ann@example", false)]
        [InlineData("ann lee@example.com", false)]
        [InlineData("Ann <ann@example.com>", false)]
        [InlineData("ann@example.com;bob@example.com", false)]
        public void EmailMustBeOneAddress(string email, bool valid)
        {
            // Uses the same arguments as PluginEnterUserInformationPage, so these cases describe
            // what that page accepts.
            Assert.Equal(valid, new EmailAddressValidator("Email Address", false, false).TryValidate(email));
        }
    }
}
