/*
 * Runs a modal window for assigning cut actions to colors: it sorts the supplied colors, shows
 * them twenty per page, and edits the action of whichever color is selected. A second sorted,
 * filtered view of the queue colors offers choices for a different outline color and leaves out
 * the selected color itself. SetData loads the XAML and builds both views, so it must run before
 * the window is shown or any control is touched, and SetCutterBase, if used, must run before
 * SetData. On close, edits are written back only when global editing is enabled, and the views are
 * released. Also defines the manage-process event arguments and a two-boolean converter.
 */
using System;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.ComponentModel;

using System.IO;
using System.Xml;
using System.Collections.Generic;

using EvdeVik.Utilities;
using EvdeVik.Cutting;

namespace EvdeVik
{
    public partial class CutActionPage : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Gates write-back: the close and smoothing handlers change the selected action only while
        /// this is true.
        /// </summary>
        private bool _GlobalEnable = true;
        /// <summary>
        /// Set to true only when the cutter's global process values hold SUMMACUTMATERIAL, after
        /// SetData has loaded the material list.
        /// </summary>
        private bool _GlobalPropertiesDisplay = false;
        /// <summary>
        /// Stays null unless SetCutterBase is called, in which case SetData skips the material
        /// list.
        /// </summary>
        private EvdeVik.Cutting.CutterBase _CutterBase;
        /// <summary>
        /// Only stores the unit code and decimal places; InitializeComponent is deferred to
        /// SetData.
        /// </summary>
        public CutActionPage( int nDisplayUnit, int nDecimalPlaces )
        {
            _DisplayUnit = nDisplayUnit;
            _DecimalPlaces = nDecimalPlaces;
        }

        public string GetWindowTitle()
        {
            return EvdeVik.Utilities.Translator.Translate(EvdeVik.Properties.Resources.color_assignment_title);
        }

        public void SetCutterBase(EvdeVik.Cutting.CutterBase cutterbase)
        {
            _CutterBase = cutterbase;
        }

        /// <summary>
        /// Wraps the single color in a new one-item list and passes it to the list overload, which
        /// sets the global flag again.
        /// </summary>
        public void SetData(EvdeVik.Cutting.ColorAction color, EvdeVik.Cutting.ColorActionList queuecolors, bool bGlobalEnbable)
        {
            _GlobalEnable = bGlobalEnbable;
            ColorActionList colorlist = new ColorActionList();
            colorlist.Add(color);
            SetData(colorlist, queuecolors, bGlobalEnbable);
        }


