using Microsoft.VisualBasic;
using Microsoft.VisualBasic.ApplicationServices;

namespace System_Spots.My
{
    // The part of VB's generated My namespace that My/MySettings.Designer.cs uses.
    [HideModuleName()]
    internal static class MyProject
    {
        private static readonly MyApplication m_AppObjectProvider = new MyApplication();

        internal static MyApplication Application {
            get { return m_AppObjectProvider; }
        }
    }

    internal class MyApplication : WindowsFormsApplicationBase
    {
    }
}
