/*
 * Shows the terms title and text from remote config and one button whose action depends on the
 * type passed to the constructor. In loading mode the button records agreement in the stored app
 * settings and moves to the next page. Otherwise it clears IsShow and closes the modal.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace torvemex.page.loading
{
	/// <summary>
	/// 利用規約画面. TYPE_LOADING は同意で APP.Contract を保存して次の画面へ、TYPE_SETTING は閲覧のみ.
	/// </summary>
	[XamlCompilation( XamlCompilationOptions.Compile )]
	public partial class TermsOfService : ContentPage
	{
		public const int TYPE_LOADING = 0;
		public const int TYPE_SETTING = 1;

		private int m_type;

		/** 表示中 */
		public bool IsShow { get; set; }

		public TermsOfService( int type )
		{
			InitializeComponent();

			m_type = type;
			if( m_type == TYPE_SETTING ){
				BUTTON.Text = "閉じる";
			}
		}

		/** 表示時に規約を読む (Remote Config の初期化後) */
		protected override void OnAppearing()
		{
			base.OnAppearing();
			Title = FirebaseConfig.GetString( FirebaseConfig.Key.TERMS_OF_SERVICE_TITLE );
			TERMS.Text = FirebaseConfig.GetString( FirebaseConfig.Key.TERMS_OF_SERVICE );
		}

		void onButton( object sender, EventArgs e )
		{
			if( m_type == TYPE_LOADING ){
				/** 利用規約同意を保存 */
				var jApp = (jsonApp)Json.buf2Json<jsonApp>( Storage.read( e_StoragePath.DOCUMENTS, jsonApp.NAME ), null ) ?? new jsonApp();
				// Reading the file first keeps the other saved settings. A null result starts from
				// a new object.
				jApp.Contract = true;
				Storage.write( Json.json2Buf( jApp ), e_StoragePath.DOCUMENTS, jsonApp.NAME );

				PageManeger.NextPage( this );
			}else{
				IsShow = false;
				Navigation.PopModalAsync( true );
			}
		}
	}
}
