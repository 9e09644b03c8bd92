/*
 * Event data naming the InColorDisplay a remove request came from; the display is fixed at
 * construction and cannot be changed afterwards.
 */
using System;

namespace EvdeVik.Controls
{
    public class InColorRemoveEventArgs : EventArgs
    {
        private InColorDisplay _inColorDisplay;
        public InColorDisplay ColorDisplay
        {
            get { return _inColorDisplay; }
        }
        public InColorRemoveEventArgs(InColorDisplay inColorDisplay)
        {
            _inColorDisplay = inColorDisplay;
        }
    }
}
