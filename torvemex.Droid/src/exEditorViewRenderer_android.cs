/*
 * Renders exEditorView with the stock Android editor renderer. The only change is a transparent
 * native background, which removes the default EditText background so the view behind shows
 * through. Property changes go straight to the base renderer.
 */
using System.ComponentModel;

using torvemex.libs.view;
using static torvemex.libs.view.exEditorView;

using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(torvemex.libs.view.exEditorView), typeof(torvemex.Droid.exEditorViewRenderer_android))]

namespace torvemex.Droid
{
    /// <summary>
    /// AndroidプラットフォームでexEditorViewの描画を行うクラス
    /// </summary>
    public class exEditorViewRenderer_android : EditorRenderer
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public exEditorViewRenderer_android() : base()
        {
        }

        /// <summary>
        /// Element（exEditorView）の状態が変更された後、最初のみ発生する描画
        /// </summary>
        /// <param name="e">Eventの引数</param>
        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);

            if(this.Control != null)
            {
                // The native EditText exists only after base.OnElementChanged, so the background
                // is set after that call.
                this.Control.SetBackgroundColor(Android.Graphics.Color.Transparent);
            }
        }

        /// <summary>
        /// Elementのプロパティが変更されたときに発生する描画
        /// </summary>
        /// <param name="sender">Senderオブジェクト</param>
        /// <param name="e">Eventの引数</param>
        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
        }
    }
}
