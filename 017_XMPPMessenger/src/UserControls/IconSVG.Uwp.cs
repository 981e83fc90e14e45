/*
 * Shows a vector icon by finding a Path resource whose key is the Icon string and placing it in
 * iconContainer, colored by fill and stroke brushes. The color properties cache their brush and
 * also apply it to the current path. Icon applies the cached brushes to each newly found path, so
 * colors and icon may be set in either order. IconWidth and IconHeight pass straight through to
 * buttonIcon.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace XMPPMessenger.UserControls
{
    /// <summary>
    /// Interaction logic for IconSVG.xaml
    /// </summary>
    public partial class IconSVG : UserControl
    {
        #region IconColor
        public static readonly DependencyProperty IconColorProperty = DependencyProperty.Register("IconColor", typeof(Brush), typeof(IconSVG), new PropertyMetadata(new SolidColorBrush(Colors.White), new PropertyChangedCallback(IconColorPropertyChanged)));
        public Brush IconColor
        {
            get { return (Brush)GetValue(IconColorProperty); }
            set { SetValue(IconColorProperty, value); }
        }
        private static void IconColorPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // cache
            IconSVG isvg = (IconSVG)sender;
            // Cached so a path set later by Icon receives this fill.
            isvg.cachedFilldBrush = (Brush)e.NewValue;

            // override fill color if an icon is available
            System.Windows.Shapes.Path iconPath = (System.Windows.Shapes.Path)isvg.iconContainer.Child;
            if (iconPath != null)
            {
                iconPath.Fill = (Brush)e.NewValue;
            }
        }
        #endregion

        #region IconColorStroke
        public static readonly DependencyProperty IconColorStrokeProperty = DependencyProperty.Register("IconColorStroke", typeof(Brush), typeof(IconSVG), new PropertyMetadata(new SolidColorBrush(Colors.White), new PropertyChangedCallback(IconColorStrokePropertyChanged)));
        public Brush IconColorStroke
        {
            get { return (Brush)GetValue(IconColorStrokeProperty); }
            set { SetValue(IconColorStrokeProperty, value); }
        }
        private static void IconColorStrokePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // cache
            IconSVG isvg = (IconSVG)sender;
            isvg.cachedStrokeBrush = (Brush)e.NewValue;

            // override stroke color if an icon is available
            System.Windows.Shapes.Path iconPath = (System.Windows.Shapes.Path)isvg.iconContainer.Child;
            if (iconPath != null)
            {
                iconPath.Stroke = (Brush)e.NewValue;
            }
        }
        #endregion

        #region Icon
        /// <summary>
        /// An unknown key makes TryFindResource return null, and the previous icon stays in place.
        /// </summary>
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon", typeof(string), typeof(IconSVG), new PropertyMetadata(string.Empty, new PropertyChangedCallback(IconPropertyChanged)));
        public string Icon
        {
            get { return (string)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }
        private static void IconPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            IconSVG isvg = (IconSVG)sender;

            System.Windows.Shapes.Path path = (System.Windows.Shapes.Path)isvg.TryFindResource((string)e.NewValue);

            if (path != null)
            {
                isvg.iconContainer.Child = path;

                // The caches stay null until a color property actually changes. The white defaults
                // never run a callback, so a path keeps its resource colors unless IconColor or
                // IconColorStroke is set.
                if (isvg.cachedFilldBrush != null)
                {
                    path.Fill = isvg.cachedFilldBrush;
                }

                if (isvg.cachedStrokeBrush != null)
                {
                    path.Stroke = isvg.cachedStrokeBrush;
                }
            }
        }
        #endregion

        #region IconSize
        /// <summary>
        /// Sizes only buttonIcon, not the control itself.
        /// </summary>
        public double IconWidth
        {
            get
            {
                return this.buttonIcon.Width;
            }
            set
            {
                this.buttonIcon.Width = value;
            }
        }

        public double IconHeight
        {
            get
            {
                return this.buttonIcon.Height;
            }
            set
            {
                this.buttonIcon.Height = value;
            }
        }
        #endregion

        /// <summary>
        /// Both fields are written only by the color callbacks and read only in
        /// IconPropertyChanged.
        /// </summary>
        Brush cachedFilldBrush;
        Brush cachedStrokeBrush;

        /// <summary>
        /// Initializes a new instance of the IconSVG class.
        /// </summary>
        public IconSVG()
        {
            this.InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
