/*
 * Writes a flat string map to the Firebase Realtime Database at the location path + "/" + name,
 * replacing whatever is stored there.
 */
using System;
using System.Collections.Generic;
using torvemex.Droid;
using Xamarin.Forms;

[assembly: Dependency(typeof(FirebaseDatabase_droid))]
namespace torvemex.Droid
{
    public class FirebaseDatabase_droid : IFirebaseDatabase
    {

        public void SetValue(string path,string name, Dictionary<string, string> param)
        {
            Firebase.Database.DatabaseReference db = Firebase.Database.FirebaseDatabase.Instance.GetReference(path + "/" + name);
            // Keys and values are paired by index, because Dictionary enumerates Keys and Values
            // in the same order. For example, {"a":"1"} with path "users" and name "u1" writes a=1
            // under users/u1.
            string[] key = new string[param.Count];
            param.Keys.CopyTo(key, 0);

            string[] val = new string[param.Count];
            param.Values.CopyTo(val, 0);

            var p = new Java.Util.HashMap();
            for (int i = 0; i < param.Count; i++)
            {
                p.Put(key[i],val[i]);
            }
            db.SetValue(p);
        }
    }
}
