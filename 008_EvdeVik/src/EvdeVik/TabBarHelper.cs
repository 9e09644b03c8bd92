/*
 * Builds a two-level tab bar of sections and items, bound through the page's tab_bar list.
 * Selecting an item raises SelectTabItem. Each TabItem subscribes to that event in its
 * constructor, marks itself selected only when both its key and its section's key match, and then
 * has its section refresh HasSelected. Sections with visible buttons count as layers. Their button
 * handlers raise the layer events with the section key, and remove, move up and move down fire
 * only while more than one layer exists.
 */
using GenericHelpers;
using EvdeVik.Properties;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace EvdeVik
{
    /// <summary>
    /// Carries both the item key and its section's key, because AddItem checks item keys for
    /// uniqueness only within a section.
    /// </summary>
    public class SelectTabItemArgs : EventArgs
    {
        private string _itemkey;
        private string _itemsection;

        public SelectTabItemArgs(string itemkey, string itemsection)
        {
            _itemkey = itemkey;
            _itemsection = itemsection;
        }

        public string ItemKey
        {
            get { return _itemkey; }
        }

        public string ItemSection
        {
            get { return _itemsection; }
        }
    }

    /// <summary>
    /// Carries the key of the section whose layer button was clicked.
    /// </summary>
    public class LayerArgs : EventArgs
    {
        private string _layername;

        public LayerArgs(string layername)
        {
            _layername = layername;
        }

        public string layername
        {
            get { return _layername; }
        }
    }

    /// <summary>
    /// Interaction logic for TabBar.xaml
    /// </summary>
    public partial class TabBar : System.Windows.Controls.Page
    {
        public event SelectTabItemHandler SelectTabItem;
        public event AddLayerHandler AddLayer;
        public event RemoveLayerHandler RemoveLayer;
        public event MoveDownLayerHandler MoveDownLayer;
        public event MoveUpLayerHandler MoveUpLayer;

        /// <summary>
        /// Backing list for tab_bar; Has finds a section by Key with a linear scan.
        /// </summary>
        private ObservableCollection<TabSection> _sections = new ObservableCollection<TabSection>();

        public TabBar()
        {
            InitializeComponent();
            tab_bar.ItemsSource = Sections;
        }

        /// <summary>
        /// A duplicate key is ignored, so the first registration's name and help ID are kept.
        /// Buttons are shown when hasButton is set or the caption equals one fixed string; either
        /// way the section then counts as a layer.
        /// </summary>
        public void AddCategory(String name, String key, bool hasButton, int helpID)
        {
            if (Has(key) == null)
            {
                TabSection section = new TabSection(name, key, this, helpID);
                // needed for percent Color Conversion dialog
                if (hasButton || section.Caption == "(*v*)Printmode overrides")
                    section.ButtonsVisibility = Visibility.Visible;
                Sections.Add(section);
            }
        }

        /// <summary>
        /// The category must already exist, otherwise an exception is thrown. An item key that
        /// already exists in that section is ignored.
        /// </summary>
        public void AddItem(String name, String itemkey, String categorykey, int helpID)
        {
            TabSection section = Has(categorykey);
            if (section == null)
            {
                throw new Exception("Must add category page first before adding item for category");
            }

            if (section.Has(itemkey) != null)
            {
                return;
            }

            section.Add(new TabItem(name, itemkey, section, helpID));
        }

        /// <summary>
        /// Uses the same event as a mouse click, so every item re-evaluates its IsSelected.
        /// </summary>
        public void SelectItem(String itemkey, String itemsection)
        {
            SelectTabItem(this, new SelectTabItemArgs(itemkey, itemsection));
        }

        public void ClearItems()
        {
            Sections.Clear();
        }

        private TabSection Has(String key)
        {
            foreach (var iterateSections in Sections)
            {
                if (iterateSections.Key == key)
                {
                    return iterateSections;
                }
            }
            return null;
        }

        /// <summary>
        /// Counts sections with visible buttons, so the last remaining layer is never removed.
        /// RemoveLayer is raised before the section leaves the list.
        /// </summary>
        private void OnRemoveLayer(object sender, RoutedEventArgs e)
        {
            var tabSection = (sender as System.Windows.Controls.Button).DataContext as TabSection;
            int layerCount = 0;
            foreach (var iterateSections in Sections)
            {
                if (iterateSections.ButtonsVisibility == Visibility.Visible)
                    layerCount++;
            }
            if (layerCount > 1)
            {
                RemoveLayer(this, new LayerArgs(tabSection.Key));
                Sections.Remove(tabSection);
            }
        }

        private void OnAddLayer(object sender, RoutedEventArgs e)
        {
            var tabSection = (sender as System.Windows.Controls.Button).DataContext as TabSection;
            AddLayer(this, new LayerArgs(tabSection.Key));
        }

        /// <summary>
        /// Like removal, this needs at least two layers. The section list itself is not reordered
        /// here.
        /// </summary>
        private void OnMoveDownLayer(object sender, RoutedEventArgs e)
        {
            var tabSection = (sender as System.Windows.Controls.Button).DataContext as TabSection;
            int layerCount = 0;
            foreach (var iterateSections in Sections)
            {
                if (iterateSections.ButtonsVisibility == Visibility.Visible)
                    layerCount++;
            }
            if (layerCount > 1)
            {
                MoveDownLayer(this, new LayerArgs(tabSection.Key));
            }
        }

        private void OnMoveUpLayer(object sender, RoutedEventArgs e)
        {
            var tabSection = (sender as System.Windows.Controls.Button).DataContext as TabSection;
            int layerCount = 0;
            foreach (var iterateSections in Sections)
            {
                if (iterateSections.ButtonsVisibility == Visibility.Visible)
                    layerCount++;
            }
            if (layerCount > 1)
            {
                MoveUpLayer(this, new LayerArgs(tabSection.Key));
            }
        }

        private ObservableCollection<TabSection> Sections
        {
            get { return _sections; }
        }

        /// <summary>
        /// Sends both keys, so items with the same key in different sections are told apart.
        /// </summary>
        private void ClickTabItem(object sender, MouseButtonEventArgs e)
        {
            var tabItem = (sender as System.Windows.Controls.Label).DataContext as TabItem;
            SelectTabItem(this, new SelectTabItemArgs(tabItem.Key, tabItem.Section.Key));
        }

        /// <summary>
        /// Registers help as each label loads: a label bound to a TabItem uses that item's help ID,
        /// and any other label falls back to the TabBar help ID.
        /// </summary>
        private void Label_Loaded(object sender, RoutedEventArgs e)
        {
            var label = (sender as System.Windows.Controls.Label);
            if (null != label)
            {
                var data = label.DataContext as TabItem;
                if (null != data)
                {
                    HelpManager.RegisterForHelp(label, data.HelpID);
                }
                else
                {
                    HelpManager.RegisterForHelp(label, HelpElementID.TabBar);
                }
            }
        }
    }

    /// <summary>
    /// This class represent a header which splits category and items
    /// </summary>
    public class TabSection : ObservableCollection<TabItem>, INotifyPropertyChanged
    {
        /// <summary>
        /// Collapsed by default; Visible marks the section as a layer for the counts in the layer
        /// handlers. The setter raises no change notification.
        /// </summary>
        private Visibility _buttonsVisibility = Visibility.Collapsed;
        public Visibility ButtonsVisibility
        {
            get { return _buttonsVisibility; }
            set { _buttonsVisibility = value; }
        }

        private String _caption;
        private String _key;
        private TabBar _parent;

        public String Caption
        {
            get { return _caption; }
            set { _caption = value; } //no notify, don't expect caption changes
        }

        public String Key
        {
            get { return _key; }
        }

        public TabBar Parent
        {
            get { return _parent; }
        }

        public HelpElementID HelpID { get; set; }

        /// <summary>
        /// Returns the section itself as its item list, for bindings.
        /// </summary>
        public ObservableCollection<TabItem> Tabs
        {
            get { return this; }
        }

        /// <summary>
        /// The numeric help ID is converted to a section-level HelpElementID, while TabItem
        /// converts it with ConvertToTab.
        /// </summary>
        public TabSection(String caption, String key, TabBar parent,int helpID)
        {
            _caption = caption;
            _key = key;
            _parent = parent;
            this.HelpID = HelpElementIDUtilities.ConvertToSection(helpID);
        }

        /// <summary>
        /// Recomputed on every read, so bindings refresh only when UpdateSection raises the change
        /// notification.
        /// </summary>
        public bool HasSelected
        {
            get
            {
                foreach (var tab in this)
                {
                    if (tab.IsSelected)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public void UpdateSection()
        {
            OnPropertyChanged(new PropertyChangedEventArgs("HasSelected"));
        }

        /// <summary>
        /// Creating the TabItem also subscribes it to the parent bar's SelectTabItem event.
        /// </summary>
        public TabItem Add(String caption, String key, int helpID)
        {
            TabItem tabItem = new TabItem(caption, key, this, helpID);
            base.Add(tabItem);
            return tabItem;
        }

        public TabItem Has(String key)
        {
            foreach (var tab in this)
            {
                if (tab.Key == key)
                {
                    return tab;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// This class represent an item in the category
    /// </summary>
    public class TabItem : INotifyPropertyChanged
    {
        private String _caption;
        private String _key;
        private bool _selected = false;
        private TabSection _section;

        public String Caption
        {
            get { return _caption; }
            set { _caption = value; OnPropertyChanged("Caption"); }
        }

        public String Key
        {
            get { return _key; }
        }

        public TabSection Section
        {
            get { return _section; }
        }

        public HelpElementID HelpID { get; set; }

        public bool IsSelected
        {
            get { return _selected; }
            // Every assignment, even of an unchanged value, notifies bindings and makes the
            // section refresh HasSelected.
            set { _selected = value; OnPropertyChanged("IsSelected"); Section.UpdateSection(); }
        }

        public TabItem(String caption, String key, TabSection section, int helpID)
        {
            _caption = caption;
            _key = key;
            _section = section;
            HelpID = HelpElementIDUtilities.ConvertToTab(helpID);
            // Subscribing here lets each item hear every selection and clear itself when another
            // item is chosen. The bar's event keeps a reference to each item through this handler.
            _section.Parent.SelectTabItem += new SelectTabItemHandler(OnSelectTabItem);
        }

        private void OnSelectTabItem(object sender, SelectTabItemArgs args)
        {
            // Example: selecting ("a", "s1") sets the item keyed "a" in section "s1" to true and
            // every other item, including an "a" in section "s2", to false.
            IsSelected = args.ItemKey == Key && args.ItemSection == Section.Key;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(String propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }
    }
}