        /// <summary>
        /// Only write back those colors if the global is enabled
        /// </summary>
        public void SetData(EvdeVik.Cutting.ColorActionList colors, EvdeVik.Cutting.ColorActionList queuecolors, bool bGlobalEnable)
        {          
            // The window's controls are created here rather than in the constructor, so every
            // control access must follow this call.
            InitializeComponent();

            bool res = false;
            // The material list is loaded only when a cutter was set and its global process values
            // contain SUMMACUTMATERIAL.
            if (_CutterBase != null)
            {
                if (_CutterBase.Globals.ProcessValues.ContainsKey("SUMMACUTMATERIAL"))
                {
                    LoadSummaMaterialDB();
                    res = true;

                }
            }

            GlobalPropertiesDisplay = res;
            DataContext = this;

            // Maps the display unit code: 1 is millimetres, 2 centimetres, 3 inches, and any other
            // value points.
            MeasurementUnit displayUnit = null;
            if (_DisplayUnit == 1)
            {
                displayUnit = MeasurementUnits.MM;
            }
            else if (_DisplayUnit == 2)
            {
                displayUnit = MeasurementUnits.CM;
            }
            else if (_DisplayUnit == 3)
            {
                displayUnit = MeasurementUnits.Inches;
            }
            else
            {
                displayUnit = MeasurementUnits.Points; 
            }

           // Publishes unit and precision as window resources; the storage unit is always
           // centimetres, whatever the display unit.
           this.Resources["storageUnit"] = MeasurementUnits.CM;
            this.Resources["measurementType"] = MeasurementTypes.Length;
            this.Resources["displayUnit"] = displayUnit;
            this.Resources["decimalPlaces"] = _DecimalPlaces;

            _GlobalEnable = bGlobalEnable;
            // Orders colors enabled first, then named ones, then by descending C, M, Y and K
            // components; the queue view below uses the same keys.
            _SortedView = new ListCollectionView(colors);
            _SortedView.SortDescriptions.Add(new SortDescription("Enabled", ListSortDirection.Descending));
            _SortedView.SortDescriptions.Add(new SortDescription("IsNamed", ListSortDirection.Descending));
            _SortedView.SortDescriptions.Add(new SortDescription("Color.C", ListSortDirection.Descending));
            _SortedView.SortDescriptions.Add(new SortDescription("Color.M", ListSortDirection.Descending));
            _SortedView.SortDescriptions.Add(new SortDescription("Color.Y", ListSortDirection.Descending));
            _SortedView.SortDescriptions.Add(new SortDescription("Color.K", ListSortDirection.Descending));

            _QueueColors = queuecolors;
            _SortedQueueListView = new ListCollectionView(_QueueColors);
            _SortedQueueListView.SortDescriptions.Add(new SortDescription("Enabled", ListSortDirection.Descending));
            _SortedQueueListView.SortDescriptions.Add(new SortDescription("IsNamed", ListSortDirection.Descending));
            _SortedQueueListView.SortDescriptions.Add(new SortDescription("Color.C", ListSortDirection.Descending));
            _SortedQueueListView.SortDescriptions.Add(new SortDescription("Color.M", ListSortDirection.Descending));
            _SortedQueueListView.SortDescriptions.Add(new SortDescription("Color.Y", ListSortDirection.Descending));
            _SortedQueueListView.SortDescriptions.Add(new SortDescription("Color.K", ListSortDirection.Descending));
            // Hides the queue entry whose color name matches the selected color, so a color cannot
            // be its own outline; with nothing selected, every entry is hidden.
            // ColorList_SelectionChanged reapplies this filter.
            _SortedQueueListView.Filter = value =>
            {
                bool bWrite = false;
                if (SelectedColor != null && value is ColorAction)
                {
                    bWrite = !(value as ColorAction).Color.Name.Equals(SelectedColor.Color.Name);
                }
                return bWrite;
            };

            OutlineColorList.ItemsSource = _SortedQueueListView;

            // Builds the first page; SelectedColor reads through the paging state, so the outline
            // and smoothing setup below must follow.
            PrepPagedColors();

            // Take care of selection imports after paging has been sorted
            if (SelectedColor != null && SelectedColor.Action.OutlineUsesDifferentColor == true)
            {
                // Picks the filtered queue entry with the same name as the stored outline color,
                // or null if none matches.
                OutlineColorList.SelectedItem = _SortedQueueListView.Cast<ColorAction>().FirstOrDefault(color => color.Color.Name.Equals(SelectedColor.Action.OutlineColor.Color.Name));
            }
            else
            {
                OutlineColorList.SelectedItem = null;
            }

            // Shows the stored smoothing amount in the combo: 0.02 is index 0, 0.005 index 1 and
            // 0.001 index 2; any other amount leaves the combo as loaded.
            if (SelectedColor != null && SelectedColor.Action.SmoothCutPaths == true)
            {
                if (ColorHelper.AreDoublesEqual(SelectedColor.Action.SmoothAmount, 0.02))
                {
                    this.smoothAmountCombo.SelectedIndex = 0;
                }
                else if (ColorHelper.AreDoublesEqual(SelectedColor.Action.SmoothAmount, 0.005))
                {
                    this.smoothAmountCombo.SelectedIndex = 1;
                }
                else if (ColorHelper.AreDoublesEqual(SelectedColor.Action.SmoothAmount, 0.001))
                {
                    this.smoothAmountCombo.SelectedIndex = 2;
                }
            }
        }

        /// <summary>
        /// Copies the sorted items whose position lies in [MinPageIndex, MaxPageIndex) into a new
        /// list; for page 2 of 45 colors that is positions 40 to 44. Assigning PagedColors then
        /// raises the paging notifications and restores the row selection.
        /// </summary>
        private void PrepPagedColors()
        {
            // The prior selected index may be invalide
            int selectedIndex = Math.Max(0, this.ColorList.SelectedIndex);

            ColorActionList colors = new ColorActionList();
            int index = 0;
            foreach (ColorAction color in _SortedView)
            {
                if (index >= MinPageIndex && index < MaxPageIndex)
                {
                    colors.Add(color);
                }
                index++;
            }
            
            PagedColors = colors;
        }

