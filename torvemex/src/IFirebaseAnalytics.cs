/*
 * Firebase Analytics abstraction: a first-access call and named events with string parameters.
 */
using System;
using System.Collections.Generic;

namespace torvemex
{
    public interface IFirebaseAnalytics
    {
        void FirstAccsess();

        void SendEvent(String logname, Dictionary<String, String> param);
    }
}
