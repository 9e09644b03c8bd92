/*
 * Modal warning dialog whose OK and Cancel buttons close it with a true or false result, which
 * Display returns to the caller.
 */
using System.Windows;
using System.Windows.Controls;
using EvdeVik.Utilities;

namespace EvdeVik.XAML
{
	/// <summary>
	/// Interaction logic for CutByColorWarningDialog.xaml
	/// </summary>
	public partial class CutByColorWarningDialog : Window
	{
		public CutByColorWarningDialog()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Blocks until the dialog closes, then returns the result that the OK or Cancel handler
		/// set.
		/// </summary>
		internal static bool Display()
		{
			CutByColorWarningDialog ccwWnd = new CutByColorWarningDialog();
			bool? bReturn = ccwWnd.ShowDialog();
			return (bReturn.Value);
		}

		private void OK_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
			this.Close();
		}

		private void Cancel_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = false;
			this.Close();
		}
	}
}
