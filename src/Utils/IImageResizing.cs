/*
 * Fluent resizing contract: Resize and Quality return ImageResizing for chaining before Save or
 * ToStream produces output.
 */
namespace TextExtractor.Utils
{
    using System.IO;
    using System.Windows;

    public interface IImageResizing
    {            
        ImageResizing Resize(int width, int height);            
        ImageResizing Quality(int quality);            
        void Save(string path, bool dispose);            
        MemoryStream ToStream();        
    }
}
