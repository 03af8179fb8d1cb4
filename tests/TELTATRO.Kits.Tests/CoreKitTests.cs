/*
 * Checks the shared helpers the wizard pages depend on. It covers how StringManager falls back to
 * the text it is given, how PropertyBag handles assignments, missing entries, removal and boolean
 * text, and how FileSystem.TryReadStringFromDisk handles a missing file, a folder, and a file
 * given as a file URI.
 */
using System.IO;
using TELTATRO.CoreKit;
using Xunit;

namespace TELTATRO.Kits.Tests
{
    public class CoreKitTests
    {
        /// <summary>
        /// Declares no texts of its own, so lookups keyed by this type return the fallback text
        /// passed in.
        /// </summary>
        abstract class Texts : StringManager
        {
        }

        [Fact]
        public void StringLookupFallsBackToTheGivenText()
        {
            Assert.Equal("TRIAL & ACTIVATION", StringManager.Get(typeof(Texts), 344, "TRIAL & ACTIVATION"));
            // The fallback is returned even when a list of cultures, here de-DE and fr, is given.
            Assert.Equal("Next", StringManager.Get(new StringList { "de-DE", "fr" }, typeof(Texts), 345, "Next"));
            Assert.Equal("Back", StringManager.GetSL(typeof(Texts), 346, "Back"));
        }

        [Fact]
        public void BagKeepsAnEntryWhenNullIsAssigned()
        {
            var bag = new PropertyBag(DialogPropertyPath.Delimiter);
            bag["ActivationMethod"] = "Internet";
            // Assigning null leaves the old value in place. To clear an entry, code must call
            // TryRemove.
            bag["ActivationMethod"] = null;

            Assert.Equal("Internet", bag.GetString("ActivationMethod"));
        }

        [Fact]
        public void BagGivesDefaultsForMissingEntriesAndRemovesOnce()
        {
            var bag = new PropertyBag(DialogPropertyPath.Delimiter);
            // A missing entry gives the supplied default through TryGetProperty, but null through
            // GetString.
            Assert.Equal("false", bag.TryGetProperty(new PropertyPath("SaveCredentials"), "false"));
            Assert.Null(bag.GetString("LicenseKey"));

            bag["SaveCredentials"] = "True";
            Assert.Equal("True", bag.TryGetProperty(new PropertyPath("SaveCredentials"), "false"));
            // Removal reports whether the entry existed: true the first time, false the second.
            // After that, the default comes back.
            Assert.True(bag.TryRemove(new PropertyPath("SaveCredentials")));
            Assert.False(bag.TryRemove(new PropertyPath("SaveCredentials")));
            Assert.Equal("false", bag.TryGetProperty(new PropertyPath("SaveCredentials"), "false"));
        }

        [Fact]
        public void BagReadsTheBooleanTextThePagesWrite()
        {
            var bag = new PropertyBag(DialogPropertyPath.Delimiter);
            // true.ToString() writes "True", while the next entry is written "false"; both cases
            // are read as booleans.
            bag["UseProxyConnection"] = true.ToString();
            bag["ProxyEnableAuthentication"] = "false";
            bag["ProxyPort"] = "8080";

            Assert.True(bag.GetBoolean("UseProxyConnection", false));
            Assert.False(bag.GetBoolean("ProxyEnableAuthentication", true));
            // "8080" is not boolean text, and the test expects the default passed, here true.
            Assert.True(bag.GetBoolean("ProxyPort", true));
            Assert.False(bag.GetBoolean("Missing", false));
        }

        [Fact]
        public void ReadingAFileThatCannotBeReadGivesNull()
        {
            using (var folder = new TempFolder())
            {
                string file = Path.Combine(folder.Path, "code.txt");
                // The file has not been written yet, and the next call names a folder; both give
                // null rather than an exception.
                Assert.Null(FileSystem.Shared.TryReadStringFromDisk(new Url(file)));
                Assert.Null(FileSystem.Shared.TryReadStringFromDisk(new Url(folder.Path)));

                File.WriteAllText(file, "<ActivationCode />");
                Assert.Equal("<ActivationCode />", FileSystem.Shared.TryReadStringFromDisk(new Url(new System.Uri(file).AbsoluteUri)));
            }
        }
    }
}
