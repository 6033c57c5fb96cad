// Replacement for the CarouselView.FormsPlugin package (the 4.4.3 shape: PositionSelected is an EventHandler<int>), which no registry here serves.
// The pages come from ItemsSource through ItemTemplate; the page at Position is the content shown,
// and setting Position raises PositionSelected, as a swipe does on a phone.
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;

namespace CarouselView.FormsPlugin.Abstractions
{
    public enum CarouselViewOrientation
    {
        Horizontal,
        Vertical
    }

    public class CarouselViewControl : ContentView
    {
        public static readonly BindableProperty PositionProperty = BindableProperty.Create(nameof(Position), typeof(int), typeof(CarouselViewControl), 0,
            propertyChanged: (b, o, n) => ((CarouselViewControl)b).OnPositionChanged());

        IEnumerable m_itemsSource;
        DataTemplate m_itemTemplate;

        public event EventHandler<int> PositionSelected;

        /// <summary>
        /// These properties are only stored here. This class draws no indicators and ignores
        /// spacing and orientation, which the plugin's renderers apply.
        /// </summary>
        public int InterPageSpacing { get; set; }
        public CarouselViewOrientation Orientation { get; set; }
        public bool ShowIndicators { get; set; }
        public Color IndicatorsTintColor { get; set; }
        public Color CurrentPageIndicatorTintColor { get; set; }
        public bool IsSwipingEnabled { get; set; } = true;

        public IEnumerable ItemsSource
        {
            get { return m_itemsSource; }
            set
            {
                if (m_itemsSource is INotifyCollectionChanged old) old.CollectionChanged -= OnItemsChanged;
                m_itemsSource = value;
                if (m_itemsSource is INotifyCollectionChanged now) now.CollectionChanged += OnItemsChanged;
                ShowPage();
            }
        }

        public DataTemplate ItemTemplate
        {
            get { return m_itemTemplate; }
            set { m_itemTemplate = value; ShowPage(); }
        }

        public int Position
        {
            get { return (int)GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }

        void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ShowPage();
        }

        void OnPositionChanged()
        {
            ShowPage();
            PositionSelected?.Invoke(this, Position);
        }

        void ShowPage()
        {
            var item = m_itemsSource?.Cast<object>().ElementAtOrDefault(Position);
            if (item == null || m_itemTemplate == null)
            {
                Content = null;
                return;
            }
            var page = (View)m_itemTemplate.CreateContent();
            page.BindingContext = item;
            Content = page;
        }
    }
}
