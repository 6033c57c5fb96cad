/*
 * Firebase Remote Config abstraction: asynchronous initialize, string lookup by key and per-key
 * defaults.
 */
using System;
using System.Threading.Tasks;


namespace torvemex
{
    public interface IFirebaseConfig
    {
        Task<bool> initialize();

        String GetString( String key );

		void SetDefults( String key, String val );
    }
}
