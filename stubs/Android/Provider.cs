// Stand-in for Android.Provider.Settings.Secure: ANDROID_ID, one id that stays the same on this
// machine.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Android.Content;

namespace Android.Provider
{
    public static class Settings
    {
        public static class Secure
        {
            public const string AndroidId = "android_id";

            public static string GetString(ContentResolver resolver, string name)
            {
                if (name != AndroidId)
                    return null;
                // 16 hex digits, as on a phone, made from this machine's id.
                var machine = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
                var hash = SHA256.HashData(Encoding.UTF8.GetBytes(machine));
                return Convert.ToHexString(hash, 0, 8).ToLowerInvariant();
            }
        }
    }
}
