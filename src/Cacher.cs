/*
 * Runs as a tray-only application context that copies every file in the Windows content delivery
 * assets folder into a storage folder, adding a .jpg extension. The constructor builds the tray
 * menu and reads the storage path from the current user's registry. If that path is empty, it
 * saves a Desktop default. It then runs one copy pass and starts an hourly timer. Startup, timer
 * ticks and the Cache Now item all call the same copy routine, and each shows any exception in a
 * message box.
 */
using System;
using System.Windows.Forms;
using System.IO;
using Microsoft.Win32;
using WallpaperCacher;

namespace WallpaperCacher
{
    public class Cacher : ApplicationContext
    {
        private FormSettings formSettings;

        private NotifyIcon notifyIcon;
        private ContextMenu contextMenu;
        private Timer timer;

        private string localdatapath;
        private string temppath;
        private string assetspath;
        /// <summary>
        /// Destination folder. It is public, and the settings form receives this instance, so that
        /// form can reach it. It stays empty until LoadSettings reads the registry value.
        /// </summary>
        public string storagepath;

        public Cacher()
        {
            contextMenu = new ContextMenu();
            MenuItem menuItemCacheNow = new MenuItem();
            menuItemCacheNow.Text = "&Cache Now";
            menuItemCacheNow.Click += new EventHandler(menuItemCacheNow_Click);
            contextMenu.MenuItems.Add(menuItemCacheNow);
            MenuItem menuItemSettings = new MenuItem();
            menuItemSettings.Text = "&Settings";
            menuItemSettings.Click += new EventHandler(menuItemSettings_Click);
            contextMenu.MenuItems.Add(menuItemSettings);
            contextMenu.MenuItems.Add("-");
            MenuItem menuItemClose = new MenuItem();
            menuItemClose.Text = "E&xit";
            menuItemClose.Click += new EventHandler(menuItemClose_Click);
            contextMenu.MenuItems.Add(menuItemClose);

            notifyIcon = new NotifyIcon();
            notifyIcon.Icon = WallpaperCacher.Properties.Resources.icon;
            notifyIcon.ContextMenu = contextMenu;
            notifyIcon.Visible = true;
            notifyIcon.DoubleClick += new EventHandler(notifyIcon_DoubleClick);

            timer = new Timer();
            // 3600000 ms is 60 × 60 × 1000, so the timer ticks once an hour.
            timer.Interval = 3600000;
            timer.Tick += new EventHandler(timer_Tick);
            
            localdatapath = Environment.ExpandEnvironmentVariables("%LocalAppData%");
            temppath = Environment.ExpandEnvironmentVariables("%Temp%");
            assetspath = localdatapath + "\\Packages\\Microsoft.Windows.ContentDeliveryManager_cw5n1h2txyewy\\LocalState\\Assets";

            // The settings must be loaded before the empty check below, since LoadSettings is what
            // fills storagepath.
            LoadSettings();

            // GetValue returns the "" default when the Location value is missing. On a first run,
            // the default path is therefore written back so later starts read it.
            if (storagepath == "")
            {
                string userpath = Environment.ExpandEnvironmentVariables("%UserProfile%");
                storagepath = userpath + "\\Desktop\\Win10StartScreen";
                SaveSettings();
            }


            try 
            {    
                CacheWallpapers();

                // The timer is started only after the first pass returns without throwing.
                timer.Start();                
            }
            catch (Exception ex)
            {
                MessageBox.Show("An error occurred running the Wallpaper Cacher:\r\n" + ex.Message, "Wallpaper Cacher", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }              
        }

        public void LoadSettings()
        {
            // CreateSubKey opens the key, or creates it if absent, so reading works even before
            // anything was saved.
            RegistryKey key = Registry.CurrentUser.CreateSubKey("Software\\NorbeFen\\WallpaperCacher");
            storagepath = (string)key.GetValue("Location", "");    
        }
        public void SaveSettings()
        {
            RegistryKey key = Registry.CurrentUser.CreateSubKey("Software\\NorbeFen\\WallpaperCacher");
            key.SetValue("Location", storagepath, RegistryValueKind.String);
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            try
            {
                CacheWallpapers();
            }
            catch (Exception ex)
            {
                MessageBox.Show("An error occurred running the Wallpaper Cacher:\r\n" + ex.Message, "Wallpaper Cacher", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Creates the storage folder if needed, then copies each asset file not already present.
        /// For example, an asset named abc becomes storagepath\abc.jpg. Files that already exist
        /// are left alone, so repeated passes copy only new assets.
        /// </summary>
        private void CacheWallpapers()
        {
            bool folderexists = Directory.Exists(storagepath);
            if (!folderexists)
            {
                Directory.CreateDirectory(storagepath);
            }

            string[] assetfiles = Directory.GetFiles(assetspath);
            foreach (string assetfile in assetfiles)
            {
                string assetfilename = Path.GetFileName(assetfile);
                string sourcefile = assetspath + "\\" + assetfilename;
                string destinationfile = storagepath + "\\" + assetfilename + ".jpg";

                bool fileexists = File.Exists(destinationfile);
                if (!fileexists)
                {
                    // The overwrite flag is false, and the existence check above skips files that
                    // are already there.
                    File.Copy(sourcefile, destinationfile, false);
                }                
            }
        }

        private void notifyIcon_DoubleClick(object sender, EventArgs e)
        {
            ShowSettings();
        }
        private void menuItemSettings_Click(object sender, EventArgs e)
        {
            ShowSettings();
        }
        private void ShowSettings()
        {
            // Each call creates and shows a new form and replaces the stored reference.
            formSettings = new FormSettings(this);
            formSettings.Show();            
        }
        private void menuItemCacheNow_Click(object sender, EventArgs e)
        {
            try
            {
                CacheWallpapers();

                MessageBox.Show("Successfully cached wallpapers.", "Wallpaper Cacher", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show("An error occurred running the Wallpaper Cacher:\r\n" + ex.Message, "Wallpaper Cacher", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        private void menuItemClose_Click(object sender, EventArgs e)
        {
            // Hiding the icon before exiting keeps it from lingering in the notification area.
            notifyIcon.Visible = false;

            Application.Exit();
        }
    }
}
