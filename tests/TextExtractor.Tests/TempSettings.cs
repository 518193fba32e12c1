using System;
using System.IO;
using TextExtractor.Utils;
using Xunit;

// The tests share PathCollections' static paths, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TextExtractor.Tests
{
    /// <summary>
    /// Points PathCollections' settings, database and log at a new temporary folder for each test.
    /// </summary>
    public abstract class TempSettings : IDisposable
    {
        protected readonly string Folder = Directory.CreateTempSubdirectory("TextExtractorTests").FullName;

        protected TempSettings()
        {
            PathCollections.parentPath = Folder;
            PathCollections.SelectedAccent = Path.Combine(Folder, "SelectedAccent.txt");
            PathCollections.SelectedLanguage = Path.Combine(Folder, "Language.txt");
            PathCollections.DBPath = Path.Combine(Folder, "TextExtractor.db");
            PathCollections.LogPath = Path.Combine(Folder, "TextExtractorLog.txt");
        }

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }
    }
}
