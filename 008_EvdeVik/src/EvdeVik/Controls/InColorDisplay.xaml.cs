/*
 * Shows one ColorReplacement with its planes and lets the user ask for its removal. The
 * constructor stores the replacement and copies its planes into a bindable collection. It then
 * makes the control its own data context, loads the XAML and puts an image on the remove button.
 * Clicking that button raises InColorRemove with this control in the args, so any removal is done
 * by subscribers.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace EvdeVik.Controls
{
    /// <summary>
    /// Логика взаимодействия для InColorDisplay.xaml
    /// </summary>
    public partial class InColorDisplay : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Событие обновления значений свойств.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public ColorReplacement _ColorReplacement;
        /// <summary>
        /// The setter raises PropertyChanged so bindings refresh; writing the public field directly
        /// raises nothing.
        /// </summary>
        public ColorReplacement ReplacementColor
        {
            get { return _ColorReplacement; }
            set
            {
                _ColorReplacement = value;
                OnPropertyChanged(nameof(ReplacementColor));
            }
        }
        /// <summary>
        /// Filled once in the constructor, so later changes to replacement.Planes are not reflected
        /// here.
        /// </summary>
        public ObservableCollection<PlaneReplacement> Color { get; set; } = new ObservableCollection<PlaneReplacement>();

        public InColorDisplay(ColorReplacement replacement)
        {
            ReplacementColor = replacement;
            foreach (var plane in replacement.Planes)
            {
                Color.Add(plane);
            }
            // Set before InitializeComponent so XAML bindings resolve against this control.
            DataContext = this;

            InitializeComponent();

            var grid = new Uri("Images/XP_DELETE_SM_EN.png", UriKind.Relative);
            var image1 = new Image();

            // Set image source.
            var grid1 = new BitmapImage();
            grid1.BeginInit();
            grid1.UriSource = grid;
            grid1.EndInit();

            image1.Stretch = Stretch.Fill;
            image1.Source = grid1;
            // Overwrites any button content defined in XAML.
            btnRemoveInColor.Content = image1;
        }

        private void OnClick_RemoveInColor(object sender, RoutedEventArgs e)
        {
            InColorRemoveEventArgs args = new InColorRemoveEventArgs(this);
            OnInColorRemove(args);
        }
        protected void OnInColorRemove(InColorRemoveEventArgs e)
        {
            // With no subscriber, clicking does nothing.
            InColorRemove?.Invoke(this, e);
        }
        public event InColorRemoveEventHandler InColorRemove;
    }
}
