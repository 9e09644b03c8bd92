/*
 * Helpers for WPF views. They search the logical and visual trees by name or type, test whether a
 * point lies inside an element, fill a combo box with fixed drives showing their free space, and
 * scale content to fit a container. The drive combo pairs with
 * GetSelectedDriveFromStorageDriveCombo: each item's Name begins with its drive letter, and that
 * letter is read back from the selected item. The tree searches are recursive and depth-first, and
 * the first match wins unless results are being collected.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace EvdeVik.Utilities {

    public static class ControlSupport  {

        #region Generic Find Methods

        /// <summary>
        /// Walks up the parent and if enabled the templated parent
        /// hierarchy to find the parent specified by Name.
        /// 
        /// Parent might be Grid and Name might be LayoutRoot - a commonly named container
        /// that can be used to easily find parents.
        /// </summary>
        public static object FindParentByName(object container, string name) {
            // The container is tested first, so an element whose own Name matches is returned as
            // itself.
            if (container is FrameworkElement) {
                FrameworkElement fe = container as FrameworkElement;
                if (fe.Name == name)
                    return fe;

                // The logical Parent is preferred, and the TemplatedParent is followed only when
                // Parent is null, so template roots can still reach their owning control.
                if (fe.Parent != null)
                    return FindParentByName(fe.Parent, name);

                else if (fe.TemplatedParent != null)
                    return FindParentByName(fe.TemplatedParent, name);
                return null;
            } else if (container is FrameworkContentElement) {
                FrameworkContentElement fe = container as FrameworkContentElement;
                if (fe.Name == name)
                    return fe;

                if (fe.Parent != null)
                    return FindParentByName(fe.Parent, name);

                else if (fe.TemplatedParent != null)
                    return FindParentByName(fe.TemplatedParent, name);

                return null;
            }
            // Objects that are neither kind of framework element end the search with null.
            return null;
        }

        /// <summary>
        /// Recursively walks parents upward based on a visual looking for 
        /// the given parent specified by the Type parameter.
        /// 
        /// Returns null if the specified parent is not found or we hit the
        /// top of the parent chain.
        /// </summary>
        /// <typeparam name="T">Type of the parent to look for</typeparam>
        /// <param name="container">Child control reference to look from</param>
        public static T FindParentByType<T>(this Visual container)
            where T : class {
            // The search starts at the parent, so the container itself is never returned even when
            // it is of type T.
            Visual parent = VisualTreeHelper.GetParent(container) as Visual;

            if (parent == null)
                return null;

            if (parent is T)
                return parent as T;

            return FindParentByType<T>(parent);
        }

        public static T FindChildByType<T>(Visual visual) {
            if (visual == null)
                return default(T);

            // Depth-first and pre-order: each child is tested before its own descendants, and the
            // first match in that order is returned.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(visual); i++) {
                Visual child = VisualTreeHelper.GetChild(visual, i) as Visual;
                if (child == null)
                    continue;

                if (child is T)
                    return (T)(object)child;

                // A result equal to default(T) is treated as not found, and the loop moves on to
                // the next sibling.
                T childItem = FindChildByType<T>(child);
                if (!object.Equals(childItem, default(T)))
                    return (T)(object)childItem;
            }
            return default(T);
        }

        /// <summary>
        /// Collects the children of the types you specify as T
        /// off a parent node into the given list. Walks the entire
        /// control tree to retrieve the hierarchy.
        /// </summary>
        public static void FindChildrenByType<T>(Visual visual, ref System.Collections.Generic.List<T> children) {
            // The list is appended to, never cleared, so results from earlier calls stay in it; it
            // must not be null.
            if (visual == null)
                return;

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(visual); i++) {
                Visual child = VisualTreeHelper.GetChild(visual, i) as Visual;
                if (child == null)
                    continue;

                // A match is added, and then its descendants are searched as well, so nested
                // matches appear after their ancestor.
                if (child is T) {
                    T item = (T)(object)child;
                    children.Add(item);
                }

                FindChildrenByType<T>(child, ref children);

            }
        }

        /// <summary>
        /// Locates an ItemsPanel object that's attached to
        /// an ItemsPresenter.
        /// </summary>
        public static T FindItemsPanel<T>(Visual visual) {
            // Unlike FindChildByType there is no null check, so visual must not be null.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(visual); i++) {
                Visual child = VisualTreeHelper.GetChild(visual, i) as Visual;
                if (child == null)
                    continue;

                // A child counts only if it is of type T and its direct visual parent is an
                // ItemsPresenter, which picks out the panel that hosts the items.
                if (child is T && VisualTreeHelper.GetParent(child) is ItemsPresenter)
                    return (T)(object)child;

                T childItem = FindItemsPanel<T>(child);
                if (!object.Equals(childItem, default(T)))
                    return (T)(object)childItem;

            }

            return default(T);
        }

        #endregion

        #region Mouse Logic
        internal static bool IsMouseContained(FrameworkElement fe, MouseButtonEventArgs e) {
            // The position is taken relative to fe, so it shares the coordinate space of the test
            // rectangle.
            return IsMouseContained(fe, e.GetPosition(fe));
        }
        internal static bool IsMouseContained(FrameworkElement fe, Point mouse) {
            // The point must be in fe's own coordinates; the rectangle spans from 0,0 to the
            // rendered size, and points on its edges count as inside.
            Rect feSpace = new Rect(new Point(0, 0), new Size(fe.RenderSize.Width, fe.RenderSize.Height));
            if (feSpace.Contains(mouse))
                return true;
            return false;
        }

        #endregion

        #region Store Combo 
        internal static void InitializeStorageDriveCombo(ComboBox combo, string location) {
            string currentDriveLetter =  location;
            // location must be non-empty, because its first character is taken as the drive letter
            // to preselect.
            currentDriveLetter = currentDriveLetter.Substring(0, 1);
            DriveInfo[] drives = DriveInfo.GetDrives();
            combo.Width = 220;
            // Stays -1 when no fixed drive matches, which leaves the combo with no selection.
            int selectedIndex = -1;
            // Counts only the fixed drives that are added, so it matches the item positions when
            // the combo starts empty.
            int i = 0;
            foreach (DriveInfo drive in drives) {
                if (drive.DriveType == DriveType.Fixed) {
                    ComboBoxItem cbitem = new ComboBoxItem() {
                        Margin = new Thickness(0, 2, 0, 2),
                        Name = drive.Name.Substring(0, 1) + "_cbitem",
                    };


                    Grid grid = new Grid();
                    Rectangle back = new Rectangle() {
                        Width = 195,
                        Height = 20,
                        RadiusX = 3,
                        RadiusY = 3,
                        Stroke = new SolidColorBrush(
                            Color.FromArgb(75, 0, 0, 0)
                        ),
                        StrokeThickness = 2,
                        Fill = new SolidColorBrush(
                            Color.FromArgb(60, 0, 0, 0)
                            )
                    };

                    // Its width is set below from the drive's used fraction, drawn over the
                    // full-width back rectangle.
                    Rectangle percentage = new Rectangle() {
                        RadiusX = 3,
                        RadiusY = 3,
                        Margin = new Thickness(1, 0, 0, 0),
                        Fill = new SolidColorBrush(Color.FromArgb(200, 204, 255, 00)),
                    };
                    grid.Children.Add(back);

                    double freespace = 0;
                    ulong freeBytes = 0;
                    // If reading the sizes throws IOException, the values keep what was set before
                    // the failure, so with a first-read failure the bar is empty and zero bytes
                    // are shown free.
                    try {
                        freeBytes = (ulong)drive.TotalFreeSpace;
                        // Despite its name this holds the used fraction. Example: 25 GB free of
                        // 100 GB gives 1 − 0.25 = 0.75.
                        freespace = 1 - (double)freeBytes / (double)drive.TotalSize;
                    } catch (IOException) {
                    }

                    percentage.HorizontalAlignment = HorizontalAlignment.Left;
                    // Continuing the example, 0.75 × 195 gives a bar 146.25 wide, left-aligned
                    // within the back rectangle.
                    percentage.Width = freespace * back.Width;
                    percentage.Height = back.Height - 2;
                    grid.Children.Add(percentage);

                    TextBlock label = new TextBlock() {
                        Margin = new Thickness(8, 0, 0, 0),
                        VerticalAlignment = VerticalAlignment.Center,
                        HorizontalAlignment = HorizontalAlignment.Left,
                        Text = drive.Name.Substring(0, 1) + ": " + Utilities.Conversion.FormatSize(freeBytes) + " free",
                    };

                    grid.Children.Add(label);

                    // Letters are compared without regard to case, so "c:\..." still selects drive
                    // C.
                    if (drive.Name.Substring(0, 1).ToLower() == currentDriveLetter.ToLower()) {
                        selectedIndex = i;
                    }
                    cbitem.Content = grid;
                    combo.Items.Add(cbitem);
                    i++;
                }
            }

            // Set once all items are added, because the index refers to positions in the finished
            // list.
            combo.SelectedIndex = selectedIndex;
        }

        #endregion

        #region Zoomer

        /// <summary>
        /// True when the content should span the container width. Content relatively wider than the
        /// container fits to width; square content does so only when the container is taller than
        /// wide. Ratios are rounded to 8 places so that near-square sizes count as square.
        /// </summary>
        public static bool CanFitContentToContainerWidth(Size content, Size container) {
            double contentRatio = Math.Round(content.Width / content.Height, 8);
            double containerRatio = Math.Round(container.Width / container.Height, 8);
            // Example: content 200×100 has ratio 2 and a 100×100 container has ratio 1, so 2 > 1
            // and the content fits to width.
            if (contentRatio == 1)
                return containerRatio < 1;
            return contentRatio > containerRatio;
        }

        public static Rect FitContentToContainerWidth(Rect content, Rect container) {
            var result = new Rect();
            bool b = CanFitContentToContainerWidth(content.Size, container.Size);
            result.X = container.X;
            result.Y = container.Y;
            if (b) {
                result.Width = container.Width;
                // The height follows from the content's aspect ratio. Example: a container 300
                // wide and content ratio 2 give a height of 150.
                result.Height = container.Width / (content.Width / content.Height);
                return result;
            } else {
                result.Height = container.Height;
                // Example: a container 200 high and content ratio 0.5 give a width of 100; the
                // position is the container's top-left in both branches.
                result.Width = container.Height * (content.Width / content.Height);
                return result;
            }
        }
        #endregion

        internal static string GetSelectedDriveFromStorageDriveCombo(ComboBox comboBox) {
            // With no selection, or a selected item that is not a ComboBoxItem, an empty string is
            // returned.
            ComboBoxItem cbitem = comboBox.SelectedItem as ComboBoxItem;
            if (cbitem != null) {
                return cbitem.Name.Substring(0, 1).ToUpper();
            }
            return "";
        }
    }
}
