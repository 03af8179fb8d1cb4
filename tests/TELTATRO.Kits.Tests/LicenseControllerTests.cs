/*
 * Checks LicenseController against a temporary data folder: trial countdown, persistence of wizard
 * data, refusal of unsigned keys and codes, status messages, the machine fingerprint, and the
 * floating key types that plug-ins refuse. xUnit creates a new instance for each test, so each
 * test has its own folder. A second controller created on the same folder is how a test checks
 * what the first one persisted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TELTATRO.ActivationCommonKit;
using TELTATRO.CoreKit;
using TELTATRO.LicensingKit;
using TELTATRO.Stubs.ActivationService;
using Xunit;

namespace TELTATRO.Kits.Tests
{
    public sealed class LicenseControllerTests : IDisposable
    {
        /// <summary>
        /// Created per test instance and deleted by Dispose after each test.
        /// </summary>
        readonly TempFolder mFolder = new TempFolder();

        public void Dispose()
        {
            mFolder.Dispose();
        }

        /// <summary>
        /// The default service address is loopback port 1. The test that needs a live service
        /// passes its own address.
        /// </summary>
        LicenseController NewController(string servicePath = "http://127.0.0.1:1/")
        {
            // Product TTST, version 2.1 and 30 trial days; a fresh controller therefore reports
            // TrialDaysLeft 30.
            return new LicenseController(mFolder.Path, "TTST", "Demo", new Version(2, 1), 30, servicePath);
        }

        /// <summary>
        /// The Internet road of the activation pages, against the stand-in service.
        /// </summary>
        [Fact]
        public async System.Threading.Tasks.Task InternetActivationIsRefusedByTheStandIn()
        {
            int port = ActivationCommonKitTests.FreeLoopbackPort();
            using (new RefusingActivationService(port))
            {
                LicenseController controller = NewController(string.Format("http://127.0.0.1:{0}", port));
                // The controller's ServiceClient.Path is reused, so the request goes to the
                // address given above, which has no trailing slash.
                AppActivation answer = await ActivationCommonKitTests.Activate(controller.ServiceClient.Path);

                // The refusal arrives as an answer with a status and no activation code. The
                // controller is not changed by it and stays unactivated.
                Assert.Equal(ActivationStatusCode.ActivationCodeInvalid, answer.Status);
                Assert.Null(answer.ActivationCode);
                Assert.Contains("refused", controller.GetActivationErrorMessage(answer.Status));
                Assert.False(controller.IsActivated);
            }
        }

        [Fact]
        public void TrialStartsOnceCountsDownAndEnds()
        {
            LicenseController controller = NewController();
            Assert.Equal(30, controller.TrialDaysLeft);

            // The end date is persisted: a new controller on the same folder reads 5 days left.
            // Passing null on the next step leaves the stored date as it was, so 5 remains.
            controller.ResetTrialKeyValues(DateTime.Now.AddDays(5));
            Assert.Equal(5, NewController().TrialDaysLeft);

            controller.ResetTrialKeyValues(null);
            Assert.Equal(5, NewController().TrialDaysLeft);

            // An end date one hour in the past gives less than one day left.
            controller.ResetTrialKeyValues(DateTime.Now.AddHours(-1));
            Assert.True(NewController().TrialDaysLeft < 1);
        }

        [Fact]
        public void WizardWritesAreReadBackByANewController()
        {
            LicenseController controller = NewController();
            Assert.False(controller.WasInTrial);
            Assert.Null(controller.UserLicenseRegistry.GetAttributeString(controller.LicenseKeyName));
            // Setting InTrial persists a marker. A new controller then reports WasInTrial true,
            // while its own InTrial starts false.
            controller.InTrial = true;

            var bag = new PropertyBag(DialogPropertyPath.Delimiter);
            bag["LicenseKey"] = "key";
            bag["EmailAddress"] = "ann@example.com";
            bag["ActivationMethod"] = "Phone";
            bag["ProxyPassword"] = "secret";
            // The data file is not saved explicitly in this test, yet the new controller reads
            // these values back.
            controller.DataFile.ActivationCodeXml = "code";
            controller.DataFile.EvaluationOnlineActivationChecks = 0;
            controller.DataFile.SetFromPropertyBag(bag);
            // Maps bag keys to registry attribute names. FirstName is mapped but absent from the
            // bag, so it reads back as null. ProxyPassword is in the bag but not in the map, so it
            // is never stored.
            var keysToPersist = new Dictionary<string, string>
            {
                ["LicenseKey"] = controller.LicenseKeyName,
                ["EmailAddress"] = controller.RegistryEmailAddress,
                ["FirstName"] = controller.RegistryFirstName,
                ["ActivationMethod"] = controller.RegistryActivationMethod
            };
            controller.UserLicenseRegistry.Set(bag, keysToPersist);

            LicenseController read = NewController();
            Assert.True(read.WasInTrial);
            Assert.False(read.InTrial);
            Assert.Equal("key", read.DataFile.LicenseKey);
            Assert.Equal("code", read.DataFile.ActivationCodeXml);
            Assert.Equal(0, read.DataFile.EvaluationOnlineActivationChecks);
            Assert.Equal("key", read.LicenseKeyValue);
            Assert.Equal("ann@example.com", read.EmailAddress);
            Assert.Equal("Phone", read.UserLicenseRegistry.GetAttributeString(read.RegistryActivationMethod));
            Assert.Null(read.FirstName);
            Assert.Null(read.UserLicenseRegistry.GetAttributeString("ProxyPassword"));
        }

        [Fact]
        public void NotActivatedWithoutAVerifiedCode()
        {
            LicenseController controller = NewController();
            Assert.False(controller.IsActivated);

            // The code matches this machine's fingerprint, the key's serial and product, and
            // version 2.1, and expires in 2099. It still does not activate, because neither the
            // key nor the code carries a valid signature.
            controller.DataFile.LicenseKey = ActivationCommonKitTests.UnsignedKey;
            controller.DataFile.ActivationCodeXml = string.Format(
                "<ActivationCode Serial=\"A1B2-C3D4\" Fingerprint=\"{0}\" Email=\"ann@example.com\" Product=\"TTST\" Major=\"2\" Minor=\"1\" " +
                "ExpirationType=\"Subscription\" Expires=\"2099-01-01\" />", LicenseController.MachineFingerprint);

            Assert.False(controller.IsActivated);
            Assert.Null(controller.ExpirationUI);
            Assert.Equal(ExpirationType.None, controller.ExpirationType);
        }

        [Theory]
        [InlineData("")]
        [InlineData("<LicenseKey")]
        [InlineData(ActivationCommonKitTests.UnsignedKey)]
        [InlineData(ActivationCommonKitTests.ForgedKey)]
        [InlineData("<LicenseKey Serial=\"A1B2-C3D4\" Product=\"OTHER\" Type=\"Subscription\" />")]
        public void KeysAndCodesTheVendorDidNotSignForThisProductAreRefused(string key)
        {
            LicenseController controller = NewController();
            // Renaming the element makes a matching unsigned, forged or wrong-product code; the
            // empty string stays empty.
            string code = key.Replace("LicenseKey", "ActivationCode");

            Assert.False(controller.VerifyUserKey(key));
            Assert.False(controller.IsEvaluationKey(key));
            Assert.False(controller.IsTrialExtender(key));
            // Fingerprint, email, product and version 2.1 all match NewController, so only the
            // missing or forged signature, or the product "OTHER", can cause the refusal.
            Assert.False(controller.VerifyActivationCode(code, key, LicenseController.MachineFingerprint, "ann@example.com", "TTST", 2, 1));
            Assert.False(controller.VerifyActivationCodeOffline(code, key, LicenseController.MachineFingerprint, "ann@example.com", "TTST", 2, 1));
        }

        [Fact]
        public void EachStatusHasItsOwnMessage()
        {
            LicenseController controller = NewController();
            var statuses = new[] { ActivationStatusCode.Pass, ActivationStatusCode.ResetTrial, ActivationStatusCode.Unknown,
                ActivationStatusCode.Error, ActivationStatusCode.Trial, ActivationStatusCode.Expired };

            // All six statuses must give different messages, while SubscriptionExpired shares the
            // message of Expired.
            Assert.Equal(statuses.Length, statuses.Select(controller.GetActivationErrorMessage).Distinct().Count());
            Assert.Equal(controller.GetActivationErrorMessage(ActivationStatusCode.Expired),
                controller.GetActivationErrorMessage(ActivationStatusCode.SubscriptionExpired));
        }

        [Fact]
        public void MachineFingerprintIsStableAndDiffersBetweenMachines()
        {
            // The static fingerprint equals the instance's MachineID. ComputeFingerprint gives the
            // same result for the same input and different results for different inputs.
            Assert.Equal(LicenseController.MachineFingerprint, NewController().MachineID);
            Assert.Equal(LicenseController.ComputeFingerprint("machine-a"), LicenseController.ComputeFingerprint("machine-a"));
            Assert.NotEqual(LicenseController.ComputeFingerprint("machine-a"), LicenseController.ComputeFingerprint("machine-b"));
        }

        [Theory]
        [InlineData(LicenseType.FloatingPerpetual, true)]
        [InlineData(LicenseType.FloatingSubscription, true)]
        [InlineData(LicenseType.Perpetual, false)]
        [InlineData(LicenseType.Subscription, false)]
        [InlineData(LicenseType.Evaluation, false)]
        [InlineData(LicenseType.TrialExtender, false)]
        public void PluginsRefuseFloatingKeys(LicenseType type, bool refused)
        {
            // Only the two floating types are refused for plug-ins; every other type listed passes
            // this check.
            Assert.Equal(refused, PluginLicenseController.IsUnsupportedFloatingKey(type));
        }
    }
}
