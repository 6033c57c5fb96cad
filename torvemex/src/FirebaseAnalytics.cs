/*
 * Static entry points that fetch the platform IFirebaseAnalytics implementation from
 * DependencyService as one shared global instance and pass each call straight to it, adding no
 * logic of their own.
 */
using Xamarin.Forms;
using System.Collections.Generic;

namespace torvemex
{
	public static class FirebaseAnalytics
	{

		/// <summary>
		/// 初回起動
		/// </summary>
		public static void FirstAccsess()
		{
			DependencyService.Get<IFirebaseAnalytics>(DependencyFetchTarget.GlobalInstance).FirstAccsess();
		}

		/// <summary>
		/// イベント送信
		/// </summary>
		/// <param name="logname">イベント名.</param>
		/// <param name="param">パラメータ</param>
		public static void SendEvent(string logname,Dictionary<string , string> param)
		{
			// The event name and parameters are forwarded unchanged, with no checks here.
			DependencyService.Get<IFirebaseAnalytics>(DependencyFetchTarget.GlobalInstance).SendEvent(logname,param);
		}
	}
}
