using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace EvdeVik.XAML
{
    public partial class HolesPreviewPopup : Window
    {
        /// <summary>
        /// Window for one holes preview picture; the image stays empty until SetPreviewImage is
        /// called.
        /// </summary>
        public HolesPreviewPopup()
        {
            InitializeComponent();
        }

        // Allows parent code to set the preview image source.
        public void SetPreviewImage(ImageSource imageSrc)
        {
            // Passing null clears the picture.
            holesPreviewImage.Source = imageSrc;
        }
    }
}
