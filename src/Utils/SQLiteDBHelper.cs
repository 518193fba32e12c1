using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;
using TextExtractor.Models;

namespace TextExtractor.Utils;

/// <summary>
/// Keeps the saved texts, the extraction log and the review requests in the SQLite file at
/// PathCollections.DBPath. Each call opens its own connection, which creates any missing table.
/// </summary>
public class SQLiteDBHelper
{
    /// <summary>
    /// Successful extractions since the last review request that make the next one due.
    /// </summary>
    private const int ExtractionsBeforeReviewRequest = 5;

    private static SQLiteConnection Connect()
    {
        var db = new SQLiteConnection(PathCollections.DBPath);
        db.CreateTable<TextExtractorResultModel>();
        db.CreateTable<ExtractLog>();
        db.CreateTable<ReviewRequestModel>();
        return db;
    }

    public void AddExtractLog(ExtractLog log)
    {
        log.ExtractedOn = DateTime.Now;
        using var db = Connect();
        db.Insert(log);
    }

    public void InsertReviewRequest(ReviewRequestModel request)
    {
        request.ReviewRequestedOn = DateTime.Now;
        using var db = Connect();
        db.Insert(request);
    }

    /// <summary>
    /// Due when no review request was ever accepted and enough extractions succeeded since the
    /// last request, or since the start when none was made.
    /// </summary>
    public bool ShouldAskForReviewRequest()
    {
        using var db = Connect();
        if (db.Table<ReviewRequestModel>().Where(r => r.Result == true).Count() > 0)
        {
            return false;
        }

        var lastRequest = db.Table<ReviewRequestModel>().OrderByDescending(r => r.ReviewRequestedOn).FirstOrDefault();
        var since = lastRequest?.ReviewRequestedOn ?? DateTime.MinValue;
        return db.Table<ExtractLog>().Where(l => l.Succeeded == true && l.ExtractedOn > since).Count() >= ExtractionsBeforeReviewRequest;
    }

    public void AddExtractedText(TextExtractorResultModel text)
    {
        text.AddedOn = DateTime.Now;
        using var db = Connect();
        db.Insert(text);
    }

    public void UpdateText(TextExtractorResultModel text)
    {
        using var db = Connect();
        db.Update(text);
    }

    public void DeleteText(TextExtractorResultModel text)
    {
        using var db = Connect();
        db.Delete(text);
    }

    /// <summary>
    /// Rows whose text holds the keyword in any case (an empty keyword matches every row), added
    /// within from..to, only bookmarked ones when asked, newest first.
    /// </summary>
    public List<TextExtractorResultModel> GetAllSavedTextesByKeyword(string keyword, DateTime from, DateTime to, bool bookmarkedOnly)
    {
        var lowerKeyword = (keyword ?? "").ToLower();
        using var db = Connect();
        var query = db.Table<TextExtractorResultModel>()
            .Where(t => t.ExtractedWords.ToLower().Contains(lowerKeyword) && t.AddedOn >= from && t.AddedOn <= to);
        if (bookmarkedOnly)
        {
            query = query.Where(t => t.Bookmarked == true);
        }
        return query.OrderByDescending(t => t.AddedOn).ToList();
    }
}