        /// <summary>
        /// Maps the list's page-relative row to the full sorted view by adding MinPageIndex, and
        /// treats no selection as the first row. Example: row 3 on page 1 is item 23. Returns null
        /// before data is set, after close, or when there are no colors.
        /// </summary>
        public ColorAction SelectedColor
        {
            get 
            {
                if (_SortedView == null)
                {
                    return null;
                }
                if (_SortedView.IsEmpty == true)
                {
                    return null;
                }

                int sel = Math.Max(0, ColorList.SelectedIndex);
                return _SortedView.GetItemAt(sel + MinPageIndex) as ColorAction;
            }
        }

        public bool GlobalEnable
        {
            get { return _GlobalEnable; }
            set { _GlobalEnable = value; OnPropertyChanged("GlobalEnable"); }
        }

        public bool GlobalPropertiesDisplay
        {
            get { return _GlobalPropertiesDisplay; }
            set { _GlobalPropertiesDisplay = value; OnPropertyChanged("GlobalPropertiesDisplay"); }
        }
        


        /// <summary>
        /// Raised by the manage-process button with a ClickColorActionEventArgs carrying the
        /// selected color.
        /// </summary>
        public event EventHandler<EventArgs> ClickManageProcess;

        /// <summary>
        /// Does nothing without a subscriber. After the handler returns, the selected color is told
        /// its Processes changed, and if its action has no process, the first process the database
        /// lists for its cutter is assigned; the window is then reactivated.
        /// </summary>
        private void Process_dialog_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (ClickManageProcess == null)
                return;

            ClickColorActionEventArgs args = new ClickColorActionEventArgs(SelectedColor);
            ClickManageProcess(this, args);

            if (SelectedColor != null)
            {
                SelectedColor.OnPropertyChanged("Processes");

                if (SelectedColor.Action.Process == null)
                {
                    SelectedColor.Action.Process = global::Cutting.ProcessDatabase.CutProcessDatabaseInterface.Database.GetProcesses(SelectedColor.Cutter)[0];
                }
            }

