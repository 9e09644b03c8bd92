/*
 * Hosts an add button for in/out colours: a click creates an empty EventArgs and raises
 * InOutColorAdd with this control as sender, so the parent decides what to add; nothing happens
 * when no handler is attached.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using EvdeVik.Utilities;

namespace EvdeVik.Controls
{
    /// <summary>
    /// Interaction logic for CMYKInOutColorCtrl.xaml
    /// </summary>
    public partial class CMYKInOutColorCtrl : UserControl
    {
        public event CMYKInOutColorAddEventHandler InOutColorAdd;

        public CMYKInOutColorCtrl()
        {
            InitializeComponent();
        }

        private void OnClick_AddInOutColor(object sender, RoutedEventArgs e)
        {
            EventArgs args = new EventArgs();
            OnInOutColorAdd(args);
        }

        protected void OnInOutColorAdd(EventArgs e)
        {
            if (InOutColorAdd != null)
                InOutColorAdd(this, e);
        }
    }
}
