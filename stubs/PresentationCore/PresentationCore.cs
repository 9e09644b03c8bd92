// Stands in for WPF's PresentationCore.dll in the test run under Mono, which has no WPF: EvdeVik's
// ColorBase keeps a SolidColorBrush display cache in a field, and Mono cannot lay out the class
// without the field's type. Only the types are here; nothing on the tested paths uses them.
// The tests copy this assembly beside Tests.dll; on Windows the real one is in the GAC.
namespace System.Windows.Media
{
    public class Brush { }
    public class SolidColorBrush : Brush { }
}
