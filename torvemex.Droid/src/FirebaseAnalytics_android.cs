/*
 * Sends Firebase Analytics events from shared code. initialize stores one static FirebaseAnalytics
 * instance and tags the user with a release property. Both instance methods log through that
 * instance, so initialize must run before either of them.
 */
using System.Collections.Generic;
using Android.OS;
using torvemex.Droid;
using Firebase.Analytics;
using Xamarin.Forms;

[assembly: Dependency(typeof(FirebaseAnalytics_android))]
namespace torvemex.Droid
{
    public class FirebaseAnalytics_android : IFirebaseAnalytics
    {
        static Firebase.Analytics.FirebaseAnalytics m_analytics;

        public static void initialize(Android.Content.Context context)
        {
            m_analytics = Firebase.Analytics.FirebaseAnalytics.GetInstance(context);
            m_analytics.SetUserProperty("RELEASE", "APP_BUILD");
        }

        public void FirstAccsess()
        {
            var bundle = new Bundle();
            bundle.PutString("Event_type", "App_open");
            m_analytics.LogEvent("CustomEvent", bundle);
        }
        /// <summary>
        /// Keys and values are copied into two arrays, and a Dictionary enumerates Keys and Values
        /// in the same order, so index i pairs each key with its own value. An empty dictionary
        /// logs the event with an empty bundle.
        /// </summary>
        public void SendEvent(string logname, Dictionary<string, string> param)
        {
            string[] key = new string[param.Count];
            param.Keys.CopyTo(key, 0);

            string[] val = new string[param.Count];
            param.Values.CopyTo(val, 0);

            var bundle = new Bundle();
            for (int i = 0; i < param.Count; i++)
            {
                bundle.PutString(key[i], val[i]);
            }
            m_analytics.LogEvent(logname, bundle);
        }

    }
}
