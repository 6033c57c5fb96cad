/*
 * Renders exEntryView as an EditText that opens the soft keyboard on focus, shows no suggestions,
 * has no underline or padding and centres its text vertically; it also copies the view's
 * editorText into the control whenever ValueProperty changes.
 */
using System;
using System.ComponentModel;
using Android.Graphics;
using torvemex.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(torvemex.libs.view.exEntryView), typeof(exEntryViewRenderer_android))]

namespace torvemex.Droid
{
    public class exEntryViewRenderer_android : EntryRenderer
    {
        public exEntryViewRenderer_android() : base()
        {
        }

        //Page読込や値が変更される度に、実行される。
        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            // Control is null when the renderer has no native view, and then setup is skipped.
            if (Control != null)
            {
                Control.ShowSoftInputOnFocus = true;
                // A handler is attached every time this runs with a control present.
                Control.FocusChange += Control_FocusChange;
                // The no-suggestions flag is added to the input type the element set (password,
                // numeric, ...).
                Control.InputType |= Android.Text.InputTypes.TextFlagNoSuggestions;
                //下線消す
                Control.Background.SetColorFilter(Android.Graphics.Color.Transparent, PorterDuff.Mode.SrcIn);
                // Zero padding together with the transparent background removes the default inset
                // around the text.
                Control.SetPadding(0, 0, 0, 0);
                //垂直方向の配置
                Control.Gravity = Android.Views.GravityFlags.CenterVertical;
            }
        }
        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The base handles the Entry's own properties; ValueProperty changes are pushed to the
            // native control here.
            base.OnElementPropertyChanged(sender, e);
            // Other property changes are left to the base renderer.
            if (e.PropertyName.Equals(libs.view.exEntryView.ValueProperty.PropertyName))
            {
                var _View = (libs.view.exEntryView)Element;
                // The native text is taken from editorText, not from the bindable Value itself.
                Control.Text = _View.editorText;
            }
        }

        /// Control_FocusChange
        void Control_FocusChange(object sender, Android.Views.View.FocusChangeEventArgs e)
        {
        }
    }
}
