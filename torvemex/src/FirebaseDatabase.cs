using Xamarin.Forms;
using System.Collections.Generic;

namespace torvemex
{
    /// <summary>
    /// Firebase database.
    /// </summary>
    public static class FirebaseDatabase
    {
        /// <summary>
        /// Sets the value.
        /// </summary>
        /// <param name="path">Path.</param>
        /// <param name="name">Name.</param>
        /// <param name="param">Parametor.</param>
        public static void SetValue(string path,string name, Dictionary<string, string> param)
        {
            // Forwards the write to the platform IFirebaseDatabase implementation; path, name and
            // parameters pass through unchanged.
            DependencyService.Get<IFirebaseDatabase>(DependencyFetchTarget.GlobalInstance).SetValue(path, name, param);
        }
    }
}