            this.Activate();
        }

        /// <summary>
        /// Announces the new SelectedColor and reapplies the queue filter, so the newly selected
        /// color drops out of the outline choices.
        /// </summary>
        private void ColorList_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            OnPropertyChanged("SelectedColor");
            if( _SortedQueueListView != null )
                _SortedQueueListView.Refresh();
        }
        /// <summary>
        /// Setting keeps the current row number but clamps it to the new page's last row; for
        /// example, row 15 becomes row 4 on a five-item page, and an empty page gives -1.
        /// </summary>
        public ColorActionList PagedColors
        {
            get { return _PagedColors; }
            set 
            {
                int selectedIndex = Math.Max(0, this.ColorList.SelectedIndex);
                _PagedColors = value; 

                OnPropertyChanged("PagedColors");
                OnPropertyChanged("SelectedColor");
                OnPropertyChanged("FirstColorIndex");
                OnPropertyChanged("LastColorIndex");
                OnPropertyChanged("EnablePreviousPageButton");
                OnPropertyChanged("EnableNextPageButton");

                ColorList.SelectedIndex = Math.Min(selectedIndex, _PagedColors.Count-1);
                ColorList.Focus();
            }
        }

        
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

      	private ListCollectionView _SortedView;
		private ListCollectionView _SortedQueueListView;
        private ColorActionList _PagedColors = new ColorActionList();
		
		private ColorActionList _QueueColors;

        /// <summary>
        /// Zero-based page number, changed through PageIndex, which rebuilds the page.
        /// </summary>
        private int _PageIndex;
        private int _DisplayUnit;
        private int _DecimalPlaces;
        /// <summary>
        /// Colors per page; all the paging arithmetic multiplies or divides by it.
        /// </summary>
        private int _PageItemCount = 20;

        private void PreviousPage_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Stays on page 0 rather than going negative.
            if (_PageIndex == 0)
            {
                return;
            }
            PageIndex--;
        }

        private void NextPage_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if(_SortedView == null)
            {
                return;
            }
            // Last page index: 45 colors give 44 / 20 = 2, and an empty view gives 0 because
            // integer division truncates -1 / 20 to 0.
            int maxIndex = (_SortedView.Count - 1) / _PageItemCount;
            if (_PageIndex == maxIndex)
            {
                return;
            }
            PageIndex++;
        }

        /// <summary>
        /// Defaults the outline choice to the first queue entry when none is selected, then updates
        /// the dependent controls.
        /// </summary>
        private void UseDifferentColorCheckbox_Click(object sender, RoutedEventArgs e)
        {
            if( OutlineColorList.SelectedIndex == -1 )
				OutlineColorList.SelectedIndex = 0;


            UpdateExistingCutStrokeCtrls();
        }

        /// <summary>
        /// Disables the six start-point, weld, smoothing and peel-tab controls while keeping the
        /// object is checked, and enables them otherwise.
        /// </summary>
        private void OutineReplaceThisCutProcess_Click(object sender, RoutedEventArgs e)
        {
            if (chk_outline_keep_object.IsChecked == true)
            {
                this.chkAdjStartPoint.IsEnabled = false;
                this.cmbStartPointStyle.IsEnabled = false;
                this.chkBasicWeld.IsEnabled = false;
                this.chkSmoothCutPaths.IsEnabled = false;
                this.smoothAmountCombo.IsEnabled = false;
                this.chkApplyPeelTab.IsEnabled = false;
            }
            else
            {
                this.chkAdjStartPoint.IsEnabled = true;
                this.cmbStartPointStyle.IsEnabled = true;
                this.chkBasicWeld.IsEnabled = true;
                this.chkSmoothCutPaths.IsEnabled = true;
                this.smoothAmountCombo.IsEnabled = true;
                this.chkApplyPeelTab.IsEnabled = true;
            }
            
        }

        /// <summary>
        /// Applies the same rule as the handler above, but only while a different outline color is
        /// used; with that box unchecked, all six controls are enabled.
        /// </summary>
        private void UpdateExistingCutStrokeCtrls()
        {
            if (UseDifferentColorCheckbox.IsChecked == true)
            {
                if (chk_outline_keep_object.IsChecked == true)
                {
                    this.chkAdjStartPoint.IsEnabled = false;
                    this.cmbStartPointStyle.IsEnabled = false;
                    this.chkBasicWeld.IsEnabled = false;
                    this.chkSmoothCutPaths.IsEnabled = false;
                    this.smoothAmountCombo.IsEnabled = false;
                    this.chkApplyPeelTab.IsEnabled = false;
                }
                else
                {
                    this.chkAdjStartPoint.IsEnabled = true;
                    this.cmbStartPointStyle.IsEnabled = true;
                    this.chkBasicWeld.IsEnabled = true;
                    this.chkSmoothCutPaths.IsEnabled = true;
                    this.smoothAmountCombo.IsEnabled = true;
                    this.chkApplyPeelTab.IsEnabled = true;
                }
                
            }
            else
            {
                this.chkAdjStartPoint.IsEnabled = true;
                this.cmbStartPointStyle.IsEnabled = true;
                this.chkBasicWeld.IsEnabled = true;
                this.chkSmoothCutPaths.IsEnabled = true;
                this.smoothAmountCombo.IsEnabled = true;
                this.chkApplyPeelTab.IsEnabled = true;
            }
        }

        /// <summary>
        /// Clears the outline choice, so closing then resets OutlineUsesDifferentColor.
        /// </summary>
        private void UseDifferentColorCheckbox_Unchecked(object sender, RoutedEventArgs e)
        {
            OutlineColorList.SelectedItem = null;
        }

        private void UseDifferentColorCheckbox_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            UpdateExistingCutStrokeCtrls();

        }

        /// <summary>
        /// With global editing on and a color selected, stores a copy of the chosen queue color as
        /// the outline, or clears the outline flag when none is chosen, then lets the queue add any
        /// of this dialog's colors it lacks. The views are detached afterwards, so SelectedColor
        /// and the count properties return their empty results.
        /// </summary>
        private void CloseButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (_GlobalEnable == true)
            {
                if (SelectedColor != null)
                {
                    if (SelectedColor.Action.OutlineUsesDifferentColor == true
                        && OutlineColorList.SelectedItem != null)
                    {
                        SelectedColor.Action.OutlineColor = new ColorAction(OutlineColorList.SelectedItem as ColorAction);
                    }
                    else
                    {
                        SelectedColor.Action.OutlineUsesDifferentColor = false;
                    }


                    _QueueColors.AddMissingColors(_SortedView.SourceCollection as ColorActionList);

                }
            }

            _SortedView.SortDescriptions.Clear();
            _SortedView.GroupDescriptions.Clear();

            _SortedView = null;
			_SortedQueueListView = null;

            Close();
        }

        /// <summary>
        /// Zeroes the smoothing amount when the action's flag reads false at the moment this
        /// handler runs.
        /// </summary>
        private void chkSmoothCutPaths_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (SelectedColor.Action.SmoothCutPaths == false)
            {
                SelectedColor.Action.SmoothAmount = 0;
            }
        }

        /// <summary>
        /// Matches the chosen item's text against the translated labels, so the item content must
        /// use the same translated strings: aggressive sets 0.02, Normal 0.005, Mild 0.001, and
        /// anything else 0. Applies only while global editing is on and smoothing is enabled for
        /// the selected color.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (_GlobalEnable == true)
            {
                if (SelectedColor != null)
                {
                    if (SelectedColor.Action.SmoothCutPaths == true)
                    {
                        ComboBoxItem selectedItem = ((ComboBoxItem)this.smoothAmountCombo.SelectedItem);
                        if (selectedItem.Content.ToString() == EvdeVik.Utilities.Translator.Translate(EvdeVik.Properties.Resources.aggressive))
                        {
                            SelectedColor.Action.SmoothAmount = 0.02;
                        }
                        else if (selectedItem.Content.ToString() == EvdeVik.Utilities.Translator.Translate(EvdeVik.Properties.Resources.Normal))
                        {
                            SelectedColor.Action.SmoothAmount = 0.005;
                        }
                        else if (selectedItem.Content.ToString() == EvdeVik.Utilities.Translator.Translate(EvdeVik.Properties.Resources.Mild))
                        {
                            SelectedColor.Action.SmoothAmount = 0.001;
                        }
                        else
                        {
                            SelectedColor.Action.SmoothAmount = 0;
                        }
                    }
                }
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Registers this window with the help manager under the color actions page id.
            GenericHelpers.HelpManager.RegisterForHelp(this, GenericHelpers.HelpElementID.ColorActionsPage);
        }

        /// <summary>
        /// Material names offered in the SummaMaterial list, built by LoadSummaMaterialDB.
        /// </summary>
        private ListCollectionView SummaMaterialList;
        /// <summary>
        /// Reads the current SUMMACUTMATERIAL value, then looks for Reg
        /// Marks\MaterialManagerRIP.xml under the application's base directory. Without the file,
        /// the list holds only the current value, which is selected. Otherwise it collects each
        /// material's Name from the inch collection when the display unit is 3, or from the
        /// millimetre collection for any other unit. It then selects the current value if found and
        /// leaves nothing selected if not.
        /// </summary>
        private void LoadSummaMaterialDB()
        {
            global::Cutting.ProcessDatabase.ProcessValueCollection processValues = _CutterBase.Globals.ProcessValues;
            int processValueIndex = processValues.IndexOf("SUMMACUTMATERIAL");
            string selectedMaterial = processValues[processValueIndex].Value.ToString();
            string _path = AppDomain.CurrentDomain.BaseDirectory;

            _path += @"Reg Marks\MaterialManagerRIP.xml";
            List<string> materialList = new List<string>();
            if (!File.Exists(_path))
            {
                materialList.Add(selectedMaterial);
                SummaMaterialList = new ListCollectionView(materialList);
                SummaMaterial.ItemsSource = SummaMaterialList;
                SummaMaterial.SelectedIndex = 0;
                return;
            }
                 
            XmlDocument doc = new XmlDocument();
            doc.Load(_path);
            string rootPath = "/SuMaterialManagerRIPXml/MaterialMmColl";
            string nodeName = "SuMaterialMmRIPXml";
            if (_DisplayUnit == 3)
            {
                rootPath = "/SuMaterialManagerRIPXml/MaterialInchColl";
                nodeName = "SuMaterialInchRIPXml";
            }
            foreach (XmlNode materialNode in doc.DocumentElement.SelectSingleNode(rootPath).SelectNodes(nodeName))
            {
                string materialName = materialNode.SelectSingleNode("Name").InnerText;
                materialList.Add(materialName);
            }

            SummaMaterialList = new ListCollectionView(materialList);
            SummaMaterial.ItemsSource = SummaMaterialList;
            int index = SummaMaterialList.IndexOf(selectedMaterial);
            if (index != -1)
            {
                SummaMaterial.SelectedIndex = index;
            }

        }

        /// <summary>
        /// Writes the newly selected material name back into the cutter's SUMMACUTMATERIAL process
        /// value, so a cutter must have been set.
        /// </summary>
        private void SummaMaterial_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            OnPropertyChanged("SummaMaterial");
            global::Cutting.ProcessDatabase.ProcessValueCollection processValues = _CutterBase.Globals.ProcessValues;
            if (processValues.ContainsKey("SUMMACUTMATERIAL"))
            {
                int processValueIndex = processValues.IndexOf("SUMMACUTMATERIAL");
                string selectMaterial = e.AddedItems[0].ToString();
                processValues[processValueIndex].Value = selectMaterial;
            }
        }

        /// <summary>
        /// One-based position of the page's first color: page 1 gives 21.
        /// </summary>
        public string FirstColorIndex
        {
            get { return (MinPageIndex + 1).ToString(); }
        }

        /// <summary>
        /// One-based position of the page's last color, capped at the total: page 2 of 45 gives 45,
        /// not 60.
        /// </summary>
        public string LastColorIndex
        {
            get 
            {
                if (_SortedView == null)
                {
                    return "";
                }

                return Math.Min(MaxPageIndex, _SortedView.Count).ToString();
            }
        }

        public string TotalColors
        {
            get
            {
                if (_SortedView == null)
                {
                    return "";
                }

                return _SortedView.Count.ToString();
            }
        }

        public bool EnablePreviousPageButton
        {
            get { return _PageIndex != 0; }
        }

        /// <summary>
        /// True until the last page, using the same last-page formula as NextPage_Click.
        /// </summary>
        public bool EnableNextPageButton
        {
            get 
            {
                if (_SortedView == null)
                {
                    return false;
                }

                int maxIndex = (_SortedView.Count - 1) / _PageItemCount;
                
                return (_PageIndex != maxIndex); 
            }
        }

        /// <summary>
        /// Hidden before data is set, collapsed for a single color, and visible otherwise,
        /// including when there are no colors.
        /// </summary>
        public Visibility ShowPageControls
        {
            get
            {
                if (_SortedView == null)
                {
                    return Visibility.Hidden;
                }

                if (_SortedView.Count == 1)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Setting a new value rebuilds the page; setting the same value does nothing.
        /// </summary>
        private int PageIndex
        {
            get { return _PageIndex; }
            set
            {
                if (value == _PageIndex)
                {
                    return;
                }

                _PageIndex = value;
                PrepPagedColors();
            }
        }

        private int MinPageIndex
        {
            get 
            { 
                return _PageIndex * _PageItemCount; 
            }
        }

        /// <summary>
        /// Exclusive upper bound: page 0 covers positions 0 to 19.
        /// </summary>
        private int MaxPageIndex
        {
            get { return MinPageIndex + _PageItemCount; }
        }
    }

    /// <summary>
    /// Class that adds the ability to pass an object to EventHandler:GenericHanler property.
    /// Since we are passing a color we might as well pass the color into the delegate in case
    /// we need to send it back and forth.
    /// </summary>
    public class ClickColorActionEventArgs : EventArgs
    {
        private ColorAction _color;

        /// <summary>
        /// Called in constructor to initialize member variable.
        /// </summary>
	    /// <param name="color">Pass in the color object that holds the cutting properties</param>
	    public ClickColorActionEventArgs(ColorAction color)
	    {
		    _color = color;
	    }

        public ColorAction Color
        {
            get { return _color; }
        }
    }

    /// <summary>
    /// Multi-binding converter that yields true when the second value is false or the first is
    /// true: (false, true) gives false, and every other pair gives true. Any count other than two,
    /// or a value System.Convert cannot turn into a boolean, gives false.
    /// </summary>
    public class TwoBooleanToBooleanConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values.Length != 2)
                return false;

            try
            {
                bool val1 = System.Convert.ToBoolean(values[0]), val2 = System.Convert.ToBoolean(values[1]);
                return (!val2 || val1);
            }
            catch (Exception)
            {
                return false;
            }
        }

      	/// <summary>
      	/// One-way only; converting back throws.
      	/// </summary>
      	public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
