/*
 * Hosts an add button for in colours: the click raises InColorAdd with this control as sender and
 * an empty EventArgs, and OnInColorAdd does nothing when no handler is attached.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace EvdeVik.Controls
{
    /// <summary>
    /// Interaction logic for InColorCtrl.xaml
    /// </summary>
    public partial class InColorCtrl : UserControl
    {
        public event InColorAddEventHandler InColorAdd;

        public InColorCtrl()
        {
            InitializeComponent();
        }

        private void OnClick_AddInColor(object sender, RoutedEventArgs e)
        {
            EventArgs args = new EventArgs();
            OnInColorAdd(args);
        }

        protected void OnInColorAdd(EventArgs e)
        {
            if (InColorAdd != null)
                InColorAdd(this, e);
        }
    }
}
