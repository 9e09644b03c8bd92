/*
 * Settings page that exposes a ResolutionData object for binding, with a converter and a combo box
 * source for choosing a resolution mode. ResolutionData holds the selected mode and announces
 * changes to it. ResolutionModes supplies the three choices with translated labels, and the
 * converter maps any value to Visible.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using EvdeVik.Utilities;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Globalization;
using Microsoft.Win32;

namespace EvdeVik
{
    public partial class CutterSettings : Page
    {
        /// <summary>
        /// One instance per page, exposed read-only through ResolutionInfo; bindings change its
        /// mode, not the reference.
        /// </summary>
        private ResolutionData m_resolutioninfo = new ResolutionData();

        public CutterSettings()
        {
            InitializeComponent();
        }

        public ResolutionData ResolutionInfo
        {
            get { return m_resolutioninfo; }
        }
    }

    /// <summary>
    /// Bindable holder of the chosen mode; every assignment raises PropertyChanged, even when the
    /// value is unchanged.
    /// </summary>
    public class ResolutionData : INotifyPropertyChanged
    {
        private ResolutionModes.e m_resolutionmode;
        public ResolutionModes.e ResolutionMode
        {
            get { return m_resolutionmode; }

            set
            {
                m_resolutionmode = value;
                OnPropertyChanged("ResolutionMode");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }
    }

    public class ResolutionMode2Visiblity : IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// Returns Visible for every input, whatever the mode or parameter is.
        /// </summary>
        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Visibility.Visible;
        }

        /// <summary>
        /// One-way only; a two-way binding that writes back throws NotSupportedException.
        /// </summary>
        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }

    /// <summary>
    /// Combo box source whose items pair a translated label with an enum value.
    /// </summary>
    public class ResolutionModes : ObservableCollection<GComboDataItem<ResolutionModes.e>>
    {
        public enum e
        {
            Simple,
            Advanced,
            Manual
        }

        /// <summary>
        /// Items are added in enum order Simple, Advanced, Manual, and labels are translated once
        /// when the list is created.
        /// </summary>
        public ResolutionModes()
        {
            Add(new GComboDataItem<e>(Translator.Translate(Properties.Resources.simple), e.Simple));
            Add(new GComboDataItem<e>(Translator.Translate(Properties.Resources.advanced), e.Advanced));
            Add(new GComboDataItem<e>(Translator.Translate(Properties.Resources.manual), e.Manual));
        }
    }
}
