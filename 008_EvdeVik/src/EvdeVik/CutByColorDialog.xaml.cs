/*
 * Page that lists the colours of a ColorActionList, each with an enable flag, and reports the
 * user's choice through two events rather than a return value. SetColors fills the list and the
 * owner subscribes to EndDialogWithOK and EndDialogWithCancel. After OK, the owner queries
 * IsColorEnabled for each colour it cares about. A row's own button enables only that colour and
 * finishes at once, while the cut-selected button keeps all checked colours but first checks that
 * at least one is checked.
 */
using EvdeVik.Cutting;
using EvdeVik.Utilities;
using EvdeVik.XAML;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace EvdeVik
{
    /// <summary>
    /// Interaction logic for CutByColorDialog.xaml
    /// </summary>
    public partial class CutByColorDialog : Page
    {
        /// <summary>
        /// Bound list rows; the list is filled by SetColors and read back through IsColorEnabled.
        /// </summary>
        private ObservableCollection<CutColorListItem> m_colors = new ObservableCollection<CutColorListItem>();

        public CutByColorDialog()
        {
            InitializeComponent();
            DataContext = this;
        }

        public String GetWindowTitle()
        {
            return Translator.Translate(Properties.Resources.cut_by_color_title);
        }

        /// <summary>
        /// Appends to the existing rows without clearing, so calling this twice lists every colour
        /// twice. Every new row starts disabled.
        /// </summary>
        public void SetColors(ColorActionList colors)
        {
            foreach (ColorAction item in colors)
            {
                m_colors.Add(new CutColorListItem(item));
            }
        }

        public ObservableCollection<CutColorListItem> Colors
        {
            get { return this.m_colors; }
        }

        /// <summary>
        /// True if any enabled row matches the colour by CompareColors; an empty list or no match
        /// gives false.
        /// </summary>
        public Boolean IsColorEnabled(ColorAction color)
        {
            foreach (CutColorListItem CCL in m_colors)
            {
                if (CCL.CutColorEnabled && CCL.CutColor.CompareColors(color))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Per-row button: disables every row, then enables only the row that owns the clicked
        /// button, so exactly one colour is enabled when OK is raised.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            //Reset the colors
            foreach (CutColorListItem cc in m_colors)
            {
                cc.CutColorEnabled = false;
            }

            // Climbs from the clicked button to its ListBoxItem, whose DataContext is that row's
            // CutColorListItem. If it is not one, no row is enabled but OK is still raised.
            CutColorListItem Item = (sender as Visual).FindParentByType<ListBoxItem>().DataContext as CutColorListItem;
            if (Item != null)
            {
                Item.CutColorEnabled = true;
            }

            // This only selects one color, whoever called this expects on color to be selected.
            if (EndDialogWithOK != null)
            {
                this.EndDialogWithOK(this, new EventArgs());
            }
        }

        /// <summary>
        /// Raised with this page as sender; the owner closes the page and reads the result. Neither
        /// event is raised if nobody subscribed.
        /// </summary>
        public event EventHandler<EventArgs> EndDialogWithOK;
        public event EventHandler<EventArgs> EndDialogWithCancel;

        private void Info_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.ProcessStartInfo processStartInfo = new System.Diagnostics.ProcessStartInfo("https://help.vendor.example/website/digital_factory/en/production/menus/cutter_tab.htm")
            {
                UseShellExecute = true
            };
            System.Diagnostics.Process.Start(processStartInfo);
        }

        /// <summary>
        /// Sets every row to the checkbox's checked state, so the header checkbox acts as
        /// select-all or select-none.
        /// </summary>
        private void SelectAllOrNone_Click(object sender, RoutedEventArgs e)
        {
            CheckBox SelAll = sender as CheckBox;

            if (SelAll != null)
            {
                foreach (CutColorListItem cc in m_colors)
                {
                    cc.CutColorEnabled = SelAll.IsChecked.Value;
                }
            }
        }
        /// <summary>
        /// Finishes with OK only when at least one row is enabled.
        /// </summary>
        private void CutSelected_Click(object sender, RoutedEventArgs e)
        {
            bool SelectColors = false;
            foreach (CutColorListItem cc in m_colors)
            {
                if (cc.CutColorEnabled)
                {
                    SelectColors = true;
                    break;
                }
            }

            if (!SelectColors)
            {
                // With nothing selected the warning is shown. A false result cancels the page; a
                // true result returns without raising any event, so the page stays open for
                // another choice.
                bool RetVal = CutByColorWarningDialog.Display();
                if (!RetVal && (EndDialogWithCancel != null))
                {
                    this.EndDialogWithCancel(this, new EventArgs());
                }
                return;
            }
            if (EndDialogWithOK != null)
            {
                this.EndDialogWithOK(this, new EventArgs());
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            if (EndDialogWithCancel != null)
            {
                this.EndDialogWithCancel(this, new EventArgs());
            }
        }
    }
    /// <summary>
    /// Row model for the list: the colour plus an enable flag. Both setters notify bindings so
    /// checkboxes follow programmatic changes.
    /// </summary>
    public class CutColorListItem : INotifyPropertyChanged
    {
        private ColorAction m_CutColor;
        public CutColorListItem(ColorAction  color)
        {
            CutColor = color;
            CutColorEnabled = false;
        }
        public ColorAction CutColor
        {
            set
            {
                m_CutColor = value;
                NotifyPropertyChanged("CutColor");
            }
            get { return m_CutColor; }
        }

        private bool m_CutColorEnabled;
        public bool CutColorEnabled
        {
            set
            {
                m_CutColorEnabled = value;
                NotifyPropertyChanged("CutColorEnabled");
            }
            get { return m_CutColorEnabled; }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(String name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
