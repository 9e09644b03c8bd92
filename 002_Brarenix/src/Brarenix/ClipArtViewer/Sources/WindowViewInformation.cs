/*
 * Holds the viewer's window and view settings: window position and size, a browse path, four sizes
 * named for name, size, type and date modified, view types and page sizes for two FreeSVG sources,
 * an offline flag, a URL string and the selected tab. Each setting is read by a method with no
 * arguments and written by an overload of the same name that takes the new value, and none of the
 * setters checks its value. The constructor assigns the same values as the field initializers. A
 * fresh instance therefore starts with a 900 by 600 window at 0,0, page sizes of 25, browse view
 * type 1 and sizes of -1.
 */
using System;
using System.IO;
using System.Web.Script.Serialization;
using System.Windows;
namespace Brarenix.ClipArtViewer.Sources
{
    public class WindowViewInformation
    {
        #region Members

        private double window_pos_x;
        private double window_pos_y;
        private bool offline_mode;

        private int freeSVG_viewtype;
        private int freeSVG2_viewtype;

        private int tab_number;

        private int name_size = -1;
        private int size_size = -1;
        private int type_size = -1;
        private int datem_size = -1;
        private string path = "";
        /// <summary>
        /// Unlike the other fields, these two are public, so they can be set directly as well as
        /// through Window_width and Window_height.
        /// </summary>
        public double window_width = 900;
        public double window_height = 600;
        private int browse_view_type = 1;
        private int freeSVG_pageSize = 25;
        private int freeSVG2_pageSize = 25;
        private string max_meyer_url = "";

        #endregion

        #region Constructor

        public WindowViewInformation()
        {
            name_size = -1;
            size_size = -1;
            type_size = -1;
            datem_size = -1;
            path = "";
            window_pos_x = 0;
            window_pos_y = 0;
            window_width = 900;
            window_height = 600;
            browse_view_type = 1;
            offline_mode = false;

            freeSVG_viewtype = 0;
            freeSVG_pageSize = 25;

            freeSVG2_viewtype = 0;
            freeSVG2_pageSize = 25;

            max_meyer_url = "";

            tab_number = 0;
        }

        #endregion

        #region Get/Set Methods

        /// <summary>
        /// Getter and setter share one name and differ only by parameter, e.g. Name(200) stores 200
        /// and Name() then returns 200.
        /// </summary>
        public int Name()
        {
            return name_size;
        }
        public void Name(int n)
        {
            name_size = n;
        }
        public int Size()
        {
            return size_size;
        }
        public void Size(int n)
        {
            size_size = n;
        }
        public int Type()
        {
            return type_size;
        }
        public void Type(int n)
        {
            type_size = n;
        }
        public int DateMod()
        {
            return datem_size;
        }
        public void DateMod(int n)
        {
            datem_size = n;
        }

        /// <summary>
        /// Path starts as an empty string, not null, and the setter stores whatever it is given,
        /// including null.
        /// </summary>
        public string Path()
        {
            return path;
        }
        public void Path(string n)
        {
            path = n;
        }
        public double Window_pos_x()
        {
            return window_pos_x;
        }
        public void Window_pos_x(double n)
        {
            window_pos_x = n;
        }
        public double Window_pos_y()
        {
            return window_pos_y;
        }
        public void Window_pos_y(double n)
        {
            window_pos_y = n;
        }
        public double Window_width()
        {
            return window_width;
        }
        public void Window_width(double n)
        {
            window_width = n;
        }
        public double Window_height()
        {
            return window_height;
        }
        public void Window_height(double n)
        {
            window_height = n;
        }

        public int View_type()
        {
            return browse_view_type;
        }
        public void View_type(int n)
        {
            browse_view_type = n;
        }

        public int FreeSVG_view_type()
        {
            return freeSVG_viewtype;
        }
        public void FreeSVG_view_type(int n)
        {
            freeSVG_viewtype = n;
        }

        public int FreeSVG_pageSize()
        {
            return freeSVG_pageSize;
        }
        public void FreeSVG_pageSize(int n)
        {
            freeSVG_pageSize = n;
        }

        public int FreeSVG2_view_type()
        {
            return freeSVG2_viewtype;
        }
        public void FreeSVG2_view_type(int n)
        {
            freeSVG2_viewtype = n;
        }

        public int FreeSVG2_pageSize()
        {
            return freeSVG2_pageSize;
        }
        public void FreeSVG2_pageSize(int n)
        {
            freeSVG2_pageSize = n;
        }

        /// <summary>
        /// Offline mode starts false, and only the setter overload changes it.
        /// </summary>
        public bool Offline_mode()
        {
            return offline_mode;
        }
        public void Offline_mode(bool b)
        {
            offline_mode = b;
        }

        public string Max_meyer_url()
        {
            return max_meyer_url;
        }
        public void Max_meyer_url(string s)
        {
            max_meyer_url = s;
        }

        public int Tab()
        {
            return tab_number;
        }
        public void Tab(int n)
        {
            tab_number = n;
        }
        /// <summary>
        /// This is the only auto property and gets no default, so it is null until set.
        /// </summary>
        public string LastURL { set; get; }
        #endregion
    }
}
