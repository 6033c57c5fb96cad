/*
 * Runs a step-by-step setup carousel for a Bluetooth sensor device. Each page is built from the
 * entries at the same index in parallel tables, and the constructor's type picks the range of
 * pages: the full tutorial, the first four pairing pages, or only the video and sensor-practice
 * pages. The PositionSelected handler reacts to certain positions by starting BLE pairing, opening
 * a classic Bluetooth link or showing overlay controls. BluetoothDelegate callbacks move the
 * carousel forward or back and, once a link is up on the practice page, start a timed logging
 * session. Received bytes are parsed into five channels, summed in pairs and drawn as rolling line
 * series whose vertical range the slider scales.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CarouselView.FormsPlugin.Abstractions;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using OxyPlot.Xamarin.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace torvemex.page.tutorial
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class tutorialCenter : ContentView, BluetoothDelegate
    {
        /// <summary>
        /// One carousel page: an AbsoluteLayout whose children bind to a page's plain properties.
        /// The carousel's item template creates a fresh tutorialView and sets its binding context
        /// to an item from listItems, which is itself a tutorialView, so IMAGE, TEXT, URL and the
        /// flags are read from that item. They raise no change notification, so they must be set
        /// before the item is added.
        /// </summary>
        private class tutorialView : AbsoluteLayout
        {
            public Image TutorialImage;
            /// <summary>
            /// Lower image, shown only on pages whose imagesBottom entry is non-empty; its size
            /// comes from IMAGEBOTTOMSCALE.
            /// </summary>
            public Image TutoriaBottomlImage;
            public Label TutorialLabel;
            public WebView TutorialWebView;
            /// <summary>
            /// Gray box drawn just behind the web view; it shares URLVISIBLE so both appear and
            /// disappear together.
            /// </summary>
            public BoxView TutorialWebBoxView;
            public string IMAGE { get; set; }
            public bool IMAGEVISIBLE { get; set; }

            public string IMAGEBOTTOM { get; set; }
            public bool IMAGEBOTTOMVISIBLE { get; set; }
            /// <summary>
            /// Only page 4 has both a bottom image and a non-zero scale (1.0); where the name is
            /// empty the image is hidden whatever its scale.
            /// </summary>
            public double IMAGEBOTTOMSCALE { get; set; }

            public string TEXT { get; set; }

            public string URL { get; set; }
            public bool URLVISIBLE { get; set; }

            /// <summary>
            /// Builds the five children with placeholder content that the bindings replace once the
            /// carousel sets the binding context.
            /// </summary>
            public tutorialView ()
            {

                this.TutorialImage = new Image {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Source = "tutorial_step1",
                    Aspect = Aspect.AspectFit
                };
                this.TutorialImage.SetBinding (Image.SourceProperty, "IMAGE");
                this.TutorialImage.SetBinding (VisualElement.IsVisibleProperty, "IMAGEVISIBLE");

                this.TutoriaBottomlImage = new Image {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Source = "tutorial_step1",
                    Aspect = Aspect.AspectFit,
                    Scale = 1.0
                };
                this.TutoriaBottomlImage.SetBinding (Image.SourceProperty, "IMAGEBOTTOM");
                this.TutoriaBottomlImage.SetBinding (VisualElement.IsVisibleProperty, "IMAGEBOTTOMVISIBLE");
                this.TutoriaBottomlImage.SetBinding (VisualElement.ScaleProperty, "IMAGEBOTTOMSCALE");

                this.TutorialLabel = new Label {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Color.Transparent,
                    VerticalTextAlignment = TextAlignment.Start,
                    HorizontalTextAlignment = TextAlignment.Center,
                    TextColor = Color.Black,
                    Text = "tutorial_step1",
                };

                this.TutorialLabel.SetBinding (Label.TextProperty, "TEXT");

                this.TutorialWebView = new WebView {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Color.White,
                };
                this.TutorialWebView.SetBinding (WebView.SourceProperty, "URL");
                this.TutorialWebView.SetBinding (VisualElement.IsVisibleProperty, "URLVISIBLE");

                this.TutorialWebBoxView = new BoxView {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Color = Color.Gray,
                };
                this.TutorialWebBoxView.SetBinding (VisualElement.IsVisibleProperty, "URLVISIBLE");

                // With AbsoluteLayoutFlags.All a child of height h at proportional y starts at
                // y*(1-h). The top image (y 0.15, h 0.3) therefore spans 0.105 to 0.405 of the
                // page height, and the bottom image (y 0.95, h 0.3) spans 0.665 to 0.965.
                SetLayoutFlags (this.TutorialImage, AbsoluteLayoutFlags.All);
                SetLayoutBounds (this.TutorialImage, new Rectangle (0.5, 0.15, 0.7, 0.3));

                SetLayoutFlags (this.TutoriaBottomlImage, AbsoluteLayoutFlags.All);
                SetLayoutBounds (this.TutoriaBottomlImage, new Rectangle (0.5, 0.95, 0.7, 0.3));

                SetLayoutFlags (this.TutorialWebView, AbsoluteLayoutFlags.All);
                SetLayoutBounds (this.TutorialWebView, new Rectangle (0.5, 0.2, 0.9, 0.4));

                SetLayoutFlags (this.TutorialWebBoxView, AbsoluteLayoutFlags.All);
                // The box is 0.01 wider and taller than the web view and shares its centre, so a
                // thin gray edge shows around the video.
                SetLayoutBounds (this.TutorialWebBoxView, new Rectangle (0.5, 0.2, 0.91, 0.41));

                SetLayoutFlags (this.TutorialLabel, AbsoluteLayoutFlags.All);
                // The label's box starts at 0.4*(1-0.7) = 0.12 of the height, inside the top
                // image's area; the leading newlines in the texts table push the visible words
                // below the picture.
                SetLayoutBounds (this.TutorialLabel, new Rectangle (0.5, 0.4, 0.6, 0.7));

                // Add order sets stacking: later children draw on top, so the web view sits above
                // its gray box, and both cover the label and images where they overlap.
                this.Children.Add (this.TutorialImage);
                this.Children.Add (this.TutoriaBottomlImage);
                this.Children.Add (this.TutorialLabel);
                this.Children.Add (this.TutorialWebBoxView);
                this.Children.Add (this.TutorialWebView);
            }

        }

        /// <summary>
        /// Pages shown by the carousel; filled once in initTutorial and edited in place on Android
        /// to rebuild the video page.
        /// </summary>
        private ObservableCollection<tutorialView> listItems;

        /// <summary>
        /// Replaced in init; the instance created in the constructor is overwritten before it is
        /// used.
        /// </summary>
        CarouselViewControl myCarousel;

        /// <summary>
        /// Classic Bluetooth target, built from the stored pairing record in initBT and rebuilt
        /// after a confirmed BLE pairing.
        /// </summary>
        BtDeviceParam m_deviceParam;

        public bool BUTTON_BUDGOOD_VISIBLE { get; set; }

        /// <summary>
        /// Source for the sensor-logging task; SensorStart replaces it on each run and Cancel
        /// signals whichever one is current.
        /// </summary>
        CancellationTokenSource cancelSource;
        CancellationToken cancelToken;

        const string URL_FAQ = "https://www.vendor.example/?page_id=746";
        /// <summary>
        /// Index of the practice page in the full tutorial; OnConnectedClassic starts logging only
        /// when the carousel is at this position.
        /// </summary>
        const int SENSOR_ON_PAGE_TUTORIAL = 11;

        /// <summary>
        /// Raised by GotoMainPage for every type except the full tutorial; the host must subscribe
        /// before the user can reach an exit, because invoking an unassigned event throws.
        /// </summary>
        public event onCancel OnCancel;

        /// <summary>
        /// Values for m_Type; initTutorial picks the page range and the position handler from them.
        /// </summary>
        public static int TYPE_TUTORIAL = 0;
        public static int TYPE_SENSOR = 1;
        public static int TYPE_PIARING = 2;
        public static int TYPE_TUTORIALSETTINGPAGE = 3;

        int m_Type;
        /// <summary>
        /// Parallel page tables: the entries at index i of images, imagesBottom, imagesBottomScale,
        /// texts and urls together describe page i, and an empty string hides that element.
        /// </summary>
        string[] images;

        string[] imagesBottom;

        double[] imagesBottomScale;
        string[] texts;
        string[] urls;

        public Button ButtonBad;
        public Button ButtonGood;
        public Button ButtonStart;
        public Button ButtonFAQ;
        public Image ButtonOK;

        /// <summary>
        /// Chart, slider and label built by initPlot and shown only on the practice page.
        /// </summary>
        PlotView TutorialPlot;
        PlotModel ChartModel;
        Slider PlotSlider;
        Label PlotLabel;
        WebView TutorialWebView;

        /// <summary>
        /// Default vertical range of the chart; on iOS CreateLines multiplies it by thresholdCIC -
        /// 0.5.
        /// </summary>
        const int SENSER_MAX = 1000;
        const int SENSER_MIN = -1000;
        const int SENSER_STEP = 500;
        /// <summary>
        /// Starting slider value and threshold: 1.5 - 0.5 gives a scale of 1, so the axis starts at
        /// ±1000.
        /// </summary>
        const double SENCER_VAL = 1.5;

        /// <summary>
        /// One series per sensor channel; series j receives the j-th float of each frame.
        /// </summary>
        LineSeries[] ChartLines;

        /// <summary>
        /// Decoded floats waiting to be grouped in fives, one value per channel.
        /// </summary>
        List<float> listCIC;
        /// <summary>
        /// Running per-channel sum of the groups since the last point.
        /// </summary>
        float[] listCICAdd;
        /// <summary>
        /// Receives the per-channel sums each time a pair of groups is completed.
        /// </summary>
        float[] listCICSave;

        /// <summary>
        /// Groups added to listCICAdd since the last point; a point is produced once it exceeds 1.
        /// </summary>
        int listCICCnt;

        /// <summary>
        /// Number of completed pairs. It is also the x coordinate of each new point and starts the
        /// trimming of old points once it passes 50.
        /// </summary>
        int sencerCnt;
        /// <summary>
        /// Current slider value, used by the iOS redraw to scale the vertical axis.
        /// </summary>
        double thresholdCIC;

        /// <summary>
        /// Leaves the tutorial after stopping logging and the classic link. The full tutorial
        /// passes the tutorialPage named "page" under Parent to PageManeger.NextPage, so this view
        /// must already sit inside that page; every other type raises OnCancel instead.
        /// </summary>
        public void GotoMainPage ()
        {
            if (m_Type == TYPE_TUTORIAL) {
                this.Cancel ();
                PageManeger.NextPage (this.Parent.FindByName<tutorialPage> ("page"), true);
            } else {
                this.Cancel ();
                OnCancel ();
            }
        }

        public void CaccelPage ()
        {
        }

        /// <summary>
        /// Signals the current logging source and, if a classic link is open, turns the device's
        /// sensor log off, stops the read thread and disconnects. The steps run in that order so
        /// the command is sent while the link still exists. Every exception is swallowed, so a
        /// failing step silently skips the rest.
        /// </summary>
        public void Cancel ()
        {
            try {
                if (cancelSource.IsCancellationRequested == false) {
                    cancelSource.Cancel ();
                }
                if (Bluetooth.IsConnectClassic () == true) {
                    Bluetooth.SendCmdClassic ("set_log_sensor off");
                    Bluetooth.ReadClassicThreadStop ();
                    Bluetooth.DisConnectClassic ();
                }
            } catch (Exception) {
            }
        }

        /// <summary>
        /// Sets up the page tables and overlay controls, then builds the full tutorial.
        /// InitializeComponent must run before initTutorial adds children to layout, and init must
        /// create the carousel before initTutorial subscribes to it.
        /// </summary>
        public tutorialCenter ()
        {
            this.listItems = new ObservableCollection<tutorialView> ();
            this.myCarousel = new CarouselViewControl ();

            // Created here so Cancel has a source to signal even if SensorStart never ran.
            cancelSource = new CancellationTokenSource ();

            // Page images by index; this table has 14 entries, which sets the number of pages in
            // the full tutorial.
            images = new string [] {
                "tutorial_step1",
                "tutorial_step2_1",
                "tutorial_step2_2",
                "tutorial_step2_3",

                "tutorial_step3_1",
                "tutorial_step4_1",
                "tutorial_step4_2",
                "tutorial_step4",

                "text_tutorial_done",
                "tutorial_step6_blink",
                "",
                "",
                "text_tutorial_done",
                "",
            };

            // Second images; only index 4 names one.
            imagesBottom = new string [] {
                "",
                "",
                "",
                "",

                "tutorial_step3_2",
                "",
                "",
                "",
                
                "",
                "",
                "",
                "",
                "",
                "",
                "",
            };
            // Scale per page for the bottom image.
            imagesBottomScale = new double [] {
                0.0,
                0.0,
                0.0,
                0.0,

                1.0,

                0.0,
                0.0,
                0.0,
                0.7,

                0.0,
                0.0,
                0.0,
                0.7,
                0.0,
                0.0,
                0.0,
            };

            // Captions per page; entries beyond index 13 are never read by the page loop.
            texts = new string [] {
                "\n\n\n\n\n\n\n\n\n\n\n\nPress the button for 2 seconds to turn it on.",
                "\n\n\n\n\n\n\n\n\n\n\n\nKeep TORVEMEX close to your smartphone. \nBluetooth pairing will automatically begin..",
                "\n\n\n\n\n\n\n\n\n\n\n\nPairing....",
                "",

                "\n\n\n\n\n\n\n\n\n\n\n\nChoose a pair of glasses with straight frames, that fit your face.\n* If your side frames are more than 1cm (0.4in) apart from your temple, the sensor doesn't detect your wink/blink properly.\n",
                "\n\n\n\n\n\n\n\n\n\n\n\nAttach to eyeglasses.",
                "\n\n\n\n\n\n\n\n\n\n\n\nand adust postion",

                "\n\n\n\n\n\n\n\n\n\n\n\nIf TORVEMEX doen't fit your eyeglasses, replace the attachement and try a different size.\nOr, try another glasses.\n",
                "",

                "\n\n\n\n\n\n\n\n\n\n\n\n Try winking/blinking several times.\nHow did it go?",
                "\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\nWatch our tutorial video and learn how to use TORVEMEX.\r",
                "\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\nPractice winking/blinking by watching the real-time sensor waveforms.",
                "",
                "\n\n\nPlease try...",
                "",
                "",
                "",
            };

            // Web view source per page; only index 10 is non-empty, so the video page is the only
            // one that shows the web view and its gray frame.
            urls = new string [] {
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "",

                "",
                "https://www.youtube.com/watch?v=trv4eRwepFk",
                "",
                "",
                "",
                "",
                "",
            };

            // The three buffers below hold one slot per sensor channel.
            listCIC = new List<float> ();
            listCICAdd = new float[5];
            listCICSave = new float[5];

            thresholdCIC = SENCER_VAL;

            // Full-screen overlay with a faint dark tint (alpha 0x11 of 255) around a spinner;
            // shown while BLE pairing runs and hidden by NextPage or BackPage.
            indicatorLayout = new AbsoluteLayout {
                BackgroundColor = Color.FromRgba (0, 0, 0, 0x11),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
            };

            indicator = new ActivityIndicator {
                Color = Color.Gray,
                IsRunning = true,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };

            // Default record used until initBT reads the stored one.
            m_param = new jsonBluetooth ();

            // Passed to Bluetooth.ScanClassic on Android in piaringClassic.
            SCANTIME = 6000;

            InitializeComponent ();

            this.init ();
            this.indicatorInit ();

            this.initTutorial (tutorialCenter.TYPE_TUTORIAL);
        }

        /// <summary>
        /// Same setup as the parameterless constructor, but the page set is chosen by type; the
        /// page tables in both constructors must be kept identical.
        /// </summary>
        public tutorialCenter (int type)
        {
            this.listItems = new ObservableCollection<tutorialView> ();
            this.myCarousel = new CarouselViewControl ();

            cancelSource = new CancellationTokenSource ();

            images = new string [] {
                "tutorial_step1",
                "tutorial_step2_1",
                "tutorial_step2_2",
                "tutorial_step2_3",

                "tutorial_step3_1",
                "tutorial_step4_1",
                "tutorial_step4_2",
                "tutorial_step4",

                "text_tutorial_done",
                "tutorial_step6_blink",
                "",
                "",
                "text_tutorial_done",
                "",
            };

            imagesBottom = new string [] {
                "",
                "",
                "",
                "",

                "tutorial_step3_2",
                "",
                "",
                "",
                
                "",
                "",
                "",
                "",
                "",
                "",
                "",
            };
            imagesBottomScale = new double [] {
                0.0,
                0.0,
                0.0,
                0.0,

                1.0,

                0.0,
                0.0,
                0.0,
                0.7,

                0.0,
                0.0,
                0.0,
                0.7,
                0.0,
                0.0,
                0.0,
            };

            texts = new string [] {
                "\n\n\n\n\n\n\n\n\n\n\n\nPress the button for 2 seconds to turn it on.",
                "\n\n\n\n\n\n\n\n\n\n\n\nKeep TORVEMEX close to your smartphone. \nBluetooth pairing will automatically begin..",
                "\n\n\n\n\n\n\n\n\n\n\n\nPairing....",
                "",

                "\n\n\n\n\n\n\n\n\n\n\n\nChoose a pair of glasses with straight frames, that fit your face.\n* If your side frames are more than 1cm (0.4in) apart from your temple, the sensor doesn't detect your wink/blink properly.\n",
                "\n\n\n\n\n\n\n\n\n\n\n\nAttach to eyeglasses.",
                "\n\n\n\n\n\n\n\n\n\n\n\nand adust postion",

                "\n\n\n\n\n\n\n\n\n\n\n\nIf TORVEMEX doen't fit your eyeglasses, replace the attachement and try a different size.\nOr, try another glasses.\n",
                "",

                "\n\n\n\n\n\n\n\n\n\n\n\n Try winking/blinking several times.\nHow did it go?",
                "\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\nWatch our tutorial video and learn how to use TORVEMEX.\r",
                "\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\nPractice winking/blinking by watching the real-time sensor waveforms.",
                "",
                "\n\n\nPlease try...",
                "",
                "",
                "",
           };

            urls = new string [] {
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "",
                "",

                "",
                "https://www.youtube.com/watch?v=trv4eRwepFk",
                "",
                "",
                "",
                "",
                "",

            };

            listCIC = new List<float> ();
            listCICAdd = new float[5];
            listCICSave = new float[5];

            thresholdCIC = SENCER_VAL;

            indicatorLayout = new AbsoluteLayout {
                BackgroundColor = Color.FromRgba (0, 0, 0, 0x11),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
            };

            indicator = new ActivityIndicator {
                Color = Color.Gray,
                IsRunning = true,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };

            m_param = new jsonBluetooth ();

            SCANTIME = 6000;

            InitializeComponent ();

            this.init ();
            this.indicatorInit ();

            this.initTutorial (type);
        }

        /// <summary>
        /// Creates the carousel bound to listItems, with one tutorialView per item. Because
        /// listItems is an ObservableCollection, later Insert and RemoveAt calls update the shown
        /// pages without rebuilding the carousel.
        /// </summary>
        private void init ()
        {
            this.myCarousel = new CarouselViewControl {
                ItemsSource = this.listItems,
                ItemTemplate = new DataTemplate (() => {
                    return new tutorialView ();
                }),

                Position = 0,
                InterPageSpacing = 0,
                Orientation = CarouselViewOrientation.Horizontal,
                ShowIndicators = true,
                IndicatorsTintColor = Color.Gray,
                CurrentPageIndicatorTintColor = Color.Accent,

                BackgroundColor = Color.White,
            };

            // Fills the whole layout; controls added later cover parts of it.
            AbsoluteLayout.SetLayoutFlags (this.myCarousel, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds (this.myCarousel, new Rectangle (0.5, 0.5, 1.0, 1.0));

        }

        /// <summary>
        /// Creates the overlay buttons and the tappable OK image, all hidden at first; the
        /// PositionSelected handlers show them on specific pages. They are added to layout after
        /// the carousel, so they draw above it.
        /// </summary>
        private void initButton ()
        {
            this.ButtonBad = new Button {
                BackgroundColor = Color.Transparent,
                FontSize = 18,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BorderColor = Color.Black,
                BorderWidth = 3,
                Text = "Bad",
                TextColor = Color.Black,
                IsVisible = false,
            };

            this.ButtonGood = new Button {
                BackgroundColor = Color.Transparent,
                FontSize = 18,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BorderColor = Color.Black,
                BorderWidth = 3,
                Text = "Good",
                TextColor = Color.Black,
                IsVisible = false,
            };

            this.ButtonStart = new Button {
                BackgroundColor = Color.Transparent,
                FontSize = 18,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BorderColor = Color.Black,
                BorderWidth = 3,
                Text = "Start all over again",
                TextColor = Color.Black,
                IsVisible = false,
            };

            this.ButtonFAQ = new Button {
                BackgroundColor = Color.Transparent,
                FontSize = 18,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BorderColor = Color.Black,
                BorderWidth = 3,
                Text = "FAQ",
                TextColor = Color.Black,
                IsVisible = false,
            };

            this.ButtonOK = new Image {
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Aspect = Aspect.AspectFit,
                Source = "btn_ok",
                IsVisible = false,
            };

            // OK is an Image rather than a Button, so a tap recognizer drives it: a tap advances
            // one page and hides the image.
            TapGestureRecognizer ImageTapped = new TapGestureRecognizer ();

            ImageTapped.Tapped += (s, e) => {
                NextPage ();
                this.ButtonOK.IsVisible = false;
            };

            this.ButtonOK.GestureRecognizers.Add (ImageTapped);  


            AbsoluteLayout.SetLayoutFlags (this.ButtonBad, AbsoluteLayoutFlags.All);
            // Bad spans 0.225 to 0.475 of the width and Good 0.525 to 0.775 (x*(1-w) with w =
            // 0.25), leaving a gap between them.
            AbsoluteLayout.SetLayoutBounds (this.ButtonBad, new Rectangle (0.3, 0.8, 0.25, 0.1));

            AbsoluteLayout.SetLayoutFlags (this.ButtonGood, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds (this.ButtonGood, new Rectangle (0.7, 0.8, 0.25, 0.1));


            AbsoluteLayout.SetLayoutFlags (this.ButtonStart, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds (this.ButtonStart, new Rectangle (0.5, 0.6, 0.8, 0.07));

            AbsoluteLayout.SetLayoutFlags (this.ButtonFAQ, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds (this.ButtonFAQ, new Rectangle (0.5, 0.75, 0.8, 0.07));

            AbsoluteLayout.SetLayoutFlags (this.ButtonOK, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds (this.ButtonOK, new Rectangle (0.5, 0.9, 0.3, 0.3));




            // Bad advances one page instead of leaving, so on page 9 it leads to the video and
            // practice pages; Good leaves at once through GotoMainPage.
            ButtonBad.Clicked += (sender, e) => {
                this.NextPage ();
                this.ButtonBad.IsVisible = false;
                this.ButtonGood.IsVisible = false;
            };

            ButtonGood.Clicked += (sender, e) => {
                this.GotoMainPage ();
            };

            ButtonFAQ.Clicked += (sender, e) => {
                Device.OpenUri (new System.Uri (URL_FAQ));
            };

            // Start all over again also calls GotoMainPage, so it navigates through PageManeger
            // for the full tutorial and raises OnCancel for the other types.
            ButtonStart.Clicked += (sender, e) => {
                this.GotoMainPage ();
            };
					
            this.layout.Children.Add (ButtonBad);
            this.layout.Children.Add (ButtonGood);
            this.layout.Children.Add (ButtonStart);
            this.layout.Children.Add (ButtonFAQ);
            this.layout.Children.Add (ButtonOK);

        }

        /// <summary>
        /// Builds the chart, the threshold slider and its label, all hidden until the practice
        /// page. A controller with every binding removed keeps the chart from reacting to touches.
        /// The chart uses the same bounds as a page's web view, so on the practice page it takes
        /// the video's place.
        /// </summary>
        private void initPlot ()
        {
            var controller = new PlotController ();
            controller.UnbindAll ();

            this.ChartModel = this.CreatePlot ();

            this.TutorialPlot = new PlotView {
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Model = this.ChartModel,
                Controller = controller,
                IsVisible = false,
            };

            AbsoluteLayout.SetLayoutFlags (this.TutorialPlot, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds (this.TutorialPlot, new Rectangle (0.5, 0.2, 0.9, 0.4));

            this.layout.Children.Add (this.TutorialPlot);


            this.PlotSlider = new Slider {
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Maximum = 3.5,
                Minimum = 0.6,
                Value = SENCER_VAL,
                IsVisible = false,
            };

            // The slider range 0.6 to 3.5 maps to an axis scale of 0.1 to 3.0 (value - 0.5). The
            // label truncates that scale to one decimal: at 2.37, (2.37 - 0.5)*1000 gives 1870,
            // integer division by 100 gives 18, and 18/10.0 gives 1.8, shown as x1.8; at 1.5 it
            // shows x1.
            this.PlotSlider.ValueChanged += (object sender, ValueChangedEventArgs e) => {
                this.thresholdCIC = e.NewValue;
                this.PlotLabel.Text = "x" + (int)((this.thresholdCIC - 0.5) * 1000) / 100 / 10.0;
            };

            this.thresholdCIC = SENCER_VAL;

            AbsoluteLayout.SetLayoutFlags (this.PlotSlider, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds (this.PlotSlider, new Rectangle (0.5, 0.55, 0.7, 0.05));

            this.layout.Children.Add (this.PlotSlider);

            this.PlotLabel = new Label {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = "x1.0",
                TextColor = Color.Black,
                FontSize = 16,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                IsVisible = false,
            };

            AbsoluteLayout.SetLayoutFlags (this.PlotLabel, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds (this.PlotLabel, new Rectangle (0.95, 0.55, 0.1, 0.05));

            this.layout.Children.Add (this.PlotLabel);

        }

        /// <summary>
        /// Adds a standalone web view with the same bounds as the chart; the pages' own web views
        /// take their source from the urls table instead.
        /// </summary>
        private void initWeb ()
        {

            this.TutorialWebView = new WebView {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Gray,
                Source = "https://www.youtube.com/watch?v=trv4eRwepFk",
            };

            AbsoluteLayout.SetLayoutFlags (this.TutorialWebView, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds (this.TutorialWebView, new Rectangle (0.5, 0.2, 0.9, 0.4));

            this.layout.Children.Add (this.TutorialWebView);
        }

        /// <summary>
        /// Chooses the page range and the position handler for the given type, fills listItems from
        /// the page tables, then adds the carousel, buttons, chart and overlay to layout in that
        /// stacking order. Each handler toggles swiping, indicators and overlay controls, and
        /// starts pairing, connection or logging on the pages that need it. webReAdd is a local
        /// captured by the handler and shared across all its calls.
        /// </summary>
        private void initTutorial (int type)
        {
            // Registers this view as the Bluetooth delegate and loads the stored device before any
            // page can trigger pairing.
            this.initBT ();

            int start = 0;
            int end = 0;
            bool webReAdd = false;

            this.m_Type = type;
            // Full tutorial, all 14 pages. Swiping is switched off on pages that wait for pairing,
            // a choice or a button, so on those pages only OK, Bad/Good or a Bluetooth callback
            // can move the carousel.
            if (type == TYPE_TUTORIAL || type == TYPE_TUTORIALSETTINGPAGE) {
                start = 0;
                end = images.Length;

                myCarousel.PositionSelected += (object sender, int e) => {
                    CarouselViewControl carousel = (CarouselViewControl)sender;

                    // Page 1 reloads the stored device and clears m_piaring, so returning here
                    // lets pairing start again on page 2.
                    if (carousel.Position == 1) {
                        this.initBT ();
                        carousel.IsSwipingEnabled = true;
                        carousel.ShowIndicators = true;
                    }
                    // Page 2 starts BLE pairing and shows the spinner; OnConnectedClassic advances
                    // from here, and the failure paths step back.
                    if (carousel.Position == 2) {
                        this.piaringBle ();
                        carousel.IsSwipingEnabled = false;
                        this.indicatorLayout.IsVisible = true;
                    }
                    // Page 3 follows a successful connection; the classic link opened during
                    // pairing is dropped here.
                    if (carousel.Position == 3) {
                        Bluetooth.DisConnectClassic ();
                    }

                    if (carousel.Position == 8) {
                        this.ButtonOK.IsVisible = false;
                    }

                    // Page 8 waits for the OK image, which advances to page 9.
                    if (carousel.Position == 8) {
                        this.ButtonOK.IsVisible = true;

                        carousel.IsSwipingEnabled = false;
                        carousel.ShowIndicators = false;
                    }
                    // Page 9 asks the user to choose Bad or Good; the count check requires the
                    // full page set. On Android the video page at index 10 is replaced once with a
                    // freshly built copy, and webReAdd blocks a repeat until page 10 resets it.
                    if (carousel.Position == 9 && this.listItems.Count >= 14) {
                        this.ButtonBad.IsVisible = true;
                        this.ButtonGood.IsVisible = true;
                        carousel.IsSwipingEnabled = false;
                        carousel.ShowIndicators = false;

                        if (webReAdd == false) {
                            webReAdd = true;
                            if (Device.OS == TargetPlatform.Android) {
                                Device.BeginInvokeOnMainThread (() => {
                                    this.listItems.RemoveAt (10);
                                    this.listItems.Insert (10, this.CreateHowto ());
                                });
                            }
                        }

                    }
                    // Page 10 is the video page. It hides the chart controls and clears webReAdd,
                    // so the next arrival at page 11 connects and rebuilds the video page again.
                    if (carousel.Position == 10 && this.listItems.Count >= 14) {
                        carousel.IsSwipingEnabled = true;
                        carousel.ShowIndicators = true;

                        this.TutorialPlot.IsVisible = false;
                        this.PlotSlider.IsVisible = false;
                        this.PlotLabel.IsVisible = false;

                        webReAdd = false;
                    }

                    // Page 11 shows the chart, slider and label. On the first arrival since page
                    // 10 it opens the classic link through SensorPage, and OnConnectedClassic then
                    // starts SensorStart because the position equals this constant.
                    if (carousel.Position == SENSOR_ON_PAGE_TUTORIAL && this.listItems.Count >= 14) {
                        this.ButtonOK.IsVisible = false;
                        carousel.IsSwipingEnabled = false;
                        carousel.ShowIndicators = false;

                        this.TutorialPlot.IsVisible = true;
                        this.PlotSlider.IsVisible = true;
                        this.PlotLabel.IsVisible = true;

                        if (webReAdd == false) {
                            this.SensorPage ();
                            webReAdd = true;
                            if (Device.OS == TargetPlatform.Android) {
                                Device.BeginInvokeOnMainThread (() => {
                                    this.listItems.RemoveAt (10);
                                    this.listItems.Insert (10, this.CreateHowto ());
                                });
                            }
                        }

                    }

                    // Page 12 hides the choice buttons and the chart and waits for OK.
                    if (carousel.Position == 12) {
                        this.ButtonBad.IsVisible = false;
                        this.ButtonGood.IsVisible = false;
                        this.ButtonOK.IsVisible = true;

                        carousel.IsSwipingEnabled = false;
                        carousel.ShowIndicators = false;

                        this.TutorialPlot.IsVisible = false;
                        this.PlotSlider.IsVisible = false;
                        this.PlotLabel.IsVisible = false;
                    }
                    // Page 13 is the last page: only FAQ and Start all over again remain, and
                    // swiping stays off.
                    if (carousel.Position == 13) {
                        this.ButtonFAQ.IsVisible = true;
                        this.ButtonStart.IsVisible = true;

                        carousel.IsSwipingEnabled = false;
                        carousel.ShowIndicators = false;

                    }
                };


            } else if (type == TYPE_PIARING) {
                // Pairing only, pages 0 to 3. Page 3 is reached through the NextPage call in
                // OnConnectedClassic; it confirms the pairing and leaves through GotoMainPage,
                // which for this type raises OnCancel.
                start = 0;
                end = 4;

                myCarousel.PositionSelected += (object sender, int e) => {
                    CarouselViewControl carousel = (CarouselViewControl)sender;

                    if (carousel.Position == 1) {
                        this.initBT ();
                        carousel.IsSwipingEnabled = true;
                        carousel.ShowIndicators = true;
                    }
                    if (carousel.Position == 2) {
                        this.piaringBle ();
                        carousel.IsSwipingEnabled = false;
                        this.indicatorLayout.IsVisible = true;
                    }
                    if (carousel.Position == 3) {
                        Device.BeginInvokeOnMainThread (async () => {
                            // The alert is awaited, and GotoMainPage runs in its continuation
                            // after the user dismisses it.
                            await Application.Current.MainPage.DisplayAlert ("Pairing", "Finish", "OK").ContinueWith ((arg) => {
                                this.GotoMainPage ();
                            });
                        });

                    }
                };



            } else if (type == TYPE_SENSOR) {
                // Sensor only. With 14 images, start is 10 and end is 12, so carousel positions 0
                // and 1 show table pages 10 (video) and 11 (practice), and the Android rebuild
                // targets index 0 here.
                start = images.Length - 4;
                end = start + 2;

                myCarousel.PositionSelected += (object sender, int e) => {
                    CarouselViewControl carousel = (CarouselViewControl)sender;
                    // Position 0 drops any classic link and clears webReAdd, so each arrival at
                    // position 1 after it opens a new link through SensorPage.
                    if (carousel.Position == 0) {
                        Bluetooth.DisConnectClassic ();
                    }
                    if (carousel.Position == 0 && this.listItems.Count >= 2) {
                        this.TutorialPlot.IsVisible = false;
                        this.PlotSlider.IsVisible = false;
                        this.PlotLabel.IsVisible = false;

                        webReAdd = false;
                    }
                    if (carousel.Position == 1 && this.listItems.Count >= 2) {
                        this.ButtonOK.IsVisible = false;
                        carousel.IsSwipingEnabled = false;
                        carousel.ShowIndicators = false;

                        this.TutorialPlot.IsVisible = true;
                        this.PlotSlider.IsVisible = true;
                        this.PlotLabel.IsVisible = true;

                        if (webReAdd == false) {
                            this.SensorPage ();
                            webReAdd = true;
                            if (Device.OS == TargetPlatform.Android) {
                                Device.BeginInvokeOnMainThread (() => {
                                    this.listItems.RemoveAt (0);
                                    this.listItems.Insert (0, this.CreateHowto ());
                                });
                            }
                        }
                    }
                };
            }

            // Builds one tutorialView per index, and an empty name or URL turns that element off.
            // images has the fewest entries (14), so it bounds the loop and the longer tables are
            // never overrun. A new page needs an entry at the same index in all five tables.
            for (int i = start; i < end; i++) {
                tutorialView tutorial = new tutorialView {
                    IMAGE = images [i],
                    IMAGEVISIBLE = !images [i].Equals (""),

                    IMAGEBOTTOM = imagesBottom [i],
                    IMAGEBOTTOMVISIBLE = !imagesBottom [i].Equals (""),
                    IMAGEBOTTOMSCALE = imagesBottomScale [i],

                    TEXT = texts [i],

                    URL = urls [i],
                    URLVISIBLE = !urls [i].Equals ("")
                };
                this.listItems.Add (tutorial);
            }


            // Added after the pages exist. Buttons, chart and the spinner overlay follow, so they
            // stack above the carousel with the overlay on top.
            this.layout.Children.Add (this.myCarousel);

            this.initButton ();

            this.initPlot ();

            this.layout.Children.Add (this.indicatorLayout);

            {
                this.myCarousel.ChildrenReordered += (object sender, EventArgs e) => {
                };
            }

        }

        /// <summary>
        /// Builds a new view for table page 10 (the video page) from the same tables as the page
        /// loop; the Android branches of the position handlers put it in place of the existing
        /// item.
        /// </summary>
        private tutorialView CreateHowto ()
        {
            tutorialView tutorial = new tutorialView {
                IMAGE = images [10],
                IMAGEVISIBLE = !images [10].Equals (""),

                IMAGEBOTTOM = imagesBottom [10],
                IMAGEBOTTOMVISIBLE = !imagesBottom [10].Equals (""),
                IMAGEBOTTOMSCALE = imagesBottomScale [10],

                TEXT = texts [10],

                URL = urls [10],
                URLVISIBLE = !urls [10].Equals ("")
            };
             
            return tutorial;
        }

        /// <summary>
        /// Opens the classic link from a main-thread callback, first showing a prompt when no link
        /// is up. In both branches the connect call runs on a worker thread through Task.Run, and
        /// the result arrives through the Bluetooth delegate callbacks such as OnConnectedClassic.
        /// </summary>
        private void SensorPage ()
        {

            Device.BeginInvokeOnMainThread (async () => {
                if (Bluetooth.IsConnectClassic (m_deviceParam) == false) {
                    await Application.Current.MainPage.DisplayAlert ("Bluetooth", "Connect", "OK");
                    await Task.Run (() => {
                        Bluetooth.ConnectClassic (m_deviceParam);

                    });
                } else {
                    await Task.Run (() => {
                        Bluetooth.ConnectClassic (m_deviceParam);

                    });
                }
            });
        }

        /// <summary>
        /// Runs one logging session: it turns the device's sensor log on, starts the read thread,
        /// waits 300 × 100 ms (about 30 seconds) while checking for cancellation, then turns the
        /// log off. Data received meanwhile reaches CreateLines through OnReciveSuccessClassic. The
        /// continuation decides what follows: nothing after a cancel, a Stop/Retry prompt after a
        /// full run, an error prompt after a fault.
        /// </summary>
        private void SensorStart ()
        {
            // Uses a fresh source on each run, so a cancel from an earlier session does not end
            // this one and Cancel reaches the latest session.
            this.cancelSource = new CancellationTokenSource ();
            this.cancelToken = this.cancelSource.Token;
            // Captured by both lambdas and set only in the catch. A caught cancel also leaves the
            // task in RanToCompletion, so this flag is how the continuation tells the two apart.
            bool cancel = false;

            Task.Run (async () => {
                try {
                    Bluetooth.SendCmdClassic ("set_log_sensor on");
                    Bluetooth.ReadClassicThread ();

                    for (int i = 0; i < 300; i++) {
                        // Checked every 100 ms, so a cancel stops the loop within about one delay.
                        cancelToken.ThrowIfCancellationRequested ();
                        await Task.Delay (100);
                    }
                    Bluetooth.SendCmdClassic ("set_log_sensor off");
                    Bluetooth.ReadClassicThreadStop ();
                } catch (OperationCanceledException) {
                    // Only a cancel ends here; any other error faults the task and is reported.
                    Bluetooth.SendCmdClassic ("set_log_sensor off");
                    Bluetooth.ReadClassicThreadStop ();
                    cancel = true;
                }
            }, cancelToken).ContinueWith ((arg) => {
                if (cancel == true) {
                    return;
                }
                // After a full run the log-off command and thread stop are sent again before the
                // prompt. DisplayAlert returns true for OK: the sensor-only type leaves, while the
                // other types show Bad/Good. Retry hides those buttons and starts a new session
                // with a new source.
                if (arg.Status.Equals (TaskStatus.RanToCompletion)) {
                    Bluetooth.SendCmdClassic ("set_log_sensor off");
                    Bluetooth.ReadClassicThreadStop ();

                    Device.BeginInvokeOnMainThread (async () => {
                        if (await Application.Current.MainPage.DisplayAlert ("Sensor", "Stop", "OK", "Retry")) {
                            if (this.m_Type == TYPE_SENSOR) {
                                this.GotoMainPage ();
                            } else {
                                this.ButtonBad.IsVisible = true;
                                this.ButtonGood.IsVisible = true;
                            }
                        } else {
                            this.ButtonBad.IsVisible = false;
                            this.ButtonGood.IsVisible = false;
                            this.SensorStart ();
                        }
                    });
                } else if (arg.Status.Equals (TaskStatus.Faulted)) {
                    // A fault means an exception other than a cancel escaped the body, for example
                    // from a Bluetooth call; the user is told, then gets the same exits as after a
                    // full run.
                    Device.BeginInvokeOnMainThread (async () => {
                        await Application.Current.MainPage.DisplayAlert ("Sensor", "Failure", "Cancel");
                        if (this.m_Type == TYPE_SENSOR) {
                            this.GotoMainPage ();
                        } else {
                            this.ButtonBad.IsVisible = true;
                            this.ButtonGood.IsVisible = true;
                        }
                    });
                } else {
                    // The remaining status is Canceled: the token was signalled before the body
                    // started, so the body never ran, and the log-off command is still sent.
                    Bluetooth.SendCmdClassic ("set_log_sensor off");
                    Bluetooth.ReadClassicThreadStop ();
                }
            });
        }

        /// <summary>
        /// Builds a chart of five line series, one per channel, with a hidden x axis and a fixed y
        /// range of -1000 to 1000 with gridlines every 500 and invisible tick labels. The y axis is
        /// added first, so Axes[0] is the y axis that CreateLines rescales.
        /// </summary>
        private PlotModel CreatePlot ()
        {
            var model = new PlotModel {
                Title = "Sensor",
            };

            this.ChartLines = new LineSeries[5];
            for (int i = 0; i < this.ChartLines.Length; i++) {
                this.ChartLines [i] = new LineSeries ();
                model.Series.Add (this.ChartLines [i]);

                // All five branches set the same translucent green (alpha 90 of 255).
                if (i == 0) {
                    this.ChartLines [i].Color = OxyColor.FromArgb (90, 0, 170, 0);
                } else if (i == 1) {
                    this.ChartLines [i].Color = OxyColor.FromArgb (90, 0, 170, 0);
                } else if (i == 2) {
                    this.ChartLines [i].Color = OxyColor.FromArgb (90, 0, 170, 0);
                } else if (i == 3) {
                    this.ChartLines [i].Color = OxyColor.FromArgb (90, 0, 170, 0);
                } else if (i == 4) {
                    this.ChartLines [i].Color = OxyColor.FromArgb (90, 0, 170, 0);
                }
            }

            var axisx = new LinearAxis {
                Position = AxisPosition.Bottom,
                IsAxisVisible = false,
            };
            var axisy = new LinearAxis {
                Position = AxisPosition.Left,
                Maximum = SENSER_MAX,
                Minimum = SENSER_MIN,
                MajorStep = SENSER_STEP,
                MajorGridlineStyle = LineStyle.Solid,
                MajorGridlineColor = OxyColors.Gray,
                MinorGridlineColor = OxyColors.Transparent,
                TextColor = OxyColors.Transparent,
                FontSize = 0,
            };

            model.Axes.Add (axisy);
            model.Axes.Add (axisx);

            return model;
        }

        /// <summary>
        /// Parses a received chunk into sensor frames and adds chart points. A frame starts with
        /// the bytes 0xAA 0x55 and carries five 4-byte floats at offsets 4, 8, 12, 16 and 20, read
        /// by BitConverter in the machine's byte order. Chunks of 128 bytes or fewer are not parsed
        /// but still trigger a redraw. Decoded groups are summed in pairs per channel, and each
        /// pair becomes one point at x = sencerCnt.
        /// </summary>
        private void CreateLines (byte[] buffer)
        {

            if (buffer.Length > 128) {

                for (int i = 0; i < buffer.Length; i++) {
                    // Every byte position is tested. The bound i + 32 < length makes sure the 24
                    // bytes a frame reads exist, so a marker in the last 32 bytes of the chunk is
                    // skipped.
                    if (i + 32 < buffer.Length && buffer [i] == 0xaa && buffer [i + 1] == 0x55) {

                        var buffer0 = new byte[4];
                        var buffer1 = new byte[4];
                        var buffer2 = new byte[4];
                        var buffer3 = new byte[4];
                        var buffer4 = new byte[4];

                        Array.Copy (buffer, i + 4, buffer0, 0, 4);
                        Array.Copy (buffer, i + 8, buffer1, 0, 4);
                        Array.Copy (buffer, i + 12, buffer2, 0, 4);
                        Array.Copy (buffer, i + 16, buffer3, 0, 4);
                        Array.Copy (buffer, i + 20, buffer4, 0, 4);

                        var buff0 = BitConverter.ToSingle (buffer0, 0);
                        var buff1 = BitConverter.ToSingle (buffer1, 0);
                        var buff2 = BitConverter.ToSingle (buffer2, 0);
                        var buff3 = BitConverter.ToSingle (buffer3, 0);
                        var buff4 = BitConverter.ToSingle (buffer4, 0);

                        listCIC.Add (buff0);
                        listCIC.Add (buff1);
                        listCIC.Add (buff2);
                        listCIC.Add (buff3);
                        listCIC.Add (buff4);

                        // After one frame the list holds exactly 5 values, which fails the > 5
                        // test, so it waits. The next frame brings it to 10, both groups are
                        // processed and the list is cleared, so frames are handled two at a time.
                        if (listCIC.Count > 5) {
                            for (int lth2 = 0; lth2 < listCIC.Count / 5; lth2++) {
                                this.listCICCnt++;

                                // Adds the group's five floats to the per-channel sums; lth2*5 + j
                                // picks channel j of group lth2.
                                for (int j = 0; j < this.listCICAdd.Length; j++) {
                                    this.listCICAdd [j] += this.listCIC [lth2 * 5 + j];
                                }

                                // Example: groups with channel 0 values 3.0 then 4.5 bring
                                // listCICCnt to 2 with a sum of 7.5. If sencerCnt is 0 the sum is
                                // only saved, otherwise channel 0 gets the point (sencerCnt, 7.5).
                                // Either way the sums reset and sencerCnt rises by one, so the
                                // first pair is never drawn.
                                if (this.listCICCnt > 1) {
                                    if (this.sencerCnt == 0) {
                                        for (int j = 0; j < this.listCICAdd.Length; j++) {
                                            this.listCICSave [j] = this.listCICAdd [j];
                                            this.listCICAdd [j] = 0;
                                        }
                                    } else {

                                        for (int j = 0; j < this.listCICAdd.Length; j++) {
                                            var value = this.listCICAdd [j];
                                            this.ChartLines [j].Points.Add (new DataPoint (this.sencerCnt, value));

                                            this.listCICSave [j] = this.listCICAdd [j];
                                            this.listCICAdd [j] = 0;

                                        }
                                    }

                                    this.sencerCnt++;
                                    this.listCICCnt = 0;

                                    // Past 50 pairs, one old point is removed for each new one.
                                    // The point at x = 50 raises sencerCnt to 51 and the count to
                                    // 50, the trim brings it back to 49, and each series holds 49
                                    // points from then on.
                                    for (int j = 0; j < this.ChartLines.Length; j++) {
                                        if (this.sencerCnt > 50 && this.ChartLines [j].Points.Count > 0) {
                                            this.ChartLines [j].Points.RemoveAt (0);
                                        }
                                    }
                                }
                            }
                            // Cleared only after processing, so a single unprocessed group carries
                            // over to the next frame.
                            listCIC.Clear ();
                        }
                    }
                }
            }
            // The redraw is handed to a worker task. On iOS it is posted to the main thread, where
            // it also applies the slider scale to the y axis; on Android only the plot is
            // invalidated, so the range there stays at the ±1000 set by CreatePlot.
            try {
                if (this.sencerCnt % 1 == 0) {
                    lock (this.ChartModel.SyncRoot) {
                        Task.Run (() => {

                            if (Device.OS.Equals (TargetPlatform.iOS)) {
                                Device.BeginInvokeOnMainThread (() => {
                                    try {

                                        if (this.ChartModel != null) {
                                            this.ChartModel.InvalidatePlot (true);
                                            // Example: a thresholdCIC of 1.5 gives ±1000, the
                                            // slider's 3.5 gives ±3000 and its 0.6 gives ±100.
                                            this.ChartModel.Axes [0].Maximum = (double)SENSER_MAX * (thresholdCIC - 0.5);
                                            this.ChartModel.Axes [0].Minimum = (double)SENSER_MIN * (thresholdCIC - 0.5);
                                        }
                                    } catch (Exception) {
                                    }
                                });
                            } else if (Device.OS.Equals (TargetPlatform.Android)) {
                                try {
                                    if (this.ChartModel != null) {
                                        this.ChartModel.InvalidatePlot (true);
                                    }
                                } catch (Exception) {
                                }
                            }
                        });
                    }
                }
            } catch (Exception) {

            }

            buffer = null;
        }

        /// <summary>
        /// Steps the carousel back one page on the UI thread, turns swiping back on and hides the
        /// spinner; used when pairing or a connection is refused or fails.
        /// </summary>
        private void BackPage ()
        {

            Device.BeginInvokeOnMainThread (() => {
                this.myCarousel.Position = this.myCarousel.Position - 1;
                this.myCarousel.IsSwipingEnabled = true;
                this.indicatorLayout.IsVisible = false;
            });
        }

        /// <summary>
        /// Forward counterpart of BackPage. Bluetooth callbacks call it, so the change is posted to
        /// the UI thread.
        /// </summary>
        private void NextPage ()
        {

            Device.BeginInvokeOnMainThread (() => {
                this.myCarousel.Position = this.myCarousel.Position + 1;
                this.myCarousel.IsSwipingEnabled = true;
                this.indicatorLayout.IsVisible = false;
            });
        }

        private AbsoluteLayout indicatorLayout;
        ActivityIndicator indicator;

        /// <summary>
        /// Lets callers outside this view show or hide the spinner overlay.
        /// </summary>
        public void indicatorVisble (bool flg)
        {
            this.indicatorLayout.IsVisible = flg;
        }

        /// <summary>
        /// Sizes the overlay to the whole view and centres the spinner in it; must run before
        /// initTutorial adds the overlay to layout.
        /// </summary>
        private void indicatorInit ()
        {
            AbsoluteLayout.SetLayoutFlags (this.indicatorLayout, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds (this.indicatorLayout, new Rectangle (0.5, 0.5, 1.0, 1.0));

            AbsoluteLayout.SetLayoutFlags (this.indicator, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds (this.indicator, new Rectangle (0.5, 0.5, 0.5, 0.5));

            this.indicatorLayout.Children.Add (this.indicator);
        }

        /// <summary>
        /// Stored pairing record (name, address, PIN, RSSI), read and written through Storage under
        /// jsonBluetooth.NAME.
        /// </summary>
        jsonBluetooth m_param;
        private int SCANTIME;

        /// <summary>
        /// Set once BLE pairing has started, so later arrivals at page 2 don't start it again until
        /// initBT clears the flag.
        /// </summary>
        bool m_piaring;


        /// <summary>
        /// Registers this view for Bluetooth callbacks, reloads the stored device record from
        /// document storage and copies it into m_deviceParam. It falls back to a new record when
        /// the parse yields null, and it clears m_piaring.
        /// </summary>
        private void initBT ()
        {
            m_piaring = false;

            Bluetooth.Delegate (this);

            m_param = (jsonBluetooth)Json.buf2Json<jsonBluetooth> (Storage.read (e_StoragePath.DOCUMENTS, jsonBluetooth.NAME), null);
            if (m_param == null) {
                m_param = new jsonBluetooth ();
            }

            m_deviceParam = new BtDeviceParam ();
            m_deviceParam.DeviceAdress = m_param.Adress;
            m_deviceParam.DeviceName = m_param.Name;
            m_deviceParam.DevicePin = m_param.Pin;
            m_deviceParam.DeviceRssi = m_param.Rssi;
        }

        private void piaringBle ()
        {
            if (m_piaring == false) {
                Bluetooth.PairingBLE ();
                m_piaring = true;
            }
        }

        /// <summary>
        /// Opens the classic link to the paired device. On Android a scan runs first. On iOS a link
        /// that is already up is connected again directly; otherwise the user is asked to select
        /// the device, and ScanClassicIOS must return 1 before connecting, while any other result
        /// steps back a page through OnConnectFailureClassic.
        /// </summary>
        private void piaringClassic ()
        {
            if (Device.OS == TargetPlatform.Android) {
                Bluetooth.ScanClassic (SCANTIME);
            } else if (Device.OS == TargetPlatform.iOS) {
                if (Bluetooth.IsConnectClassic (m_deviceParam) == true) {
                    Bluetooth.ConnectClassic (m_deviceParam);
                } else {
                    Application.Current.MainPage.DisplayAlert ("Bluetooth", "Select Torvemex", "OK").ContinueWith ((arg) => {
                        if (Bluetooth.ScanClassicIOS () == 1) {
                            Bluetooth.ConnectClassic (m_deviceParam);
                        } else {
                            this.OnConnectFailureClassic ();
                        }
                    });
                }

            }
        }

        /// <summary>
        /// Asks the user to confirm the found device. Start stores its name, address and RSSI with
        /// an empty PIN, rebuilds m_deviceParam from the saved record and moves on to the classic
        /// connection. Cancel steps back to page 1, where pairing can be retried.
        /// </summary>
        public void OnPairingBleSucsses (BtDeviceParam deviceBleParam)
        {

            Device.BeginInvokeOnMainThread (async () => {

                if (await Application.Current.MainPage.DisplayAlert ("Pairing", deviceBleParam.DeviceName, "Start", "Cancel")) {
                    m_param.Name = deviceBleParam.DeviceName;
                    m_param.Adress = deviceBleParam.DeviceAdress;
                    m_param.Pin = "";
                    m_param.Rssi = deviceBleParam.DeviceRssi;

                    // Saves the record under jsonBluetooth.NAME in the documents store, where
                    // initBT reads it on later runs.
                    Storage.write (Json.json2Buf (m_param), e_StoragePath.DOCUMENTS, jsonBluetooth.NAME, null, "yyyy:MM:dd HH:mm:ss", false);

                    m_deviceParam = new BtDeviceParam ();
                    m_deviceParam.DeviceAdress = m_param.Adress;
                    m_deviceParam.DeviceName = m_param.Name;
                    m_deviceParam.DevicePin = m_param.Pin;
                    m_deviceParam.DeviceRssi = m_param.Rssi;

                    this.piaringClassic ();
                } else {
                    this.BackPage ();
                }
            });
        }

        /// <summary>
        /// DisplayAlert returns true for its accept button, labelled Cancel here, which steps back
        /// a page. Retry reloads the record first, which clears m_piaring, so piaringBle really
        /// starts a new pairing.
        /// </summary>
        public void OnPairingBleFailure ()
        {
            Device.BeginInvokeOnMainThread (async () => {
                if (await Application.Current.MainPage.DisplayAlert ("Bluetooth", "ReScan", "Cancel", "Retry")) {
                    this.BackPage ();
                } else {
                    this.initBT ();
                    this.piaringBle ();
                }
            });
        }

        public void OnConnectedBle ()
        {
        }

        public void OnConnectFailureBle ()
        {
        }

        public void OnDisConnectedBle ()
        {
        }

        public void OnDisConnectFailureBle ()
        {
        }

        public void OnRecivedBle (byte[] buffer)
        {
        }

        public void OnRecivedFailureBle ()
        {
        }

        /// <summary>
        /// Connects to m_deviceParam as soon as a scan finishes.
        /// </summary>
        public void OnScanFinish ()
        {
            Bluetooth.ConnectClassic (m_deviceParam);
        }

        /// <summary>
        /// Routes a new classic connection by type and page. On page 2 of the tutorial or pairing
        /// flows it makes sure the sensor log is off and advances to page 3. On the practice page,
        /// or at any position for the sensor-only type, it starts a logging session.
        /// </summary>
        public void OnConnectedClassic ()
        {
            if (m_Type == TYPE_TUTORIAL || m_Type == TYPE_PIARING || m_Type == TYPE_TUTORIALSETTINGPAGE) {
                if (this.myCarousel.Position == 2) {
                    Bluetooth.SendCmdClassic ("set_log_sensor off");

                    this.NextPage ();
                } else if (this.myCarousel.Position == SENSOR_ON_PAGE_TUTORIAL) {
                    this.SensorStart ();

                }
            } else if (m_Type == TYPE_SENSOR) {
                this.SensorStart ();
            }

        }

        /// <summary>
        /// Any classic connection failure steps back one page, turns swiping back on and hides the
        /// spinner.
        /// </summary>
        public void OnConnectFailureClassic ()
        {
            this.BackPage ();
        }

        public void OnDisConnectedClassic ()
        {
        }

        public void OnDisConnectFailureClassic ()
        {
        }

        /// <summary>
        /// Each received chunk goes straight to the chart parser.
        /// </summary>
        public void OnReciveSuccessClassic (byte[] buffer)
        {
            this.CreateLines (buffer);
        }

        public void OnRecivedFailureClassic ()
        {
        }

        public void OnScanBleFinish ()
        {
        }
    }
}
