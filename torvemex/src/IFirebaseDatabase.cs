/*
 * Firebase Realtime Database abstraction that writes a string dictionary under a path and name.
 */
using System;
using System.Collections.Generic;

namespace torvemex
{
    public interface IFirebaseDatabase
    {
        void SetValue( String path, String name, Dictionary<String, String> param );
    }
}
