/*
 * Keeps one running copy per install folder and lets later launches talk to it. The first launch
 * takes a named mutex, checks its arguments and opens an IPC channel that publishes a singleton
 * ChannelObject before showing the main window. A later launch finds the mutex taken. It then
 * broadcasts a window message and exits, or with "/s" it first calls ShutdownApplication on the
 * running copy over IPC. Mutex, message and channel names all derive from GetPathHash, so separate
 * install folders never collide.
 */
using static Brarenix.FirstPartyInterface;
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Threading;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Security.Principal;
using System.Collections;

namespace FileShuffler
{
    public partial class App : Application
    {
        #region Mutex
        /// <summary>
        /// Held only by the first instance for its whole lifetime; a second launch disposes and
        /// nulls its copy.
        /// </summary>
        private Mutex ApplicationRunningMutex { get; set; }
        #endregion

        #region Properties
        private IpcChannel ListeningChannel { get; set; }
        internal string LanguageCode { get; set; } = "";
        #endregion

        #region Helper methods
        /// <summary>
        /// Lowercases the base directory and trims its trailing separator, then returns the Base64
        /// SHA-256 of it. "C:\App\" and "c:\app" yield the same hash, and the result may contain
        /// '+', '/' and '='.
        /// </summary>
        internal static string GetPathHash()
        {
            using (System.Security.Cryptography.SHA256 sha256Hash = System.Security.Cryptography.SHA256.Create())
            {
                var sharedMemoryName = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar).ToLower();
                return Convert.ToBase64String(sha256Hash.ComputeHash(Encoding.UTF8.GetBytes(sharedMemoryName)));

            }
        }
        #endregion

        #region Overrides
        protected override void OnExit(ExitEventArgs e)
        {
            base.OnExit(e);
            // Null here for a refused second launch, so only the owning instance releases.
            if (ApplicationRunningMutex != null)
            {
                ApplicationRunningMutex.ReleaseMutex();
                ApplicationRunningMutex.Dispose();
                ApplicationRunningMutex = null;
            }
            StopIPCChannel();
        }
        #endregion

        #region "Events"
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // The same string gives the same message id in every process, so only copies from this
            // folder share it.
            NativeMethods.WM_SHOWME = NativeMethods.RegisterWindowMessage("WM_SHOWME" + GetPathHash());

            var sharedMemoryName = "Global\\FileShuffler" + GetPathHash();

            ApplicationRunningMutex = new Mutex(false, sharedMemoryName);
            // A zero timeout returns at once; false means another instance owns the mutex.
            if (!ApplicationRunningMutex.WaitOne(0, false))
            {
                if (e.Args.Count() > 0 && e.Args[0] == "/s")
                {
                    ShutdownRunningApps();
                }

                ApplicationRunningMutex.Dispose();
                ApplicationRunningMutex = null;
                // Shutdown comes first, then the path-specific message is posted to every
                // top-level window.
                Shutdown(1);
                NativeMethods.PostMessage((IntPtr)NativeMethods.HWND_BROADCAST, NativeMethods.WM_SHOWME, IntPtr.Zero, IntPtr.Zero);
            }
            else if (e.Args.Count() < 2 
                        || e.Args[0] != "/t" 
                        || !CanRun("{1DE26AE1-F747-4521-A8B4-672129A64A4D}", e.Args[1]))
            {
                // Runs unless args are "/t <token>" and CanRun accepts the token with this fixed
                // GUID.
                Shutdown(1);
            }
            else
            {
                // "/t X /l de" sets LanguageCode to "de"; "/l" is read only at positions 2 and 3.
                if (e.Args.Count() >= 4 && e.Args[2] == "/l")
                {
                    LanguageCode = e.Args[3];
                }
                StartWindow();
            }
        }

        private void StartWindow()
        {
            // The channel opens before the window, so a "/s" call can reach this instance from the
            // start.
            StartIPCChannel();
            MainWindow window = new MainWindow();
            window.Show();
        }
        #endregion

        #region IPC
        private string GetIPCPath()
        {
            // Adds domain and user names to the hash, so each account gets its own channel. '+'
            // and '/' are replaced; '=' stays.
            return (Convert.ToBase64String(Encoding.UTF8.GetBytes(GetPathHash())) + Environment.UserDomainName + Environment.UserName).Replace('+', '-').Replace('/', '_');
        }
        private void StartIPCChannel()
        {
            try
            {
                // Any failure is swallowed and the window still opens without a channel.
                Hashtable properties = new Hashtable();
                properties["portName"] = "BrarenixAJS:6132470850" + GetIPCPath();
                properties["name"] = "BrarenixAJS" + GetIPCPath();
                using (WindowsIdentity currentIdentity = WindowsIdentity.GetCurrent())
                {
                    // Limits connections to the current account.
                    properties["authorizedGroup"] = currentIdentity.Name;
                }
                ListeningChannel = new IpcChannel(properties, null, null);
                ChannelServices.RegisterChannel(ListeningChannel, true);
                RemotingConfiguration.RegisterWellKnownServiceType(
                    typeof(FileShuffler.ChannelObject),
                    "BrarenixAJSChannelObject",
                    WellKnownObjectMode.Singleton);
            }
            catch(Exception)
            {

            }

        }

        private void StopIPCChannel()
        {
            try
            {
                // A channel that never started is null here; the throw is caught and finally
                // clears the field.
                ChannelServices.UnregisterChannel(ListeningChannel);
                ListeningChannel = null;
            }
            catch (Exception)
            {
            }
            finally
            {
                ListeningChannel = null;
            }
        }

        private void ShutdownRunningApps()
        {
            try
            {
                IpcChannel channel = new IpcChannel();
                ChannelServices.RegisterChannel(channel, true);

                // Must match the portName and object URI registered in StartIPCChannel.
                string toChannelName = "ipc://BrarenixAJS:6132470850" + GetIPCPath() + "/BrarenixAJSChannelObject";
                RemotingConfiguration.RegisterWellKnownClientType(
                    new WellKnownClientTypeEntry(
                        typeof(FileShuffler.ChannelObject),
                        toChannelName));

                // After the client type registration, this creates a proxy to the remote singleton
                // rather than a local object.
                ChannelObject o = new ChannelObject();
                o.ShutdownApplication();
                ChannelServices.UnregisterChannel(channel);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }
        #endregion
    }
}
