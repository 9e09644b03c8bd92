/*
 * Code-behind for the Workflow page; its constructor only builds the content defined in the page's
 * XAML.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace EvdeVik.XAML
{
    /// <summary>
    /// Interaction logic for Workflow.xaml
    /// </summary>
    public partial class Workflow : Page
    {
        public Workflow() 
        {
            this.InitializeComponent();
        }
    }
}
