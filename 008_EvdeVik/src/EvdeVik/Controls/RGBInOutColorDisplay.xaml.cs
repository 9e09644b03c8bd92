/*
 * Displays one color replacement in two forms: its planes as given, and its cyan, magenta and
 * yellow planes renamed red, green and blue. The constructor fills both collections before it sets
 * itself as DataContext and builds the XAML, so bindings see filled lists. It then puts a delete
 * icon on the remove button and hides that button for system-wide replacements. Clicking remove
 * raises InOutColorRemove with arguments pointing back at this display.
 */
namespace EvdeVik.Controls;

using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

public partial class RGBInOutColorDisplay : UserControl, INotifyPropertyChanged
    {
        #region Fields and Properties

        /// <summary>
        /// Public backing field; assigning it directly skips the PropertyChanged notification that
        /// ReplacementColor raises.
        /// </summary>
        public ColorReplacement _ColorReplacement = null;
        public event PropertyChangedEventHandler PropertyChanged;

        void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public ColorReplacement ReplacementColor
        {
            get
            {
                return _ColorReplacement;
            }
            set
            {
                _ColorReplacement = value;
                OnPropertyChanged("ReplacementColor");
            }
        }

        /// <summary>
        /// Holds only renamed copies of the cyan, magenta and yellow planes, in the order they
        /// appear in Planes, with their values copied unchanged.
        /// </summary>
        public ObservableCollection<PlaneReplacement> RGBColor { get; set; } = new ObservableCollection<PlaneReplacement>();

        public ObservableCollection<PlaneReplacement> Color { get; set; } = new ObservableCollection<PlaneReplacement>();

        #endregion

        #region Constructor

        public RGBInOutColorDisplay(ColorReplacement replacement)
        {
            ReplacementColor = replacement;

            // A null replacement throws here, after ReplacementColor has already been set.
            // Example: planes Cyan 40 and Black 10 give RGBColor Red 40, and Color Cyan 40 and
            // Black 10.
            foreach (PlaneReplacement planeReplacement in replacement.Planes)
            {
                // Names must match exactly, including case; a plane that matches none of the three
                // checks goes only to Color.
                if (planeReplacement.Plane == "Cyan")
                {
                    PlaneReplacement planerepremant = new PlaneReplacement();
                    planerepremant.Plane = "Red";
                    planerepremant.Value = planeReplacement.Value;
                    RGBColor.Add(planerepremant);
                }
                if (planeReplacement.Plane == "Magenta")
                {
                    PlaneReplacement planerepremant = new PlaneReplacement();
                    planerepremant.Plane = "Green";
                    planerepremant.Value = planeReplacement.Value;
                    RGBColor.Add(planerepremant);
                }
                if (planeReplacement.Plane == "Yellow")
                {
                    PlaneReplacement planerepremant = new PlaneReplacement();
                    planerepremant.Plane = "Blue";
                    planerepremant.Value = planeReplacement.Value;
                    RGBColor.Add(planerepremant);
                }
                Color.Add(planeReplacement);
            }

            this.DataContext = this;
            this.InitializeComponent();
            Uri iconUri = new Uri("Images/XP_DELETE_SM_EN.png", UriKind.Relative);
            Image delcion = new Image();
            BitmapImage images = new BitmapImage();
            // UriSource must be set between BeginInit and EndInit, and EndInit is when the image
            // source is applied.
            images.BeginInit();
            images.UriSource = iconUri;
            images.EndInit();
            delcion.Stretch = System.Windows.Media.Stretch.Fill;
            delcion.Source = images;
            this.btnRemoveInOutColor.Content = delcion;
            // Hidden keeps the button's layout space, so entries line up whether or not they can
            // be removed.
            this.btnRemoveInOutColor.Visibility = replacement.SystemWide ? Visibility.Hidden : Visibility.Visible;
        }

        #endregion

        #region EventHandlers
        private void OnClick_RemoveInOutColor(object sender, RoutedEventArgs e)
        {
            RGBInOutColorRemoveEventArgs args = new RGBInOutColorRemoveEventArgs(this);
            OnInOutColorRemove(args);
        }

        public event RGBInOutColorRemoveEventHandler InOutColorRemove;
        protected void OnInOutColorRemove(RGBInOutColorRemoveEventArgs e)
        {
            InOutColorRemove?.Invoke(this, e);
        }
        #endregion
    }

    public class RGBInOutColorRemoveEventArgs : EventArgs
    {
        private RGBInOutColorDisplay _inOutColorDisplay = null;
        public RGBInOutColorDisplay ColorDisplay
        {
            get { return _inOutColorDisplay; }
        }
        public RGBInOutColorRemoveEventArgs(RGBInOutColorDisplay inOutColorDisplay)
        {
            _inOutColorDisplay = inOutColorDisplay;
        }
    }
