using System;
using System.IO;
using System.Threading.Tasks;
using Tesseract;
using TextExtractor.Utils;

namespace TextExtractor
{
    /// <summary>
    /// Local OCR with Tesseract and the English data in tessdata beside the executable. Returns an
    /// empty string when nothing is read or the picture cannot be decoded.
    /// </summary>
    public class tesseractHelper
    {
        public Task<string> ExtractText(byte[] imageBytes)
        {
            return Task.Run(() =>
            {
                try
                {
                    using var engine = new TesseractEngine(Path.Combine(PathCollections.AppRoot, "tessdata"), "eng", EngineMode.Default);
                    using var pix = Pix.LoadFromMemory(imageBytes);
                    using var page = engine.Process(pix);
                    return page.GetText().Trim();
                }
                catch (Exception ex)
                {
                    ExceptionHandlingUtils.LogException(ex);
                    return "";
                }
            });
        }
    }
}
