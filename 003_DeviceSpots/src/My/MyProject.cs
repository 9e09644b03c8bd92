using Microsoft.VisualBasic;
using Microsoft.VisualBasic.ApplicationServices;
using Microsoft.VisualBasic.Devices;

namespace DeviceSpots.My
{
    // The part of VB's generated My namespace that Form1 and My/MySettings.Designer.cs use.
    [HideModuleName()]
    internal static class MyProject
    {
        private static readonly MyApplication m_AppObjectProvider = new MyApplication();
        private static readonly Computer m_ComputerObjectProvider = new Computer();
        private static readonly MyForms m_MyFormsObjectProvider = new MyForms();

        internal static MyApplication Application {
            get { return m_AppObjectProvider; }
        }

        internal static Computer Computer {
            get { return m_ComputerObjectProvider; }
        }

        internal static MyForms Forms {
            get { return m_MyFormsObjectProvider; }
        }

        // Default form instances: a new one once the previous is closed.
        internal sealed class MyForms
        {
            private global::DeviceSpots.Dialog1 m_Dialog1;

            internal global::DeviceSpots.Dialog1 Dialog1 {
                get {
                    if (m_Dialog1 == null || m_Dialog1.IsDisposed)
                        m_Dialog1 = new global::DeviceSpots.Dialog1();
                    return m_Dialog1;
                }
            }
        }
    }

    internal class MyApplication : WindowsFormsApplicationBase
    {
    }

    [HideModuleName()]
    internal sealed class MySettingsProperty
    {
        internal static MySettings Settings {
            get { return MySettings.Default; }
        }
    }
}
