/*
 * Keeps one BitmapImage for a window to bind to. Setting Image, directly or through SetVM, raises
 * PropertyChanged, so a bound view shows the new picture.
 */
using GalaSoft.MvvmLight;
using System.Windows.Media.Imaging;

namespace TextExtractor.ViewModels
{
    /// <summary>
    /// Holds the picture that ImageDetailWindow shows and saves.
    /// </summary>
    public class ImageDetailViewModel : ViewModelBase
    {
        public BitmapImage Image
        {
            get { return image; }
            set
            {
                image = value;
                RaisePropertyChanged("Image");
            }
        }
        private BitmapImage image;

        public void SetVM(BitmapImage image)
        {
            Image = image;
        }
    }
}
