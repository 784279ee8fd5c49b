// Stand-in for the Android device that Unity's Java bridge reaches: the activity's package
// manager, with this game installed from Google Play and whatever packages a test installs.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        /// <summary>The packages installed beside the game.</summary>
        public static readonly List<string> InstalledPackages = new List<string>();

        readonly string kind;
        internal AndroidJavaObject(string kind) { this.kind = kind; }

        public T Call<T>(string method, params object[] args)
        {
            object result = null;
            switch (kind + "." + method)
            {
                case "activity.getPackageManager": result = new AndroidJavaObject("packageManager"); break;
                case "packageManager.getInstallerPackageName": result = (string)args[0] == Application.identifier ? "com.android.vending" : null; break;
                case "packageManager.getLaunchIntentForPackage":
                    string package = (string)args[0];
                    result = package == Application.identifier || InstalledPackages.Contains(package) ? new AndroidJavaObject("intent") : null;
                    break;
                default: throw new System.InvalidOperationException("No Java method " + kind + "." + method);
            }
            return (T)result;
        }
    }

    public sealed class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }

        public T GetStatic<T>(string field)
        {
            return (T)(object)new AndroidJavaObject("activity");
        }
    }
}
