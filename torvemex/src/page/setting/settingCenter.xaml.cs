/*
 * Hosts a settingProfile view that fills an AbsoluteLayout and slides it vertically with 500 ms
 * SinInOut animations. Every resize re-applies the full-size bounds and slides the profile back to
 * the top. typeDevice pushes it down out of view.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using torvemex.page.setting;


using torvemex.page.setting.profile;
namespace torvemex.page.setting
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class settingCenter : ContentView
	{
        // プロフィール
        settingProfile m_Profile = new settingProfile();

		public settingCenter()
		{
			InitializeComponent ();

            this.SizeChanged += (object sender, EventArgs e) => 
            {
                // The width and height flags make the 1,1 size mean the full layout, while the 0,0
                // position stays absolute.
                AbsoluteLayout.SetLayoutFlags(m_Profile, AbsoluteLayoutFlags.WidthProportional | AbsoluteLayoutFlags.HeightProportional);
                AbsoluteLayout.SetLayoutBounds (m_Profile, new Rectangle(0, 0, 1, 1) );

                typeprofile();
            };

            // Added before initOverlay runs, so the profile becomes Children[0], which
            // settingHeader casts back to settingProfile.
            layout_settingCenter.Children.Add(m_Profile);

            settingViewMG.initOverlay(layout_settingCenter);
		}

		public void typeDevice(){
			// Offsets by the current layout height, so with a height of 600 the profile moves to
			// Y=600, just below the visible area.
			m_Profile.TranslateTo (0, layout_settingCenter.Height, 500, Easing.SinInOut).ContinueWith((arg2) =>
			{
			});
		}
		public void typeprofile(){
			m_Profile.TranslateTo (0, 0, 500, Easing.SinInOut).ContinueWith((arg) =>
			{
			});
		}
	}
}
