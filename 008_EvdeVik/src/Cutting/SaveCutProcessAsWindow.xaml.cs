/*
 * A modal dialog that asks for a condition name. The caller sets Condition before showing it. On
 * Loaded the text box is filled from Condition, and every edit is written back to Condition. OK
 * sets DialogResult to true, which closes the dialog and lets the caller read Condition after
 * ShowDialog returns true.
 */
using System.Windows;
using System.Windows.Controls;
using EvdeVik.Utilities;

namespace Cutting
{
    /// <summary>
    /// Interaction logic for SaveCutProcessAsWindow.xaml
    /// </summary>
    public partial class SaveCutProcessAsWindow : Window
    {
        // Members
        string m_sCondition;

        public SaveCutProcessAsWindow(bool bCutOnlyQueue)
        {
            InitializeComponent();
            // The flag only selects the title wording, tool or process, matching the page that
            // opens this dialog.
            if (bCutOnlyQueue)
            {
                Title = Translator.Translate(EvdeVik.Properties.Resources.new_tool);
            }
            else
            {
                Title = Translator.Translate(EvdeVik.Properties.Resources.new_process);
            }

            button1.Content = Translator.Translate(EvdeVik.Properties.Resources._ok);
            button2.Content = Translator.Translate(EvdeVik.Properties.Resources._cancel);
            label1.Content = Translator.Translate(EvdeVik.Properties.Resources.name);

            this.Loaded += new RoutedEventHandler(SaveCutProcessAsWindow_Loaded);
            txtCondition.TextChanged += new TextChangedEventHandler(txtCondition_TextChanged);
        }

        void okbutton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a window shown with ShowDialog closes it and makes
            // ShowDialog return true.
            DialogResult = true;
        }

        void txtCondition_TextChanged(object sender, TextChangedEventArgs e)
        {
            Condition = txtCondition.Text;
        }

        void SaveCutProcessAsWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // This is done at Loaded rather than in the constructor because the caller assigns
            // Condition after construction. Setting Text raises TextChanged, which writes the same
            // value back.
            txtCondition.Text = Condition;
        }

        public string Condition
        {
            get { return m_sCondition; }
            set { m_sCondition = value; }
        }
    }
}
