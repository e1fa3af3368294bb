/*
 * Exposes the embedded icon; each read of icon opens the manifest resource again and builds a new
 * Icon.
 */
using System.Drawing;

namespace WallpaperCacher.Properties
{
    internal class Resources
    {
        internal static Icon icon
        {
            get
            {
                return new Icon(typeof(Resources).Assembly.GetManifestResourceStream("WallpaperCacher.Properties.icon.ico"));
            }
        }
    }
}
