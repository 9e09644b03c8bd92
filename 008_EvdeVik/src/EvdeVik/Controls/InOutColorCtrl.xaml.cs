/*
 * User control that turns a click on its add button into an InOutColorAdd event with empty
 * arguments; it keeps no color state itself.
 */
namespace EvdeVik.Controls;

using System;
using System.Windows;
using System.Windows.Controls;

public partial class InOutColorCtrl : UserControl
    {
        #region Constructor
        public InOutColorCtrl()
        {
            this.InitializeComponent();
        }
        #endregion

        #region Event Handlers

        private void OnClick_AddInOutColor(object sender, RoutedEventArgs e)
        {
            EventArgs args = new EventArgs();
            OnInOutColorAdd(args);
        }

        public event InOutColorAddEventHandler InOutColorAdd;
        /// <summary>
        /// With no subscribers, the null-conditional call makes a click do nothing.
        /// </summary>
        protected void OnInOutColorAdd(EventArgs e)
        {
            InOutColorAdd?.Invoke(this, e);
        }

        #endregion
    }
