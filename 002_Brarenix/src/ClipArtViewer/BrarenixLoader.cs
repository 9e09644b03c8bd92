/*
 * Takes action events from the host through BrarenixLoaderBase and runs the clip art viewer window
 * on its own STA thread. A start action opens the window when no viewer thread is alive; otherwise
 * it closes the open window on a DestroyWindow request or brings it forward. viewerThread and
 * viewerWindow are shared by the calling thread and the viewer thread, and calls into the window
 * go through its Dispatcher. Event returns false on every path.
 */
using System;
using System.Collections.Specialized;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Brarenix.BrarenixNet.Common;
using Brarenix.ClipArtViewer;
using Brarenix.ClipArtViewer.Properties;
using ClrInterface;

namespace ClipArtViewer
{
    class BrarenixLoader : BrarenixLoaderBase
    {
        private Thread viewerThread;
        public ClipArtViewerMainWindow viewerWindow;
        public BrarenixLoader()
        { }

        /// <summary>
        /// Registers this loader as the localizer of the shared LocalizationManager.
        /// </summary>
        public override void Initialized()
        {
            LocalizationManager.Instance.Localizer = this;
        }

        public override bool Event(ClrInterface.ClrEvent pEvent)
        {

            if (pEvent is ClrActionEvent)
            {
                ClrActionEvent ev = pEvent as ClrActionEvent;
                try
                {
                    if (ev.GetActionType() == ClrActionEvent.ActionType.ILogicActionStart)
                    {
                        StringCollection data = ev.GetInData();
                        if( viewerThread==null || !viewerThread.IsAlive )
                        {
                            // Needs the parent value and three constructor values, so with fewer
                            // than four items nothing is opened.
                            if (data.Count >= 4)
                            {
                                // Show Brarenix ClipArtViewer Window
                                viewerThread = new Thread(new ThreadStart(() =>
                                {
                                    // The first four items feed the constructor and SetParent, and
                                    // removing index 0 four times leaves only the filters, e.g.
                                    // [p, a, b, c, f1, f2] becomes [f1, f2].
                                    viewerWindow = new ClipArtViewerMainWindow(this, data[1], data[2], data[3]);
                                    BrarenixInteropHelper.SetParent(data[0], viewerWindow, this);
                                    data.RemoveAt(0);
                                    data.RemoveAt(0);
                                    data.RemoveAt(0);
                                    data.RemoveAt(0);
                                    viewerWindow.setFilters(data);
                                    // ShowDialog blocks this thread until the window closes, and
                                    // then the shared references are cleared and the thread ends.
                                    viewerWindow.ShowDialog();
                                    viewerWindow.Close();
                                    data = null;
                                    viewerWindow = null;
                                    return;
                                }));
                                // WPF windows need a single-threaded apartment thread.
                                viewerThread.SetApartmentState(ApartmentState.STA);
                                viewerThread.Start();
                                return false;
                            }
                        }
                        else if( viewerThread!=null && viewerThread.IsAlive)
                        {
                            // A single item is a command: DestroyWindow closes the window, and any
                            // other single item is ignored without activating it.
                            if(data.Count == 1)
                            {
                                if(data[0]== "DestroyWindow")
                                {
                                    if(viewerWindow != null)
                                    {
                                        // The window belongs to the viewer thread, so Invoke runs
                                        // CloseWindow there and waits for it to finish.
                                        viewerWindow.Dispatcher.Invoke(new Action(() =>
                                        {
                                            viewerWindow.CloseWindow();
                                        }));
                                    }
                                    
                                }
                                return false;
                            }
                            viewerWindow.Dispatcher.Invoke(new Action(() =>
                                {
                                    viewerWindow.ActivateWindow();
                                }));
                                return false;
                            
                        }

                        
                    }
                }
                catch (Exception e)
                {
                    // Any exception from the start handling is written to the console and reported
                    // in a localized message box, and Event still returns false.
                    Console.Write(e.Message);
                    System.Windows.Forms.MessageBox.Show(LocalizationManager.Instance.LocalizeString(Resources.CLIPART_BROWSEFILE_FAV_FOLDER_MISSING));
                }
            }
            return false;
        }
    }
}
