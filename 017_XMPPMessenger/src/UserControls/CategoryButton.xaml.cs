/*
 * A clickable category entry that shows text and an icon through the inner textIcon element and
 * repaints itself from brush-valued dependency properties. Hovering swaps the grid background
 * between HighlightColor and BackgroundColor, and a side marker follows the hover only while the
 * button is not Active. When ActivationState changes, its callback paints the marker with
 * ActiveMarkerColor or BackgroundColor, and the hover handlers leave that fill alone while Active.
 * A mouse press raises Click with an empty argument object.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using XMPPMessenger.Model.Events;

namespace XMPPMessenger.UserControls
{
    /// <summary>
    /// Interaction logic for CategoryButton.xaml
    /// </summary>
    public partial class CategoryButton : UserControl
    {
        #region public methods

        /// <summary>
        /// Raised on mouse press, not on release; subscribers receive this button as sender.
        /// </summary>
        public event AppButtonClickedEventHandler Click;

        public CategoryButton()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Paints the hovered grid with HighlightColor; the marker is repainted only when not
        /// Active, so an active marker keeps ActiveMarkerColor during hover.
        /// </summary>
        private void button_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Grid b = sender as Grid;
            b.Background = HighlightColor;

            if (ActivationState != SettingRubrikStateType.Active)
            {
                activeMarker.Fill = HighlightColor;
            }
        }

        /// <summary>
        /// Mirror of the enter handler: the grid goes back to BackgroundColor, and an inactive
        /// marker returns to the background brush so it blends in again.
        /// </summary>
        private void button_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Grid b = sender as Grid;
            b.Background = BackgroundColor;

            if (ActivationState != SettingRubrikStateType.Active)
            {
                activeMarker.Fill = BackgroundColor;
            }
        }

        /// <summary>
        /// Reacts to any mouse button, not just the left one.
        /// </summary>
        private void button_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // With no subscribers nothing happens; the press is not otherwise handled here.
            if (Click != null)
            {
                Click(this, new AppButtonClickedEventArgs());
            }
        }

        #endregion public methods

        #region public properties

        /// <summary>
        /// Text and Icon are plain pass-throughs to textIcon rather than dependency properties, so
        /// they can be set but cannot be binding targets.
        /// </summary>
        public string Text
        {
            get
            {
                return textIcon.Text;
            }
            set
            {
                textIcon.Text = value;
            }
        }

        public string Icon
        {
            get
            {
                return textIcon.Icon;
            }
            set
            {
                textIcon.Icon = value;
            }
        }

        //
        // DependencyPropertys
        //

        public SettingRubrikStateType ActivationState
        {
            get { return (SettingRubrikStateType)GetValue(ActivationStateProperty); }
            set { SetValue(ActivationStateProperty, value); }
        }

        /// <summary>
        /// Brushes are read at the moment of the change, so the marker keeps the brush it got here
        /// until the next state change or hover repaints it.
        /// </summary>
        private static void ActivationStatePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var cat = (CategoryButton)sender;
            // Any value other than Active, including the default Inactive, paints the marker with
            // BackgroundColor so it is effectively invisible.
            if ((SettingRubrikStateType)e.NewValue == SettingRubrikStateType.Active)
            {
                cat.activeMarker.Fill = cat.ActiveMarkerColor;
            }
            else
            {
                cat.activeMarker.Fill = cat.BackgroundColor;
            }
        }

        public System.Windows.Media.Brush ActiveMarkerColor
        {
            get { return (System.Windows.Media.Brush)GetValue(ActiveMarkerColorProperty); }
            set { SetValue(ActiveMarkerColorProperty, value); }
        }

        private static void ActiveMarkerColorPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
        }

        public System.Windows.Media.Brush BackgroundColor
        {
            get { return (System.Windows.Media.Brush)GetValue(BackgroundColorProperty); }
            set { SetValue(BackgroundColorProperty, value); }
        }

        /// <summary>
        /// Writes straight to the inner grid; later the mouse-leave handler restores from this
        /// property, so hover never loses the configured background.
        /// </summary>
        private static void BackgroundColorPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var cat = (CategoryButton)sender;
            cat.button.Background = (System.Windows.Media.Brush)e.NewValue;
        }

        public System.Windows.Media.Brush HighlightColor
        {
            get { return (System.Windows.Media.Brush)GetValue(HighlightColorProperty); }
            set { SetValue(HighlightColorProperty, value); }
        }

        private static void HighlightColorPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
        }

        public System.Windows.Media.Brush ForegroundColor
        {
            get { return (System.Windows.Media.Brush)GetValue(ForegroundColorProperty); }
            set { SetValue(ForegroundColorProperty, value); }
        }

        /// <summary>
        /// One brush drives both the icon and the text colour.
        /// </summary>
        private static void ForegroundColorPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var cat = (CategoryButton)sender;
            cat.textIcon.IconColor = (System.Windows.Media.Brush)e.NewValue;
            cat.textIcon.TextColor = (System.Windows.Media.Brush)e.NewValue;
        }

        #endregion public properties

        #region public properties

        /// <summary>
        /// The default is Inactive, and WPF runs the callback only on an actual change, so a button
        /// left at the default never runs it and the marker keeps whatever fill the XAML gives it.
        /// </summary>
        public static readonly DependencyProperty ActivationStateProperty =
            DependencyProperty.Register("ActivationState",
                typeof(SettingRubrikStateType), typeof(CategoryButton),
                new PropertyMetadata(SettingRubrikStateType.Inactive, new PropertyChangedCallback(ActivationStatePropertyChanged)));

        /// <summary>
        /// Default brushes in metadata are single instances shared by every CategoryButton that
        /// does not set its own value.
        /// </summary>
        public static readonly DependencyProperty ActiveMarkerColorProperty =
            DependencyProperty.Register("ActiveMarkerColor",
                typeof(System.Windows.Media.Brush), typeof(CategoryButton),
                new PropertyMetadata(new SolidColorBrush(Colors.White), new PropertyChangedCallback(ActiveMarkerColorPropertyChanged)));

        public static readonly DependencyProperty BackgroundColorProperty =
            DependencyProperty.Register("BackgroundColor",
                typeof(System.Windows.Media.Brush), typeof(CategoryButton),
                new PropertyMetadata(new SolidColorBrush(Colors.White), new PropertyChangedCallback(BackgroundColorPropertyChanged)));

        public static readonly DependencyProperty HighlightColorProperty =
            DependencyProperty.Register("HighlightColor",
                typeof(System.Windows.Media.Brush), typeof(CategoryButton),
                new PropertyMetadata(new SolidColorBrush(Colors.White), new PropertyChangedCallback(HighlightColorPropertyChanged)));

        public static readonly DependencyProperty ForegroundColorProperty =
            DependencyProperty.Register("ForegroundColor",
                typeof(System.Windows.Media.Brush), typeof(CategoryButton),
                new PropertyMetadata(new SolidColorBrush(Colors.White), new PropertyChangedCallback(ForegroundColorPropertyChanged)));

        #endregion public properties
    }
}
