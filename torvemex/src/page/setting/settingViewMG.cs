/*
 * Static helpers that slide views in and out of an AbsoluteLayout used as an overlay host. addView
 * places a view one parent-height down and animates it up over one second. The removal methods
 * animate children back to zero translation over 500 ms, then remove them on the main thread once
 * the animation task ends. initOverlay stretches the layout over its parent; some removals then
 * shrink it to zero size.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin;
using Newtonsoft.Json;
using System.Net.Http;
using OxyPlot;
using OxyPlot.Annotations;
using OxyPlot.Axes;
using OxyPlot.Series;
using OxyPlot.Xamarin.Forms;
using Plugin.Geolocator;

namespace torvemex.page.setting
{
	public class settingViewMG
    {
		public static void initOverlay(AbsoluteLayout layout)
		{
			AbsoluteLayout.SetLayoutFlags(layout, AbsoluteLayoutFlags.All);
			AbsoluteLayout.SetLayoutBounds(layout, new Rectangle(0, 0, 1, 1));
		}
		public static void removeOverlay(AbsoluteLayout layout, int index)
		{
			layout.Children[index].TranslateTo(0, 0, 500, Easing.SinInOut).ContinueWith((arg) => {
				Device.BeginInvokeOnMainThread(() =>
					{
						// The list may shrink during the 500 ms animation, so the index is checked
						// again before removing.
						if(layout.Children.Count > index){
							layout.Children.RemoveAt(index);
						}
					});
			});
		}
		public static void removeOverlay(AbsoluteLayout layout, View view)
		{
			foreach (View v in layout.Children) {
				if (v.Equals (view)) {
					v.TranslateTo (0, 0, 500, Easing.SinInOut).ContinueWith ((arg) => {
						Device.BeginInvokeOnMainThread (() => {
							layout.Children.Remove (v);
						});
					});
				}
			}

		}
		public static void removeOverlay(AbsoluteLayout layout)
		{
			// Skips the last two children: with 5 children, i runs 0 to 2. Removal happens later,
			// so Count stays the same during the loop.
			for (int i = 0; i < layout.Children.Count - 2; i++) {
				// Declared inside the loop so each lambda removes its own view.
				var v = layout.Children [i];
				Device.BeginInvokeOnMainThread (() => {
					v.TranslateTo (0, 0, 500, Easing.SinInOut).ContinueWith ((arg) => {
						Device.BeginInvokeOnMainThread (() => {
							layout.Children.Remove (v);
							AbsoluteLayout.SetLayoutFlags (layout, AbsoluteLayoutFlags.All);
							AbsoluteLayout.SetLayoutBounds (layout, new Rectangle (0, 0, 0, 0));
						});
					});
				});
			}

		}
		public static void removeAllOverlay(AbsoluteLayout layout)
		{
			foreach (View v in layout.Children) {
				v.TranslateTo (0, 0, 500, Easing.SinInOut).ContinueWith ((arg) => {
					Device.BeginInvokeOnMainThread (() => {
						layout.Children.Remove (v);
						AbsoluteLayout.SetLayoutFlags (layout, AbsoluteLayoutFlags.All);
						AbsoluteLayout.SetLayoutBounds (layout, new Rectangle (0, 0, 0, 0));
					});
				});
			}

		}
		public static void addView(AbsoluteLayout layout, View view, View parent, string classname = null)
		{
			Device.BeginInvokeOnMainThread(() => 
				{
					// A child whose ClassId already equals classname blocks a second copy.
					if(classname != null) {
						foreach (View child in layout.Children)
						{
							var name = child.ClassId;
							if(name != null && name.Equals(classname)) {
								return;
							}
						}
					}
					view.ClassId = classname;
					AbsoluteLayout.SetLayoutFlags(view, AbsoluteLayoutFlags.HeightProportional | AbsoluteLayoutFlags.WidthProportional);
					// For a parent 600 high, the view starts at y 600 and is translated by -600,
					// ending at y 0.
					AbsoluteLayout.SetLayoutBounds(view, new Rectangle(0, parent.Height, 1, 1));
					layout.Children.Add(view);
					view.TranslateTo(0, -parent.Height, 1000, Easing.CubicInOut);
				});
		}
		public static void TranslateTo(View view, double x, double y)
		{
			// Moves y relative to one view height above the view's layout position.
			view.TranslateTo(x, -view.Height+y, 1000, Easing.CubicInOut);
		}
    }
}
