/*
 * Shows the app's version and build text, logs a first-access analytics event, then loads remote
 * configuration on a background task before moving on to the next page.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace torvemex.page.loading
{
	[XamlCompilation( XamlCompilationOptions.Compile )]
	public partial class LoadingPage : ContentPage
	{

		public LoadingPage()
		{
			InitializeComponent();

			VERSION.Text = "Version " + Util.AppVersionName() + "\n" + "Build " + Util.AppVersionCode();

			/**********************************************/
			// アナリティクス
			Analytics();
			// Remote Config
			RemoteConfig();
			/**********************************************/
		}

		void Analytics()
		{
			FirebaseAnalytics.FirstAccsess();
		}

		void RemoteConfig()
		{
			Task.Run( async () => {
				PageManeger.Init();
				await Task.Delay( 100 );

				try{
					// The next page is opened with main set to false whether initialization
					// reports true, reports false or throws, so a config failure never blocks
					// startup.
					if( await FirebaseConfig.InitializeAsync() ){
						PageManeger.NextPage( this, main: false );
					}else{
						PageManeger.NextPage( this, main: false );
					}
				}catch( Exception ){
					PageManeger.NextPage( this, main: false );
				}
			} );
		}
	}
}
