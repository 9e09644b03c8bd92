/*
 * Modal WPF dialog for entering a tile number, owned by a native window handle the caller passes
 * in. It is its own DataContext, so bindings resolve against UserTileNumber, whose setter raises
 * PropertyChanged. OK sets DialogResult to true and Cancel to false; callers read UserTileNumber
 * only after ShowDialog returns true.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;


namespace EvdeVik.Nix
{
    /// <summary>
    /// Interaction logic for SimpleEdit.xaml
    /// </summary>
    public partial class SimpleEdit : Window, INotifyPropertyChanged
    {
        public string UserTileNumber
        {
            get { return _UserTileNumber; }
            set
            {
                _UserTileNumber = value;
                OnPropertyChanged("UserTileNumber");
            }
        }
        private string _UserTileNumber = "";

        public SimpleEdit(IntPtr parent, string userTileNumber)
        {
            // The starting value is set before InitializeComponent, and the owner goes through
            // WindowInteropHelper because the parent is a raw handle rather than a WPF Window.
            UserTileNumber = userTileNumber;

            var helper = new WindowInteropHelper(this);
            helper.Owner = parent;

            this.DataContext = this;

            InitializeComponent();
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;

            Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;

            Close();
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
