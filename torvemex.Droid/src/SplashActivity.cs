/*
 * Shows a full-screen launcher splash using the splash theme, then starts MainActivity after one
 * second from a background task; NoHistory keeps the splash activity off the back stack.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using System;

namespace torvemex.Droid
{
    [Activity(Label = "Torvemex", Theme = "@style/Theme.Splash", MainLauncher = true, NoHistory = true)]
    public class SplashActivity : Android.App.Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            // The window feature is requested before base.OnCreate, because Android only accepts
            // it before any content is set.
            RequestWindowFeature(Android.Views.WindowFeatures.NoTitle);
            Window.AddFlags(Android.Views.WindowManagerFlags.Fullscreen);

            base.OnCreate(savedInstanceState);
            Window.AddFlags(Android.Views.WindowManagerFlags.Fullscreen);
            System.Threading.Tasks.Task.Run(async () =>
            {
                await System.Threading.Tasks.Task.Delay(1000);
                StartActivity(typeof(MainActivity));

            });

        }
    }
}
