using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Brarenix.ClipArtViewer.Sources;
using ClipArtViewer;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Brarenix.ClipArtViewer
{
    /// <summary>
    /// The clip-art viewer window in its plainest form: the clip-art files of the local folder kept in
    /// WindowViewInformation, only those with an extension handed to setFilters (".svg", ".png", ...), in
    /// the columns Name, Size, Type and Date Modified. The host sends the local clip-art folder, the folder
    /// where the window keeps its view state (ClipArtViewer.view) and the language code. The window shows the
    /// folder the host sends; size and position are restored from the view state and stored back when the
    /// window closes.
    /// </summary>
    class ClipArtViewerMainWindow : Window
    {
        // The view state keeps its settings in private fields, so they are written as fields.
        private static readonly JsonSerializerSettings viewJson = new JsonSerializerSettings
        {
            ContractResolver = new DefaultContractResolver { DefaultMembersSearchFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic }
        };

        private readonly string viewFile;
        private readonly WindowViewInformation view;
        private readonly ListView fileList = new ListView();
        private readonly GridView columns = new GridView();

        public ClipArtViewerMainWindow(BrarenixLoader loader, string localFolder, string settingsFolder, string language)
        {
            LocalizationManager.Instance.Initialize(language, "ClipArtViewer", Properties.Resources.ResourceManager);
            viewFile = System.IO.Path.Combine(settingsFolder, "ClipArtViewer.view");
            view = File.Exists(viewFile) ? JsonConvert.DeserializeObject<WindowViewInformation>(File.ReadAllText(viewFile), viewJson) : new WindowViewInformation();
            view.Path(localFolder);

            Title = LocalizationManager.Instance.LocalizeString(Properties.Resources.WINDOW_TITLE);
            WindowStartupLocation = WindowStartupLocation.Manual;
            Left = view.Window_pos_x();
            Top = view.Window_pos_y();
            Width = view.Window_width();
            Height = view.Window_height();

            AddColumn(Properties.Resources.CLIPART_TOOLTIP_DETAILS_NAME, "Name");
            AddColumn(Properties.Resources.CLIPART_TOOLTIP_DETAILS_SIZE, "Size");
            AddColumn(Properties.Resources.CLIPART_TOOLTIP_DETAILS_TYPE, "Type");
            AddColumn(Properties.Resources.CLIPART_TOOLTIP_DETAILS_DATE_MODIFIED, "DateModified");
            fileList.View = columns;
            Content = fileList;
            Closing += (s, e) => StoreView();
        }

        private void AddColumn(string header, string property)
        {
            columns.Columns.Add(new GridViewColumn { Header = LocalizationManager.Instance.LocalizeString(header), DisplayMemberBinding = new Binding(property) });
        }

        public void setFilters(StringCollection extensions)
        {
            fileList.ItemsSource = !Directory.Exists(view.Path()) ? null :
                new DirectoryInfo(view.Path()).GetFiles()
                    .Where(f => extensions.Cast<string>().Any(x => string.Equals(x, f.Extension, StringComparison.OrdinalIgnoreCase)))
                    .Select(f => new { f.Name, Size = (f.Length + 1023) / 1024 + " KB", Type = f.Extension.TrimStart('.').ToUpperInvariant(), DateModified = f.LastWriteTime })
                    .ToList();
        }

        public void CloseWindow()
        {
            Close();
        }

        public void ActivateWindow()
        {
            if (WindowState == WindowState.Minimized) WindowState = WindowState.Normal;
            Activate();
        }

        private void StoreView()
        {
            view.Window_pos_x(Left);
            view.Window_pos_y(Top);
            view.Window_width(ActualWidth);
            view.Window_height(ActualHeight);
            File.WriteAllText(viewFile, JsonConvert.SerializeObject(view, viewJson));
        }
    }
}
