/*
 * Shows one colour replacement as a bindable item with a remove button. The constructor splits the
 * replacement's planes into two observable lists, makes itself the DataContext, loads the XAML,
 * then puts an image into the remove button and hides the button for system-wide replacements.
 * Clicking remove raises InOutColorRemove with args that carry this control, so an owner that
 * listens to many displays can find and drop the right one.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using EvdeVik.Utilities;

namespace EvdeVik.Controls
{
    /// <summary>
    /// Interaction logic for CMYKInOutColorDisplay.xaml
    /// </summary>
    public partial class CMYKInOutColorDisplay : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Assigning this public field directly raises no PropertyChanged; go through
        /// ReplacementColor so bindings refresh.
        /// </summary>
        public ColorReplacement _ColorReplacement;
        public ColorReplacement ReplacementColor
        {
            get { return _ColorReplacement; }
            set
            {
                _ColorReplacement = value;
                OnPropertyChanged("ReplacementColor");
            }
        }

        /// <summary>
        /// Holds new copies of only the planes named exactly Cyan, Magenta, Yellow or Black, in the
        /// order they appear in replacement.Planes; edits here do not touch the replacement's own
        /// plane objects.
        /// </summary>
        public ObservableCollection<PlaneReplacement> CMYKColor { get; set; } =
            new ObservableCollection<PlaneReplacement>();
        /// <summary>
        /// Holds the replacement's own plane objects for every plane, whatever its name, so edits
        /// made through this list reach the replacement.
        /// </summary>
        public ObservableCollection<PlaneReplacement> Color { get; set; } =
            new ObservableCollection<PlaneReplacement>();

        public CMYKInOutColorDisplay(ColorReplacement replacement)
        {
            ReplacementColor = replacement;

            // Example: planes Cyan, a plane with some other name, then Black give CMYKColor two
            // copies (Cyan, Black) and Color all three originals. Matching is case-sensitive
            // string equality.
            foreach (PlaneReplacement c in replacement.Planes)
            {
                if (c.Plane == "Cyan")
                {
                    PlaneReplacement p = new PlaneReplacement();
                    p.Plane = c.Plane;
                    p.Value = c.Value;
                    CMYKColor.Add(p);
                }
                
                if (c.Plane == "Magenta")
                {
                    PlaneReplacement p = new PlaneReplacement();
                    p.Plane = c.Plane;
                    p.Value = c.Value;
                    CMYKColor.Add(p);
                }

                if (c.Plane == "Yellow")
                {
                    PlaneReplacement p = new PlaneReplacement();
                    p.Plane = c.Plane;
                    p.Value = c.Value;
                    CMYKColor.Add(p);
                }

                if (c.Plane == "Black")
                {
                    PlaneReplacement p = new PlaneReplacement();
                    p.Plane = c.Plane;
                    p.Value = c.Value;
                    CMYKColor.Add(p);
                }

                Color.Add(c);
            }

            // DataContext is this control, so bindings in the XAML read ReplacementColor,
            // CMYKColor and Color from it.
            this.DataContext = this;

            InitializeComponent();

            // btnRemoveInOutColor is created by InitializeComponent, so the image and visibility
            // setup must come after that call.
            Uri uri = new Uri("Images/XP_DELETE_SM_EN.png", UriKind.Relative);
            Image img = new Image();
            BitmapImage logo = new BitmapImage();
            logo.BeginInit();
            logo.UriSource = uri;
            logo.EndInit();
            img.Stretch = Stretch.Fill;
            img.Source = logo;
            btnRemoveInOutColor.Content = img;

            // Hidden keeps the button's layout space while making it invisible and unclickable.
            btnRemoveInOutColor.Visibility = replacement.SystemWide ? Visibility.Hidden : Visibility.Visible;
        }

        public event CMYKInOutColorRemoveEventHandler InOutColorRemove;
        
        

        private void OnClick_RemoveInOutColor(object sender, RoutedEventArgs e)
        {
            // The args carry this display so a handler shared by many displays knows which one to
            // remove.
            CMYKInOutColorRemoveEventArgs args = new CMYKInOutColorRemoveEventArgs(this);
            OnInOutColorRemove(args);
        }

        protected void OnInOutColorRemove(CMYKInOutColorRemoveEventArgs e)
        {
            if (InOutColorRemove != null)
                InOutColorRemove(this, e);
        }
    }

    public class CMYKInOutColorRemoveEventArgs : EventArgs
    {
        private CMYKInOutColorDisplay _inOutColorDisplay;

        public CMYKInOutColorDisplay ColorDisplay
        {
            get { return _inOutColorDisplay; }
        }

        public CMYKInOutColorRemoveEventArgs(CMYKInOutColorDisplay inOutColorDisplay)
        {
            _inOutColorDisplay = inOutColorDisplay;
        }
    }


}
