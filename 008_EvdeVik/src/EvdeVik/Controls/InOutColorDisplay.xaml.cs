/*
 * Shows one ColorReplacement and its planes in a data-bound user control, and turns its two
 * buttons into events for a parent. The constructor copies the replacement's planes into the Color
 * collection and makes the control its own DataContext before InitializeComponent. It then puts
 * icon images on the two buttons. Clicking remove raises InOutColorRemove carrying the control
 * itself, and clicking the spot button raises MakeDeviceSpot carrying the current replacement;
 * each event-args class holds just that one object. For a system-wide replacement the remove
 * button and the apply check box are hidden.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.CompilerServices;

namespace EvdeVik.Controls
{
    public partial class InOutColorDisplay : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Writing this field directly skips the PropertyChanged notification that the
        /// ReplacementColor setter raises, so bound views are not told about the change.
        /// </summary>
        public ColorReplacement _ColorReplacement;
        /// <summary>
        /// Holds a copy of the plane entries taken once in the constructor; items added to
        /// replacement.Planes later do not appear here.
        /// </summary>
        public ObservableCollection<PlaneReplacement> Color { get; set; } = new ObservableCollection<PlaneReplacement>();

        public ColorReplacement ReplacementColor
        {
            get { return _ColorReplacement; }
            set {  _ColorReplacement = value; OnPropertyChanged("ReplacementColor"); }
        }

        public InOutColorDisplay(ColorReplacement replacement)
        {
            ReplacementColor = replacement;

            foreach (var piDif in replacement.Planes)
                Color.Add(piDif);

            // Set before InitializeComponent, so bindings created while the XAML loads already
            // have this control as their source.
            DataContext = this;

            InitializeComponent();

            // Set the Image property to the new BitmapImage.
            Uri target = new Uri("Images/colors.ico", UriKind.Relative);
            Image img = new Image();
            var image = new System.Windows.Media.Imaging.BitmapImage();
            image.BeginInit();
            image.UriSource = target;
            image.EndInit();
            img.Stretch = System.Windows.Media.Stretch.Fill;
            img.Source = image;
            btnSetSpot.Content = img;

            // Set the Image property to the new BitmapImage.
            target = new Uri("Images/XP_DELETE_SM_EN.png", UriKind.Relative);
            img = new Image();
            image = new System.Windows.Media.Imaging.BitmapImage();
            image.BeginInit();
            image.UriSource = target;
            image.EndInit();
            img.Stretch = System.Windows.Media.Stretch.Fill;
            img.Source = image;
            btnRemoveInOutColor.Content = img;

            // Hidden rather than Collapsed, so both controls keep their layout space when a
            // replacement is system-wide.
            btnRemoveInOutColor.Visibility = replacement.SystemWide ? Visibility.Hidden : Visibility.Visible;
            checkApply.Visibility = replacement.SystemWide ? Visibility.Hidden : Visibility.Visible;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        // Create the OnPropertyChanged method to raise the event
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void OnClick_RemoveInOutColor(object sender, RoutedEventArgs e)
        {
            // Passes the whole control so a handler can tell which display sent the request.
            InOutColorRemoveEventArgs eventArgs = new InOutColorRemoveEventArgs(this);
            OnInOutColorRemove(eventArgs);
        }
        protected void OnInOutColorRemove(InOutColorRemoveEventArgs e)
        {
            InOutColorRemove?.Invoke(this, e);
        }
        public event InOutColorRemoveEventHandler InOutColorRemove;

        private void OnClick_MakeDeviceSpot(object sender, RoutedEventArgs e)
        {
            // Carries the replacement as it is at click time, including any value assigned after
            // construction through ReplacementColor or the public field.
            MakeDeviceSpotEventArgs eventArgs = new MakeDeviceSpotEventArgs(ReplacementColor);
            OnMakeDeviceSpot(eventArgs);
        }

        protected void OnMakeDeviceSpot(MakeDeviceSpotEventArgs e)
        {
            MakeDeviceSpot?.Invoke(this, e);
        }
        public event MakeDeviceSpotEventHandler MakeDeviceSpot;

    }

    public class InOutColorRemoveEventArgs : EventArgs
    {
        private InOutColorDisplay _inOutColorDisplay;
        public InOutColorDisplay ColorDisplay
        {
            get { return _inOutColorDisplay; }
        }
        public InOutColorRemoveEventArgs(InOutColorDisplay inOutColorDisplay)
        {
            _inOutColorDisplay = inOutColorDisplay;
        }
    }

    public class MakeDeviceSpotEventArgs : EventArgs
    {
        private ColorReplacement _Spot;
        public ColorReplacement Spot
        {
            get { return _Spot; }
        }
        public MakeDeviceSpotEventArgs(ColorReplacement spot)
        {
            _Spot = spot;
        }
    }
}
