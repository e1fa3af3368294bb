/*
 * Tests for Cacher that run in a throwaway folder under the temp directory. Each test gets a fresh
 * instance whose constructor points LocalAppData and UserProfile at that folder and fills an asset
 * folder with two files, so Cacher reads and writes only there. The per-user Location registry
 * value is captured before the test and restored or removed in Dispose, because the tests
 * overwrite it.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace WallpaperCacher.Tests
{
    public class CacherTests : IDisposable
    {
        private string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        /// <summary>
        /// Field initializers run before the constructor, so this holds the user's real value, or
        /// null when none exists.
        /// </summary>
        private object storedlocation = Key().GetValue("Location");

        public CacherTests()
        {
            Environment.SetEnvironmentVariable("LocalAppData", root);
            Environment.SetEnvironmentVariable("UserProfile", root);
            // This is where the tests expect Cacher to read from under LocalAppData; the files a
            // and b have no extension and should arrive as a.jpg and b.jpg.
            string assetspath = root + "\\Packages\\Microsoft.Windows.ContentDeliveryManager_cw5n1h2txyewy\\LocalState\\Assets";
            Directory.CreateDirectory(assetspath);
            File.WriteAllText(assetspath + "\\a", "new a");
            File.WriteAllText(assetspath + "\\b", "new b");
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
            if (storedlocation == null)
            {
                // Passing false avoids an exception when the value is already absent.
                Key().DeleteValue("Location", false);
            }
            else
            {
                Key().SetValue("Location", storedlocation);
            }
        }

        private static RegistryKey Key()
        {
            // CreateSubKey opens the key or creates it, so Key works even on a machine where the
            // app has never run.
            return Registry.CurrentUser.CreateSubKey("Software\\NorbeFen\\WallpaperCacher");
        }

        [Fact]
        public void StartCopiesAssetsIntoStoredLocation()
        {
            string location = root + "\\cache";
            Key().SetValue("Location", location);

            Cacher cacher = new Cacher();

            Assert.Equal(location, cacher.storagepath);
            // Constructing the Cacher alone must copy every asset, adding .jpg to each name.
            Assert.Equal("new a", File.ReadAllText(location + "\\a.jpg"));
            Assert.Equal("new b", File.ReadAllText(location + "\\b.jpg"));
        }

        [Fact]
        public void FileAlreadyInLocationIsNotOverwritten()
        {
            string location = root + "\\cache";
            Directory.CreateDirectory(location);
            // An existing a.jpg must survive unchanged, while b.jpg, which is absent, must still
            // be copied.
            File.WriteAllText(location + "\\a.jpg", "old a");
            Key().SetValue("Location", location);

            new Cacher();

            Assert.Equal("old a", File.ReadAllText(location + "\\a.jpg"));
            Assert.Equal("new b", File.ReadAllText(location + "\\b.jpg"));
        }

        [Fact]
        public void FirstStartStoresDefaultLocation()
        {
            Key().DeleteValue("Location", false);

            Cacher cacher = new Cacher();

            // With no stored value, the default sits on the redirected UserProfile desktop and
            // must also be written back to the registry.
            string location = root + "\\Desktop\\Win10StartScreen";
            Assert.Equal(location, cacher.storagepath);
            Assert.Equal(location, Key().GetValue("Location"));
            Assert.True(File.Exists(location + "\\a.jpg"));
        }

        [Fact]
        public void SettingsSaveNewLocation()
        {
            Key().SetValue("Location", root + "\\cache");
            Cacher cacher = new Cacher();
            FormSettings formSettings = new FormSettings(cacher);
            formSettings.Show();

            string location = root + "\\other";
            // The test sets the text directly and clicks Save, which skips the folder dialog.
            formSettings.Controls.OfType<TextBox>().Single().Text = location;
            formSettings.Controls.OfType<Button>().Single(b => b.Text == "Save").PerformClick();

            Assert.Equal(location, cacher.storagepath);
            // A second Cacher reads from the registry, which proves the path was saved and not
            // just held in memory.
            Assert.Equal(location, new Cacher().storagepath);
            Assert.True(File.Exists(location + "\\a.jpg"));
        }
    }
}
