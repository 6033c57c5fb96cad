/*
 * Combines an image and a label into one tappable view. Its single tap recognizer raises
 * onImageBtn with the view, the tap arguments and Tag, so buttons sharing a handler can be told
 * apart by Tag.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace torvemex.src.main.views.parts
{
    /// <summary>
    /// 画像と文字のボタン. タップで onImageBtn(this, e, Tag) を通知する.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class imageButtonParts : ContentView
    {
        public event onImageBtn onImageBtn;

        /// <summary>
        /// 同じハンドラを共有するボタンの識別番号.
        /// </summary>
        public int Tag { get; set; }

        public imageButtonParts()
        {
            InitializeComponent();

            var tap = new TapGestureRecognizer();
            // With no subscriber the tap does nothing. Tag is read at tap time, so a value set
            // after construction is the one reported.
            tap.Tapped += (s, e) => onImageBtn?.Invoke(this, e, Tag);
            GestureRecognizers.Add(tap);
        }

        /// <summary>
        /// 画像リソース名.
        /// </summary>
        public string BackGroundImage
        {
            // Only a file-based source gives a name back; any other source type, or no source,
            // reads as null.
            get { return image.Source is FileImageSource file ? file.File : null; }
            set { image.Source = value; }
        }

        public string Text
        {
            get { return label.Text; }
            set { label.Text = value; }
        }

        /// <summary>
        /// "r,g,b,a" (0〜255).
        /// </summary>
        public string TextColor
        {
            set
            {
                // Needs four integer parts: "255,0,0,255" gives opaque red. Fewer parts or a
                // non-number make the setter throw.
                var c = value.Split(',');
                setTextColor(int.Parse(c[0]), int.Parse(c[1]), int.Parse(c[2]), int.Parse(c[3]));
            }
        }

        public double TextSize
        {
            get { return label.FontSize; }
            set { label.FontSize = value; }
        }

        public void setTextColor(int r, int g, int b, int a)
        {
            label.TextColor = Color.FromRgba(r, g, b, a);
        }
    }
}
