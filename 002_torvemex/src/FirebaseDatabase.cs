using Xamarin.Forms;
using System.Collections.Generic;

namespace torvemex
{
    /// <summary>
    /// Fira base database.
    /// </summary>
    public static class FiraBaseDatabase
    {
        /// <summary>
        /// Sets the value.
        /// </summary>
        /// <param name="path">Path.</param>
        /// <param name="name">Name.</param>
        /// <param name="param">Parametor.</param>
        public static void SetValue(string path,string name, Dictionary<string, string> param)
        {
            // Forwards the write to the platform IFiraBaseDatabase implementation; path, name and
            // parameters pass through unchanged.
            DependencyService.Get<IFiraBaseDatabase>(DependencyFetchTarget.GlobalInstance).SetValue(path, name, param);
        }
    }
}
