// Stand-ins for outside services and small libraries the game calls:
// GoogleMobileAds.Api (ad service: shows nothing, logs), GooglePlayGames (sign-in service: logs),
// GPG_CloudSaveSystem (cloud save over Play Games: keeps what is saved in memory and hands loaded data to PlayMan),
// AvoEx.AesEncryptor (real AES over the save string), HSBColor (real HSB to RGB) and
// UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager (virtual axes the host sets).
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder { public AdRequest Build() => new AdRequest(); }
    }

    public class InterstitialAd
    {
        readonly string unit;
        public InterstitialAd(string adUnitId) { unit = adUnitId; }
        /// <summary>
        /// Only logs, so no ad is fetched and Show below has nothing to display, unlike the ad
        /// service, whose LoadAd requests an ad over the network.
        /// </summary>
        public void LoadAd(AdRequest request) => Debug.Log("Ads: interstitial requested for " + unit);
        public void Show() => Debug.Log("Ads: interstitial shown");
    }
}

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public bool savedGames;
        public class Builder
        {
            readonly PlayGamesClientConfiguration config = new PlayGamesClientConfiguration();
            public Builder EnableSavedGames() { config.savedGames = true; return this; }
            public PlayGamesClientConfiguration Build() => config;
        }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        public static bool DebugLogEnabled;
        public static void InitializeInstance(BasicApi.PlayGamesClientConfiguration config) => Debug.Log("Play Games: initialized, saved games " + config.savedGames);
        /// <summary>
        /// Returns a new object on each call and changes nothing else, whereas Play Games makes its
        /// shared instance the active Social platform.
        /// </summary>
        public static PlayGamesPlatform Activate() { Debug.Log("Play Games: activated"); return new PlayGamesPlatform(); }
    }
}

public class GPG_CloudSaveSystem
{
    internal static GPG_CloudSaveSystem instance;
    public static GPG_CloudSaveSystem Instance => instance ?? (instance = new GPG_CloudSaveSystem());
    public string saveString;
    string cloud;
    public void SaveToCloud() { cloud = saveString; Debug.Log("Cloud save: saved"); }
    public void LoadFromCloud()
    {
        Debug.Log(cloud == null ? "Cloud save: nothing saved" : "Cloud save: loaded");
        if (cloud != null) PlayMan.perform.OnSucessfullyLoadedData(cloud);
    }
    // The saved-games screen: the player picks the cloud save, which is loaded.
    public void showUI() => LoadFromCloud();
}

namespace AvoEx
{
    public static class AesEncryptor
    {
        static readonly byte[] key = SHA256.HashData(Encoding.UTF8.GetBytes("car football save data"));

        public static string Encrypt(string plain)
        {
            using var aes = Aes.Create();
            aes.Key = key;
            byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(plain), aes.IV);
            var all = new byte[aes.IV.Length + cipher.Length];
            aes.IV.CopyTo(all, 0);
            cipher.CopyTo(all, aes.IV.Length);
            return Convert.ToBase64String(all);
        }

        public static string Decrypt(string encrypted)
        {
            byte[] all = Convert.FromBase64String(encrypted);
            using var aes = Aes.Create();
            aes.Key = key;
            return Encoding.UTF8.GetString(aes.DecryptCbc(all.AsSpan(16).ToArray(), all.AsSpan(0, 16).ToArray()));
        }
    }
}

public struct HSBColor
{
    public float h, s, b, a;
    public HSBColor(float h, float s, float b, float a = 1) { this.h = h; this.s = s; this.b = b; this.a = a; }

    public Color ToColor()
    {
        float sector = Mathf.Repeat(h, 1) * 6, f = sector - (int)sector;
        float p = b * (1 - s), q = b * (1 - s * f), t = b * (1 - s * (1 - f));
        switch ((int)sector)
        {
            case 0: return new Color(b, t, p, a);
            case 1: return new Color(q, b, p, a);
            case 2: return new Color(p, b, t, a);
            case 3: return new Color(p, q, b, a);
            case 4: return new Color(t, p, b, a);
            default: return new Color(b, p, q, a);
        }
    }
}

namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        public static float GetAxis(string name) => axes.TryGetValue(name, out var v) ? v : 0;
        public static void SetAxis(string name, float value) => axes[name] = value;
    }
}
