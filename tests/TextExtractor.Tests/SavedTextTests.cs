/*
 * Runs SQLiteDBHelper and ExcelUtils against a fresh database in the temporary folder that
 * TempSettings makes for each test. A helper saves rows with words, a bookmark flag and a two-byte
 * picture. Searches cover today through tomorrow, which includes every row added during the test.
 * The tests cover keyword, date and bookmark filtering, update and delete, when a review request
 * is due, and the Excel export.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using TextExtractor.Models;
using TextExtractor.Utils;
using Xunit;

namespace TextExtractor.Tests
{
    public class SavedTextTests : TempSettings
    {
        private readonly SQLiteDBHelper db = new SQLiteDBHelper();

        private TextExtractorResultModel Save(string words, bool bookmarked = false)
        {
            var text = new TextExtractorResultModel { ExtractedWords = words, Bookmarked = bookmarked, ImageTaken = new byte[] { 1, 2 } };
            db.AddExtractedText(text);
            return text;
        }

        private List<TextExtractorResultModel> Search(string keyword, bool bookmarkedOnly = false)
        {
            return db.GetAllSavedTextesByKeyword(keyword, DateTime.Today, DateTime.Today.AddDays(1), bookmarkedOnly);
        }

        [Fact]
        public void SavedTextsAreFoundByKeywordDateAndBookmark()
        {
            Save("Invoice Total Paid");
            Save("Shopping list: milk, INVOICE copy", bookmarked: true);

            // The keyword matches in any case, so both rows are found, newest first, which puts
            // the second save ahead of the first.
            Assert.Equal(new[] { "Shopping list: milk, INVOICE copy", "Invoice Total Paid" }, Search("invoice").Select(t => t.ExtractedWords));
            Assert.Equal(new[] { "Invoice Total Paid" }, Search("TOTAL").Select(t => t.ExtractedWords));
            Assert.Equal(2, Search("").Count);
            Assert.Equal(new[] { "Shopping list: milk, INVOICE copy" }, Search("", bookmarkedOnly: true).Select(t => t.ExtractedWords));
            // A range that ends yesterday leaves out every row added today.
            Assert.Empty(db.GetAllSavedTextesByKeyword("", DateTime.Today.AddDays(-3), DateTime.Today.AddDays(-1), false));
        }

        [Fact]
        public void BookmarkIsKeptAndDeleteRemovesTheRow()
        {
            var kept = Save("first");
            var deleted = Save("second");

            kept.Bookmarked = true;
            db.UpdateText(kept);
            db.DeleteText(deleted);

            var found = Assert.Single(Search(""));
            // This relies on the insert having set ID on the saved object, so kept.ID names the
            // stored row.
            Assert.Equal(kept.ID, found.ID);
            Assert.True(found.Bookmarked);
        }

        private void LogExtractions(int count, bool succeeded = true)
        {
            for (int i = 0; i < count; i++)
            {
                db.AddExtractLog(new ExtractLog { Succeeded = succeeded });
            }
        }

        [Fact]
        public void ReviewIsDueAfterFiveSuccessfulExtractionsUntilOneIsAccepted()
        {
            LogExtractions(4);
            LogExtractions(3, succeeded: false);
            // Four successes are one short of the five needed, and the three failed logs do not
            // count.
            Assert.False(db.ShouldAskForReviewRequest());

            LogExtractions(1);
            Assert.True(db.ShouldAskForReviewRequest());

            // A declined request starts the count again.
            db.InsertReviewRequest(new ReviewRequestModel { Result = false });
            LogExtractions(4);
            Assert.False(db.ShouldAskForReviewRequest());
            LogExtractions(1);
            Assert.True(db.ShouldAskForReviewRequest());

            db.InsertReviewRequest(new ReviewRequestModel { Result = true });
            LogExtractions(10);
            // Once any request has been accepted, no number of extractions makes a review due
            // again.
            Assert.False(db.ShouldAskForReviewRequest());
        }

        [Fact]
        public void ExportWritesTheHeaderAndOnlyTheNamedProperties()
        {
            var text = Save("Invoice Total Paid", bookmarked: true);
            var file = Path.Combine(Folder, "export.xlsx");

            // Only the three named properties are exported, in the order given, with their names
            // as the header row.
            ExcelUtils.ExportToExcelWithPropertiesSpecified(new List<TextExtractorResultModel> { text }, "Details", file, new List<string> { "ExtractedWords", "ID", "Bookmarked" });

            using var workbook = new XLWorkbook(file);
            var sheet = workbook.Worksheet("Details");
            Assert.Equal(new[] { "ExtractedWords", "ID", "Bookmarked" }, sheet.Row(1).CellsUsed().Select(c => c.GetString()));
            // The bookmark is expected back as the text TRUE, and the ID as its decimal text.
            Assert.Equal(new[] { "Invoice Total Paid", text.ID.ToString(), "TRUE" }, sheet.Row(2).CellsUsed().Select(c => c.GetString()));
            // One object in the list gives exactly one data row below the header, so row 2 is the
            // last one used.
            Assert.Equal(2, sheet.LastRowUsed().RowNumber());
        }
    }
}
