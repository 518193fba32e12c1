/*
 * Holds the text field that the OCR service's JSON reply is deserialized into.
 */
using Newtonsoft.Json;

namespace TextExtractor
{
    public class ExtractResultModel
    {
        public string ExtractedText { get; set; }
    }
}
