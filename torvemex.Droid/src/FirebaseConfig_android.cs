/*
 * Wraps Firebase Remote Config. SetDefults collects default values, initialize installs them and
 * then fetches and activates the remote values, and GetString reads the active value for a key.
 * Defaults must be added before initialize, because it hands the dictionary over only once.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using torvemex.Droid;
using Firebase.RemoteConfig;
using Java.Lang;
using Xamarin.Forms;

[assembly: Dependency(typeof(FirebaseConfig_android))]
namespace torvemex.Droid
{
    public class FirebaseConfig_android : IFirebaseConfig
    {
        /// <summary>
        /// Defaults are keyed by parameter name; SetDefults uses Add, so adding the same key twice
        /// throws.
        /// </summary>
        Dictionary<string, Java.Lang.Object> defults = new Dictionary<string, Java.Lang.Object>();
        public async Task<bool> initialize()
        {
            var configSettings = new FirebaseRemoteConfigSettings.Builder()
            .SetDeveloperModeEnabled(false)
            .Build();
            FirebaseRemoteConfig.Instance.SetConfigSettings(configSettings);
            FirebaseRemoteConfig.Instance.SetDefaults(defults);
            await Task.Run(async () =>
            {
                // Activation runs in the continuation, after the fetch task completes, whether the
                // fetch succeeded or failed.
                await FirebaseRemoteConfig.Instance.FetchAsync().ContinueWith(arg => { FirebaseRemoteConfig.Instance.ActivateFetched(); });
            });
            if (FirebaseRemoteConfig.Instance.Info.LastFetchStatus == -1) return true;
            else return false;
        }
        public string GetString(string key)
        {
            return FirebaseRemoteConfig.Instance.GetString(key);
        }
        public void SetDefults(string key, string val)
        {
            defults.Add(key, val);
        }
    }
}
