/*
 * Writes raw text to the selected-accent file and checks which accent name is read back from it.
 */
using System.IO;
using TextExtractor.Utils;
using Xunit;

namespace TextExtractor.Tests
{
    public class ThemeSettingTests : TempSettings
    {
        [Theory]
        [InlineData("Dark.Blue", "Blue")]
        [InlineData("DarkBlue", "")]
        public void SavedAccentIsTheNameAfterTheOneDot(string saved, string accent)
        {
            File.WriteAllText(PathCollections.SelectedAccent, saved);

            Assert.Equal(accent, MVVMLightUtils.GetSavedAccent());
        }
    }
}
