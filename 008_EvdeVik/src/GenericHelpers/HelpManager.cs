namespace GenericHelpers;

using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;

/// <summary>
/// Forwards help ids to a native host callback. Until Initialize runs, every help request is
/// dropped without error.
/// </summary>
public class HelpManager
{
    #region "Fields and Properties"

    // Used to lazy-load our singleton
    private static Lazy<HelpManager> LazyInstance = new Lazy<HelpManager>(() => new HelpManager());
    public static HelpManager Instance => LazyInstance.Value;

    /// <summary>
    /// Cdecl with Unicode marshals the id to the host as a wide string.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    public delegate Int32 HelpManagerDelegate(String helpId);

    protected HelpManagerDelegate UnManagedCallback;

    #endregion

    #region "Public Static Methods"

    /// <summary>
    /// Invoke initialization prior to extensive use of the help system.
    /// </summary>
    public static void Initialize(HelpManagerDelegate helpManagerDelegate)
    {
        // Replaces any earlier callback. Handlers registered earlier still work because they read
        // the callback each time they fire.
        Instance.UnManagedCallback = helpManagerDelegate;
    }

    /// <summary>
    /// Invoke the unamanged callback (if set).
    /// </summary>
    protected static void InvokeHelpSystem(HelpElementID id)
    {
        Instance.UnManagedCallback?.Invoke(id.ConvertToUnmangedID());
    }

    /// <summary>
    /// Register an instance of a UIElement (preferably a Window) with the Help System.
    /// </summary>
    public static void RegisterForHelp(UIElement ele, HelpElementID id)
    {
        // Preview tunnels, so releases on any child also report this id. Handlers are never
        // removed, and registering twice reports twice.
        ele.PreviewMouseLeftButtonUp += (s, e) => Instance.UnManagedCallback?.Invoke(id.ConvertToUnmangedID());
    }

    /// <summary>
    /// Register an instance of a Button with the Help System.
    /// </summary>
    public static void RegisterForHelp(System.Windows.Forms.Button btn, HelpElementID id)
    {
        btn.Click += (s, e) => Instance.UnManagedCallback?.Invoke(id.ConvertToUnmangedID());
    }

    /// <summary>
    /// Register an instance of an Expander with the Help System.
    /// </summary>
    public static void RegisterForHelp(Expander ex, HelpElementID id)
    {
        // Both expanding and collapsing report the same id.
        ex.Expanded += (s, e) => Instance.UnManagedCallback?.Invoke(id.ConvertToUnmangedID());
        ex.Collapsed += (s, e) => Instance.UnManagedCallback?.Invoke(id.ConvertToUnmangedID());
    }

    #endregion
}
