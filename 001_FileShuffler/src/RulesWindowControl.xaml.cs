/*
 * Edits one rule in place: the control shows its name, active flag, process type, condition type,
 * source folders, conditions and actions, and saves the rule through Rule.AddUpdate after each
 * change. The constructor fills each field before attaching its change handler, so loading values
 * does not trigger a save. Folders, conditions and actions are each handed to a child control, and
 * an empty list is first seeded with one new record saved through its AddUpdate. Selecting a
 * condition type collapses or restores grid row 12 and can switch the rule's process type.
 */
using Brarenix.Localize;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace FileShuffler
{
    /// <summary>
    /// Interaction logic for RulesWindowControl.xaml
    /// </summary>
    public partial class RulesWindowControl : UserControl
    {
        public MainWindow mainWin;
        public FolderSelectorControl folderControl;
        public RuleConditionsControl ruleConditionControl;
        public ActionTypesControl actionTypeControl;
        public Rule rule;
        /// <summary>
        /// Pixel height restored to grid row 12 when a condition type other than the first is
        /// chosen; it starts at 28 per condition and is replaced by the row's actual height each
        /// time the row is collapsed.
        /// </summary>
        public double currentRuleConditionsWindowHeight;
        public RulesWindowControl(MainWindow mWin, Rule rule_in, bool allowPDFSplitting)
        {
            rule = rule_in;
            mainWin = mWin;
            InitializeComponent();
            Automated.Content = LocalizationManager.Localize("(*v*)Automated");
            Manual.Content = LocalizationManager.Localize("(*v*)Manual");
            this.Text_If.Text = LocalizationManager.Localize("(*v*)If");
            this.Text_Then.Text = LocalizationManager.Localize("(*v*)Then");
            this.PurgeProcessingHistoryButton.Content = LocalizationManager.Localize("(*v*)Purge Processing History");
            this.PurgeProcessingHistoryButton.ToolTip = LocalizationManager.Localize("(*v*)This will allow files that have been previously processed to be processed again(for automate rules)");

            RuleName.Text = rule.Name;
            // Subscribed only after Text is set, so the initial name does not go through
            // RuleName_Changed's duplicate check and save.
            this.RuleName.TextChanged += new TextChangedEventHandler(this.RuleName_Changed);

            this.IsActive.IsChecked = rule.IsActive;
            if (rule.ProcessType == "manual")
            {
                Manual.IsChecked = true;
            }
            else if (rule.ProcessType == "automated")
            {
                Automated.IsChecked = true;
            }
            // Checked and Unchecked share one handler, which reads the current IsChecked state
            // rather than the event kind.
            this.IsActive.Checked += new RoutedEventHandler(this.IsActive_Checked);
            this.IsActive.Unchecked += new RoutedEventHandler(this.IsActive_Checked);

            List<Folder> folders = Folder.GetByRuleID(rule.Id);
            if (folders.Count == 0)
            {// add an empty source folder if there's none
                Folder folder = new Folder(rule_in.Id);
                folder = Folder.AddUpdate(folder, false);
                folders.Add(folder);
            }
           
            OpenFoldersControl(folders);

            SetRuleConditionType();
            List<ConditionType> allItems = ConditionType.GetAll();
            // Finds the position of the rule's condition type in ConditionType.GetAll, the same
            // order SetRuleConditionType used to fill the combo box; if no id matches, i ends
            // equal to the list's count.
            int i = 0;
            foreach(ConditionType ruleItem in allItems)
            {
                if(ruleItem.Id == rule.Type.Id)
                {
                    break;
                }
                i++;
            }
            RuleConditionType.SelectedIndex = i;
            // Attached after SelectedIndex has been set twice (to 0 in SetRuleConditionType, then
            // to i), so loading neither saves the rule nor changes its process type.
            this.RuleConditionType.SelectionChanged += new SelectionChangedEventHandler(this.RuleConditionType_SelectionChanged);
            
            List<RuleCondition> ruleConditions = RuleCondition.GetByRuleID(rule.Id);

            if (ruleConditions.Count == 0)
            {// add an empty rule filter if there's none
                RuleCondition rulecondition = new RuleCondition(rule_in.Id);
                rulecondition = RuleCondition.AddUpdate(rulecondition);
                ruleConditions.Add(rulecondition);
            }
            OpenRuleConditionTypeControl(ruleConditions, allowPDFSplitting);

            // Starting height for the conditions row at 28 per condition: three conditions give
            // 84.
            currentRuleConditionsWindowHeight = (28 * ruleConditions.Count());
            switch(rule_in.Type.Id)
            {
                // Condition type id 1 starts with row 12 collapsed and the add-condition button
                // disabled, the same state RuleConditionType_SelectionChanged produces for index
                // 0.
                case 1:// manual
                    TheGrid.RowDefinitions[12].Height = new GridLength(0);
                    AddRuleButton.IsEnabled = false;
                    break;
                default:
                    break;
            }
            List<ActionType> actionTypes = ActionType.GetByRuleID(rule.Id);

            if (actionTypes.Count == 0)
            {// add an empty rule action if there's none
                ActionType actiontype = new ActionType(rule_in.Id);
                actiontype = ActionType.AddUpdate(actiontype);
                actionTypes.Add(actiontype);
            }
            OpenActionTypeControl(actionTypes);
        }
        private void RuleName_Changed(object sender, TextChangedEventArgs e)
        {
            // A trimmed name already used by another rule is neither saved nor passed to the main
            // window, though the text box keeps showing it; only a later edit that makes it unique
            // is stored.
            if(Rule.IsDuplicateName(rule.Id, RuleName.Text.Trim()))
            {// we don't want duplicate names
                return;
            }
            rule.Name = RuleName.Text.Trim();
            UpdateRule();
            this.mainWin.UpdateSelectedRuleName(rule.Name);
        }

        private void IsActive_Checked(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so an indeterminate (null) state counts as inactive.
            if (this.IsActive.IsChecked == true)
            {
                this.rule.IsActive = true;
            }
            else
            {
                this.rule.IsActive = false;
            }
            UpdateRule();
            this.mainWin.UpdateSelectedRuleIsActive(this.rule.IsActive);
        }
        private void ProcessType_Checked(object sender, RoutedEventArgs e)
        {
            if (sender == null)
            {
                return;
            }
            // The radio button's Name, lowercased, becomes the stored value: "Automated" gives
            // "automated" and "Manual" gives "manual". Returning when it already matches avoids a
            // save when a radio is checked only to reflect the current value.
            string processType = ((RadioButton)sender).Name;
            if (rule.ProcessType == processType.ToLower())
            {
                return;
            }
            rule.ProcessType = processType.ToLower();
            UpdateRule();
        }

        public void UpdateRuleProcessType(string type)
        {
            // The rule is updated before a radio is checked, so ProcessType_Checked, if raised,
            // finds the value unchanged and returns; any type other than "automated" checks
            // Manual.
            rule.ProcessType = type;
            if (type == "automated")
            {
                Automated.IsChecked = true;
            }
            else
            {
                Manual.IsChecked = true;
            }
            UpdateRule();
        }

        /// <summary>
        /// Saves the whole rule object, so each handler changes one field on rule and then calls
        /// this to persist all of them.
        /// </summary>
        public void UpdateRule()
        {
            Rule.AddUpdate(rule);
        }

        private void OpenFoldersControl(List<Folder> folders)
        {
            // Clearing first keeps a single child control in the panel; conditions and actions
            // follow the same pattern.
            this.FolderControls.Children.Clear();
            folderControl = new FolderSelectorControl(this, mainWin, folders);
            this.FolderControls.Children.Add(folderControl);
        }

        private void Add_FolderRow(object sender, RoutedEventArgs e)
        {
            folderControl.Add_FolderRow();
        }

        private void PurgeProcessingHistory(object sender, RoutedEventArgs e)
        {
            // Answering No leaves this rule's processed-file history intact.
            if(MessageBox.Show(LocalizationManager.Localize("(*v*)Are you sure?"), LocalizationManager.Localize("(*v*)Confirm Delete"), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                ProcessedFile.DeleteEntriesForRule(rule.Id);
            }
        }
        
        // RuleCondition

        private void SetRuleConditionType()
        {
            List<ConditionType> allRuleConditionsTypes = ConditionType.GetAll();
            List<string> allRuleConditionsString = new List<string>();                        
            foreach(ConditionType ruleConditionsType in allRuleConditionsTypes)
            {
                allRuleConditionsString.Add(ruleConditionsType.Name);
            }
            // The combo box holds plain names, so SelectedIndex is its only link back to a
            // ConditionType; both lists depend on ConditionType.GetAll keeping the same order.
            RuleConditionType.ItemsSource = allRuleConditionsString;
            RuleConditionType.SelectedIndex = 0;
        }

        private void OpenRuleConditionTypeControl(List<RuleCondition> ruleConditions, bool allowPDFSplitting)
        {
            this.RuleConditionControls.Children.Clear();
            ruleConditionControl = new RuleConditionsControl(this, ruleConditions, allowPDFSplitting);
            this.RuleConditionControls.Children.Add(ruleConditionControl);
        }

        private void RuleConditionType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int selected_index = RuleConditionType.SelectedIndex;
            // Re-reads ConditionType.GetAll and indexes it by position, relying on the order used
            // to fill the combo box.
            ConditionType ruleConditionsType = ConditionType.GetAll()[selected_index];
            rule.Type = ruleConditionsType;
            UpdateRule();
            if(selected_index == 0)
            {// Manual
                // Stores the row's current rendered height before collapsing it, so choosing
                // another type later restores the size last shown.
                currentRuleConditionsWindowHeight = this.TheGrid.RowDefinitions[12].ActualHeight;
                TheGrid.RowDefinitions[12].Height = new GridLength(0);
                AddRuleButton.IsEnabled = false;
                this.UpdateRuleProcessType("automated");
            }
            else
            {
                // Conditions are re-read from the database, and the first one with type id 5
                // switches the rule to manual; otherwise the process type is left as it was.
                TheGrid.RowDefinitions[12].Height = new GridLength(currentRuleConditionsWindowHeight);
                AddRuleButton.IsEnabled = true;
                List<RuleCondition> ruleConditions = RuleCondition.GetByRuleID(rule.Id);
                foreach(RuleCondition condition in ruleConditions)
                {
                    if(condition.Type.Id == 5)
                    {//manual type
                        this.UpdateRuleProcessType("manual");
                        break;
                    }
                }
            }
        }
        private void Add_RuleRow(object sender, RoutedEventArgs e)
        {
            this.ruleConditionControl.Add_RuleConditionRow();
        }

        // Action Type
        public void OpenActionTypeControl(List<ActionType> actionTypes)
        {
            this.ActionTypeControls.Children.Clear();
            actionTypeControl = new ActionTypesControl(this, actionTypes);
            this.ActionTypeControls.Children.Add(actionTypeControl);
        }

        private void Add_ActionTypeRow(object sender, RoutedEventArgs e)
        {
            this.actionTypeControl.Add_ActionTypeRow();
        }

        private void UserControl_KeyDown(object sender, KeyEventArgs e)
        {
            
        }
    }
}
