/*
 * Lets the user pick a cutter record and one of its process conditions, edit a working copy of
 * that condition's values, and then save it back, save it under a new name, or delete it.
 * Page_Loaded selects the cutter and process passed to the constructor. Selecting a record shows
 * the cutter's notes and picks its default condition. Selecting a condition offers to keep any
 * unsaved edits, clones the condition into newCondition and binds its sorted, filtered values.
 * Edits go only to newCondition until a save copies its values into originalCondition.
 * m_bCutOnlyQueue switches every label and prompt between tool and process wording.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using EvdeVik.Utilities;
using Cutting.ProcessDatabase;
using System.Windows.Input;

namespace Cutting
{
    /// <summary>
    /// Interaction logic for CutProcessPage.xaml
    /// </summary>
    public partial class CutProcessPage : Page
    {
        /// <summary>
        /// OnDeleteProcess and IsDeleteProcessEnabled take the executed and can-execute arguments
        /// of a routed command like this one.
        /// </summary>
        public static RoutedCommand DeleteProcess = new RoutedCommand("DeleteProcess", typeof(CutProcessPage));

        protected CutProcessDatabase database;
        /// <summary>
        /// The cutter record currently selected in RecordComboBox; the delete and save-as handlers
        /// read its Conditions.
        /// </summary>
        protected CutProcessDatabaseRecord currentRecord;
        /// <summary>
        /// The condition object held in the record, which is changed only when the user saves.
        /// </summary>
        protected ProcessCondition originalCondition;
        /// <summary>
        /// The clone being edited. Comparing it with originalCondition is how unsaved changes are
        /// detected.
        /// </summary>
        protected ProcessCondition newCondition;
        protected string m_sCurrentCutter;
        protected string m_sCurrentProcess;
        /// <summary>
        /// Keyed by cutter name, holding the Item values of conditions that may be in use. The key
        /// formed from the cutter name plus "_jobs" holds those in use by active jobs.
        /// </summary>
        protected Dictionary<string, List<string>> m_ProcessesInUse;
        protected CutterList m_CutterList;
        protected bool m_bCutOnlyQueue;

        public CutProcessPage(string sCurrentCutter, string sCurrentProcess, CutProcessDatabase database, UInt32 nDisplayUnit, UInt32 nDecimalPlaces,
            Dictionary<string, List<string>> ProcessesInUse, bool bEnableCutterList, bool bCutOnlyQueue, CutterList lstCutters)
        {
            Database = database;
            m_sCurrentCutter = sCurrentCutter;
            m_sCurrentProcess = sCurrentProcess;
            m_CutterList = lstCutters;

            MeasurementUnit unit = null;
            // Unit codes map as 1 to MM, 2 to CM and 3 to Inches; any other value, 0 included,
            // falls back to Points.
            if (nDisplayUnit == 1)
                unit = MeasurementUnits.MM;
            else if (nDisplayUnit == 2)
                unit = MeasurementUnits.CM;
            else if (nDisplayUnit == 3)
                unit = MeasurementUnits.Inches;
            else
                unit = MeasurementUnits.Points;

            // These resources are set before InitializeComponent, so markup that looks up these
            // keys while loading can find them.
            this.Resources["displayUnit"] = unit;
            this.Resources["decimalPlaces"] = (int)nDecimalPlaces;

            InitializeComponent();

            m_bCutOnlyQueue = bCutOnlyQueue;
            // Cut-only mode uses tool wording and hides the cutter notes button; the other mode
            // uses process wording and shows it.
            if (m_bCutOnlyQueue)
            {
                SelectCutterLabel.Content = Translator.Translate(EvdeVik.Properties.Resources.select_cutter);
                ToolGroupBox.Header = Translator.Translate(EvdeVik.Properties.Resources.tool_parameters);
                SelectProcessLabel.Content = Translator.Translate(EvdeVik.Properties.Resources.select_tool);

                btnSaveProcessAs.Content = Translator.Translate(EvdeVik.Properties.Resources.add_tool);
                btnDeleteProcess.Content = Translator.Translate(EvdeVik.Properties.Resources.delect_tool);
                btnSaveProcess.Content = Translator.Translate(EvdeVik.Properties.Resources.save_parameters);

                NotesButton.Content = Translator.Translate(EvdeVik.Properties.Resources._notes);
                Cancel.Content = Translator.Translate(EvdeVik.Properties.Resources._close);
                CutterNotesButton.Content = Translator.Translate(EvdeVik.Properties.Resources._notes);
                CutterNotesButton.Visibility = Visibility.Hidden; // <- This should not function in this mode
            }
            else
            {
                SelectCutterLabel.Content = Translator.Translate(EvdeVik.Properties.Resources.select_cutter);
                ToolGroupBox.Header = Translator.Translate(EvdeVik.Properties.Resources.Process);
                SelectProcessLabel.Content = Translator.Translate(EvdeVik.Properties.Resources.select_process);

                btnSaveProcessAs.Content = Translator.Translate(EvdeVik.Properties.Resources.save_as);
                btnDeleteProcess.Content = Translator.Translate(EvdeVik.Properties.Resources.delete);
                btnSaveProcess.Content = Translator.Translate(EvdeVik.Properties.Resources.save);

                NotesButton.Content = Translator.Translate(EvdeVik.Properties.Resources._notes);
                Cancel.Content = Translator.Translate(EvdeVik.Properties.Resources._close);
                CutterNotesButton.Content = Translator.Translate(EvdeVik.Properties.Resources._notes);
                CutterNotesButton.Visibility = Visibility.Visible;
            }

            m_ProcessesInUse = ProcessesInUse;
            // Page_Loaded walks the record combo box items as CutProcessDatabaseRecord entries.
            dockPanel.DataContext = Database;
            // When this is disabled the user cannot change cutter, so the cutter chosen in
            // Page_Loaded stays.
            RecordComboBox.IsEnabled = bEnableCutterList;
        }

        public string GetWindowTitle()
        {
            return Translator.Translate(EvdeVik.Properties.Resources.cut_process_title);
        }

        private void RecordComboBoxChanged(object sender, SelectionChangedEventArgs e)
        {
            CutProcessDatabaseRecord record = RecordComboBox.SelectedItem as CutProcessDatabaseRecord;
            this.currentRecord = record;

            // update cutter notes information
            CutterNotesBlock.Text = "";
            if (m_CutterList != null)
            {
                CutterData cutter = null;
                // GetCutter reports success through its return value and fills the cutter through
                // the ref argument.
                if (m_CutterList.GetCutter(currentRecord.Name, ref cutter))
                {
                    if (cutter != null)
                    {
                        CutterNotesBlock.Text = cutter.CoreNotes;
                    }
                }
            }

            // loop through conditions and select the default one
            foreach (ProcessCondition condition in currentRecord.Conditions)
            {
                if (condition.IsDefault)
                {
                    ProcessComboBox.SelectedItem = condition;
                    break;
                }
            }
        }

        private void ProcessComboBoxChanged(object sender, SelectionChangedEventArgs e)
        {
            // Before the selection moves, unsaved edits are detected by comparing the working copy
            // with the original. Answering Yes copies a clone of the edited values into the
            // original. Answering No lets the edits be dropped when the working copy is replaced
            // below.
            if (originalCondition != null && !originalCondition.Equals(newCondition))
            {
                MessageBoxResult result;
                if (m_bCutOnlyQueue)
                {
                    result = MessageBox.Show("The tool parameters have been updated. Save?", "Save Updated Tool Parameters", MessageBoxButton.YesNo);
                }
                else
                {
                    result = MessageBox.Show("Process has been updated. Save?", "Save Updated Process", MessageBoxButton.YesNo);
                }
                if (result == MessageBoxResult.Yes)
                {
                    originalCondition.ProcessValues = newCondition.ProcessValues.Clone();
                }
            }

            ProcessCondition condition = ProcessComboBox.SelectedItem as ProcessCondition;
            // The working copy is rebuilt only when a different, non-null condition is chosen, so
            // reselecting the current one keeps its edits.
            if (condition != null && !condition.Equals(originalCondition))
            {
                originalCondition = condition;
                // Editing a clone leaves the stored condition untouched until OnSaveProcess or a
                // Yes answer copies the values back.
                newCondition = originalCondition.Clone();

                // create sorted collection view from new condition
                ListCollectionView lcv = new ListCollectionView(newCondition.ProcessValues);
                // Values are shown in descending ProcessOrder, for example orders 3, 2, 1 are
                // listed in that sequence.
                lcv.SortDescriptions.Add(new SortDescription("ProcessOrder", ListSortDirection.Descending));
                lcv.Filter = FilterOutPauses;

                OptionsListBox.ItemsSource = lcv;
                NotesBlock.Text = condition.Help;
            }
        }

        /// <summary>
        /// Keeps a value in the list only when it is visible and is not of the pause variable type.
        /// </summary>
        public bool FilterOutPauses(object de)
        {
            ProcessValue pv = de as ProcessValue;
            if (pv.Visible && pv.VariableType != Control.VariableTypes.VT_PAUSE)
                return true;

            return false;
        }

        private void OnSaveProcess(object sender, RoutedEventArgs e)
        {
            if (originalCondition != null)
            {
                // A clone is stored, so further edits to the working copy remain unsaved until the
                // next save.
                originalCondition.ProcessValues = newCondition.ProcessValues.Clone();
            }
        }

        private void OnSaveProcessAs(object sender, RoutedEventArgs e)
        {
            if (newCondition != null)
            {
                // The dialog opens prefilled with the working copy's condition text; on OK its
                // edited text becomes the new condition's Condition.
                SaveCutProcessAsWindow window = new SaveCutProcessAsWindow(m_bCutOnlyQueue);
                window.Condition = newCondition.Condition;
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                window.Topmost = true;

                if ((bool)window.ShowDialog())
                {
                    ProcessCondition condition = new ProcessCondition();
                    condition.Name = newCondition.Name;
                    condition.Condition = window.Condition;
                    condition.ProcessValues = newCondition.ProcessValues.Clone();

                    // check for an existing condition with the same name
                    foreach (ProcessCondition currentCondition in currentRecord.Conditions)
                    {
                        // Names are compared with exact, case-sensitive string equality. On a
                        // match nothing is added and the current selection and edits stay as they
                        // were.
                        if (currentCondition.Condition == condition.Condition)  // <- we found a process with the same name
                        {
                            MessageBox.Show("A Unique Name is Required", "Name In Use", MessageBoxButton.OK);
                            return;
                        }
                    }

                    // The new condition carries the unsaved edits. The condition that was being
                    // edited keeps its stored values, because no copy into it happens on this
                    // path.
                    currentRecord.Conditions.Add(condition);
                    // Clearing the original means the selection change below raises no prompt
                    // and builds a fresh working copy of the new condition.
                    originalCondition = null;
                    newCondition = condition;
                    ProcessComboBox.SelectedItem = condition;
                }
            }
        }

        private void OnDeleteProcess(object sender, ExecutedRoutedEventArgs e)
        {
            // A condition listed under the cutter's "_jobs" key is used by an active job, so the
            // delete is refused outright.
            if (m_ProcessesInUse.ContainsKey(currentRecord.Name + "_jobs") && m_ProcessesInUse[currentRecord.Name + "_jobs"].Contains(originalCondition.Item))
            {
                if (m_bCutOnlyQueue)
                {
                    MessageBox.Show("The tool you are attempting to delete is in use on an active job. Please remove active jobs that use this tool before deleting.", "Tool In Use");
                }
                else
                {
                    MessageBox.Show("The process you are attempting to delete is in use on an active job. Please remove active jobs that use this process before deleting.", "Process In Use");
                }
                return;
            }

            // A condition listed under the plain cutter name may be in use. The delete goes ahead
            // only if the user answers Yes.
            if (m_ProcessesInUse.ContainsKey(currentRecord.Name) && m_ProcessesInUse[currentRecord.Name].Contains(originalCondition.Item))
            {
                MessageBoxResult result;
                if (m_bCutOnlyQueue)
                {
                    result = MessageBox.Show("The tool you are attempting to delete may be in use. Would you like to delete this tool and reset any colors that use this tool to use the default tool for this cutter?", "Tool in Use", MessageBoxButton.YesNo);
                }
                else
                {
                    result = MessageBox.Show("The process you are attempting to delete may be in use. Would you like to delete this process and reset any colors that use this process to use the default process for this cutter?", "Process in Use", MessageBoxButton.YesNo);
                }

                if (result != MessageBoxResult.Yes)
                    return;
            }

            // Conditions flagged IsFromDriver are never removed here, which matches the
            // can-execute rule below.
            if (!originalCondition.IsFromDriver)
                currentRecord.Conditions.Remove(originalCondition);
        }

        private void IsDeleteProcessEnabled(object sender, CanExecuteRoutedEventArgs e)
        {
            // Deletion is possible only while a condition is selected and that condition did not
            // come from the driver.
            e.CanExecute = (originalCondition != null && !originalCondition.IsFromDriver);
            e.Handled = true;
        }

        private void OnClickClose(object sender, RoutedEventArgs e)
        {
            // EqualsButNames is used here, so working copies whose only differences are in names
            // raise no prompt. This handler only offers the save; it does not close anything
            // itself.
            if (originalCondition != null && !originalCondition.EqualsButNames(newCondition))
            {
                MessageBoxResult result;
                if (m_bCutOnlyQueue)
                {
                    result = MessageBox.Show("The tool parameters have been updated. Save?", "Save Updated Tool Parameters", MessageBoxButton.YesNo);
                }
                else
                {
                    result = MessageBox.Show("Process has been updated. Save?", "Save Updated Process", MessageBoxButton.YesNo);
                }
                if (result == MessageBoxResult.Yes)
                {
                    originalCondition.ProcessValues = newCondition.ProcessValues.Clone();
                }
            }
        }

        public CutProcessDatabase Database
        {
            get { return database; }
            set { database = value; }
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Only the first record whose name matches is selected, and that selection runs
            // RecordComboBoxChanged, which picks the default condition. A condition found by the
            // process name then replaces that default. If none is found, the default stays
            // selected.
            foreach (CutProcessDatabaseRecord record in RecordComboBox.Items)
            {
                if (record.Name.Equals(m_sCurrentCutter))
                {
                    RecordComboBox.SelectedItem = record;

                    ProcessCondition condition = record.HasCondition(m_sCurrentProcess);
                    if (condition == null)
                        break;

                    ProcessComboBox.SelectedItem = condition;
                    break;
                }
            }
        }
    }
}
