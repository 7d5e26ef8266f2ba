// Stand-in for Mono.Android's Android.Content.PM: the installed app's package facts, read from its AndroidManifest.xml.
using System;
using System.IO;
using System.Xml.Linq;
using StandIn;

namespace Android.Content.PM
{
    static class AppManifest
    {
        internal static readonly XNamespace Ns = "http://schemas.android.com/apk/res/android";

        internal static XElement Root => XElement.Load(Path.Combine(PhoneState.AppFolder, "Properties", "AndroidManifest.xml"));
    }

    public class PackageManager : Java.Lang.Object
    {
        public PackageInfo GetPackageInfo(string packageName, int flags)
        {
            var manifest = AppManifest.Root;
            // An unknown package throws InvalidOperationException in this stub, unlike Android,
            // which throws PackageManager.NameNotFoundException; flags are ignored.
            if (manifest.Attribute("package")?.Value != packageName)
                throw new InvalidOperationException("NameNotFoundException: " + packageName);
            return new PackageInfo { VersionName = manifest.Attribute(AppManifest.Ns + "versionName")?.Value };
        }
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string VersionName { get; set; }
    }

    public class ApplicationInfo : Java.Lang.Object
    {
        /// <summary>The application's label, else its package name.</summary>
        public string LoadLabel(PackageManager pm)
        {
            var manifest = AppManifest.Root;
            // The label attribute comes back exactly as written in this stub, unlike Android,
            // which resolves a resource reference.
            return manifest.Element("application")?.Attribute(AppManifest.Ns + "label")?.Value ?? manifest.Attribute("package")?.Value;
        }
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenLayout = 0x100,
        UiMode = 0x200,
        ScreenSize = 0x400,
        SmallestScreenSize = 0x800
    }
}
