/*
 * Describes the rows of SQLite tables, each keyed by an auto-incremented ID: extraction results
 * with image bytes and text, review requests, and extraction log entries. It also defines a
 * language-option model that has no key attribute.
 */
using SQLite;
using System;

namespace TextExtractor.Models;

public class TextExtractorResultModel
{
    [PrimaryKey, AutoIncrement]
    public int ID { get; set; }
    public byte[] ImageTaken { get; set; }
    public string ExtractedWords { get; set; }
    public DateTime AddedOn { get; set; }

    public bool Bookmarked { get; set; }

    public bool IsPDF { get; set; }

    /// <summary>
    /// Ignored by SQLite, so only the ImageTaken bytes are stored.
    /// </summary>
    [Ignore]
    public System.Windows.Media.Imaging.BitmapImage Image { get; set; }
    [Ignore]
    public string PDFString
    {
        get
        {
            string PDFString = "";
            // Yields "from PDF File" for PDF results and an empty string otherwise; it is
            // read-only and ignored, so it is never a column.
            if (this.IsPDF == true)
            {
                PDFString = "from PDF File";
            }
            return PDFString;
        }
    }
}

public class ReviewRequestModel
{
    [PrimaryKey, AutoIncrement]
    public int ID { get; set; }
    public DateTime ReviewRequestedOn { get; set; }

    public bool Result { get; set; }
}

public class ExtractLog
{
    [PrimaryKey, AutoIncrement]
    public int ID { get; set; }
    public DateTime ExtractedOn { get; set; }

    public bool Succeeded { get; set; }
}

public class LanguageModel
{
    public string LanguageCode { get; set; }
    public string CountryName { get; set; }
    public OCRSpaceHelper.OCRSpaceLanguages LanguageEnumValue { get; set; }
}
