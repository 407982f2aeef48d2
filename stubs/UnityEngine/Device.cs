// Stand-ins for the sign-in service behind UnityEngine.Social and for the Android device behind
// AndroidJavaClass/AndroidJavaObject. Social signs in and answers true; the device answers AndroidHelper's
// calls from the package name, label and signature bytes in AndroidDevice, and only on the Android platform.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine
{
    public static class Social
    {
        class LocalUser : ILocalUser
        {
            public bool authenticated { get; set; }
            /// <summary>
            /// Sign-in here succeeds at once, with no account or dialog, and calls back before
            /// Authenticate returns.
            /// </summary>
            public void Authenticate(Action<bool> callback) { authenticated = true; Debug.Log("Social: signed in"); callback(true); }
        }
        static readonly LocalUser user = new LocalUser();
        static Social() { Engine.resetHooks += () => user.authenticated = false; }
        public static ILocalUser localUser => user;
        public static void ReportScore(long score, string board, Action<bool> callback) { Debug.Log($"Social: score {score} reported to {board}"); callback(true); }
        public static void ReportProgress(string achievement, double progress, Action<bool> callback) { Debug.Log($"Social: achievement {achievement} at {progress}"); callback(true); }
        public static void ShowLeaderboardUI() => Debug.Log("Social: leaderboard shown");
        public static void ShowAchievementsUI() => Debug.Log("Social: achievements shown");
    }

    public class AndroidJavaException : Exception { public AndroidJavaException(string message) : base(message) { } }

    public class AndroidJavaObject
    {
        internal readonly Dictionary<string, object> fields = new Dictionary<string, object>();
        internal readonly Dictionary<string, Func<object[], object>> methods = new Dictionary<string, Func<object[], object>>();
        public T Get<T>(string field) => (T)fields[field];
        public T Call<T>(string method, params object[] args) => (T)Call(method, args);
        public object Call(string method, params object[] args) =>
            methods.TryGetValue(method, out var m) ? m(args) : throw new AndroidJavaException("java.lang.NoSuchMethodError: " + method);
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
            if (Application.platform != RuntimePlatform.Android) throw new AndroidJavaException("no Java VM on " + Application.platform);
            if (className == "com.unity3d.player.UnityPlayer") fields["currentActivity"] = AndroidDevice.Activity();
        }
        public T GetStatic<T>(string field) => Get<T>(field);
    }

    /// <summary>The device: what the host sets is what the activity answers.</summary>
    public static class AndroidDevice
    {
        public static string packageName = "com.example.carfootball", label = "Car Football";
        public static byte[] signature = System.Text.Encoding.ASCII.GetBytes("device signature");

        static AndroidJavaObject Obj(params (string name, Func<object[], object> body)[] methods)
        {
            var o = new AndroidJavaObject();
            foreach (var m in methods) o.methods[m.name] = m.body;
            return o;
        }

        internal static AndroidJavaObject Activity()
        {
            // hashCode here reads the first four bytes of a SHA-1 of the signature bytes as an
            // int, whereas Android's Signature.hashCode hashes the byte array with
            // Arrays.hashCode, so the two numbers differ.
            var signatureObject = Obj(("hashCode", a => BitConverter.ToInt32(System.Security.Cryptography.SHA1.HashData(signature), 0)), ("toByteArray", a => signature));
            var packageManager = Obj(("getApplicationLabel", a => Obj(("toString", b => label))));
            packageManager.methods["getPackageInfo"] = a =>
            {
                if ((string)a[0] != packageName) throw new AndroidJavaException("android.content.pm.PackageManager$NameNotFoundException: " + a[0]);
                var info = Obj();
                info.fields["packageName"] = packageName;
                info.fields["applicationInfo"] = Obj();
                if (((int)a[1] & 64) != 0) info.fields["signatures"] = new[] { signatureObject };
                return info;
            };
            return Obj(("getPackageName", a => packageName), ("getPackageManager", a => packageManager),
                ("logAndroidErrorMessage", a => { Debug.Log("Android log: " + a[0]); return null; }));
        }
    }
}
