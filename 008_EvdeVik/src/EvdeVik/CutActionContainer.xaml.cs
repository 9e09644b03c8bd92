/*
 * Wraps a CutActionPage window, which it builds on construction with the given display unit and
 * decimal places and exposes through Dialog. Each ShowDialog overload loads colors into that
 * window, attaches the caller's close and manage-process handlers, and shows it modally, returning
 * whether the dialog result was true. The single-color overload wraps its color in a one-item list
 * and delegates to the list overload.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using EvdeVik.Utilities;
using EvdeVik.Cutting;

namespace EvdeVik
{
    public partial class CutActionContainer : Page
    {
        protected CutActionPage _cutActionPage;

        public CutActionContainer(int nDisplayUnit, int nDecimalPlaces)
        {
            InitializeComponent();
            DataContext = this;
            _cutActionPage = new CutActionPage(nDisplayUnit, nDecimalPlaces);
            _cutActionPage.WindowStyle = WindowStyle.ToolWindow;
        }

        public bool ShowDialog(EvdeVik.Cutting.ColorAction color, EvdeVik.Cutting.ColorActionList queuecolors, bool bGlobalEnbable, object onCloseHandler, object onClickManageProcessHandler)
        {
            ColorActionList colorlist = new ColorActionList();
            colorlist.Add(color);

            return ShowDialog(colorlist, queuecolors, bGlobalEnbable, onCloseHandler, onClickManageProcessHandler);
        }

        public bool ShowDialog(EvdeVik.Cutting.ColorActionList colors, EvdeVik.Cutting.ColorActionList queuecolors, bool bGlobalEnable, object onCloseHandler, object onClickManageProcessHandler)
        {
            _cutActionPage.SetData(colors, queuecolors, bGlobalEnable);
            // Handlers arrive as object and are cast to the event's delegate type before being
            // attached.
            _cutActionPage.CloseButton.Click += onCloseHandler as RoutedEventHandler;
            _cutActionPage.ClickManageProcess += onClickManageProcessHandler as EventHandler<EventArgs>;
            // Blocks until the page closes, then reads the nullable dialog result through Value.
            return _cutActionPage.ShowDialog().Value ? true : false;
        }

        public bool ShowDialog(EvdeVik.Cutting.CutterBase cutterbase, EvdeVik.Cutting.ColorActionList colors,
            EvdeVik.Cutting.ColorActionList queuecolors, bool bGlobalEnable, object onCloseHandler, object onClickManageProcessHandler)
        {
            // Must come before SetData, which looks in the cutter's global process values for
            // SUMMACUTMATERIAL to decide whether to load the material list.
            _cutActionPage.SetCutterBase(cutterbase);
            _cutActionPage.SetData(colors, queuecolors, bGlobalEnable);
            _cutActionPage.CloseButton.Click += onCloseHandler as RoutedEventHandler;
            _cutActionPage.ClickManageProcess += onClickManageProcessHandler as EventHandler<EventArgs>;
            return _cutActionPage.ShowDialog().Value ? true : false;
        }

        public CutActionPage Dialog 
        {
            get { return _cutActionPage; }
        }
    }
}
