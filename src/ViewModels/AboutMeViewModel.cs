using GalaSoft.MvvmLight;

namespace TextExtractor.ViewModels
{
    /// <summary>
    /// The About window's view model; the window fills its logo and version itself.
    /// </summary>
    public class AboutMeViewModel : ViewModelBase
    {
    }
}
