/*
 * Drives the text extraction window. It reads a chosen image file and shrinks it when large. When
 * online search is on it gets text through InternalOCRServiceHelper and falls back to
 * tesseractHelper; otherwise it uses tesseractHelper alone. Extracted text can be saved with the
 * file's bytes through SQLiteDBHelper, then searched by keyword, date range and bookmark flag,
 * bookmarked, deleted or exported to an Excel file. The constructor calls Init before wiring the
 * commands, and Init fills Languages before choosing SelectedLanguage, because that setter indexes
 * Languages and writes the chosen code to a file.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using MahApps.Metro.Controls.Dialogs;
using OCRSpaceHelper;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using TextExtractor.Models;
using TextExtractor.Utils;
using Windows.System;

namespace TextExtractor.ViewModels
{
    /// <summary>
    /// Every bindable property raises PropertyChanged with its own name on each set, even when the
    /// value is unchanged; SelectedLanguage is the only setter with a further side effect.
    /// </summary>
    public class TextExtractorViewModel : ViewModelBase
    {
        #region Properties

        /// <summary>
        /// Shows message dialogs with this view model as the context; every warning and info
        /// message in the class goes through it.
        /// </summary>
        private readonly IDialogCoordinator dialogService;
        /// <summary>
        /// Database access for saved texts, extract logs and review requests. UpdateText,
        /// DeleteText and GetAllSavedTextesByKeyword run inside Task.Run, while AddExtractedText,
        /// AddExtractLog and the review calls run on the calling thread.
        /// </summary>
        private readonly SQLiteDBHelper dbHelper;


        /// <summary>
        /// Path of the chosen image or PDF. An ending of .pdf in any letter case sends extraction
        /// to the PDF message instead of OCR, and makes a save keep the file unresized.
        /// </summary>
        public string FilePath
        {
            get { return filePath; }
            set
            {
                filePath = value;
                RaisePropertyChanged("FilePath");
            }
        }
        private string filePath;

        /// <summary>
        /// Passed to InternalOCRServiceHelper on each online extraction, and reset to false after
        /// any extraction that gets past the file-reading step.
        /// </summary>
        public bool IsHandwriting
        {
            get { return isHandwriting; }
            set
            {
                isHandwriting = value;
                RaisePropertyChanged("IsHandwriting");
            }
        }
        private bool isHandwriting;

        /// <summary>
        /// Only ever set to null here, in Init and after a save.
        /// </summary>
        public Stream PDFStream
        {
            get { return pdfStream; }
            set
            {
                pdfStream = value;
                RaisePropertyChanged("PDFStream");
            }
        }
        private Stream pdfStream;

        public string Title
        {
            get { return title; }
            set
            {
                title = value;
                RaisePropertyChanged("Title");
            }
        }
        private string title;

        /// <summary>
        /// Index into Languages, not a language code; it must stay within 0 to 20 for the 21
        /// entries LanguagesInit adds. Every set, including the ones in LanguagesInit, overwrites
        /// the saved language file; a set made while Languages is empty skips the write.
        /// </summary>
        public int SelectedLanguage
        {
            get { return selectedLanguage; }
            set
            {
                selectedLanguage = value;
                RaisePropertyChanged("SelectedLanguage");
                SaveSelectedLanguageToFile();
            }
        }
        private int selectedLanguage;

        public ObservableCollection<LanguageModel> Languages
        {
            get { return languages; }
            set
            {
                languages = value;
                RaisePropertyChanged("Languages");
            }
        }
        private ObservableCollection<LanguageModel> languages;


        /// <summary>
        /// Defaults to true in Init; when false, only tesseractHelper is tried.
        /// </summary>
        public bool UseOnlineSearch
        {
            get { return useOnlineSearch; }
            set
            {
                useOnlineSearch = value;
                RaisePropertyChanged("UseOnlineSearch");
            }
        }
        private bool useOnlineSearch;

        public bool BookmarkedOnly
        {
            get { return bookmarkedOnly; }
            set
            {
                bookmarkedOnly = value;
                RaisePropertyChanged("BookmarkedOnly");
            }
        }
        private bool bookmarkedOnly;

        /// <summary>
        /// Defaults to 90 days before now; SearchSavedText moves it back to midnight of its day.
        /// </summary>
        public DateTime FromDate
        {
            get { return fromDate; }
            set
            {
                fromDate = value;
                RaisePropertyChanged("FromDate");
            }
        }
        private DateTime fromDate;

        /// <summary>
        /// Defaults to now; SearchSavedText moves it forward to 23:59:59 of its day.
        /// </summary>
        public DateTime ToDate
        {
            get { return toDate; }
            set
            {
                toDate = value;
                RaisePropertyChanged("ToDate");
            }
        }
        private DateTime toDate;

        public string Keyword
        {
            get { return keyword; }
            set
            {
                keyword = value;
                RaisePropertyChanged("Keyword");
            }
        }
        private string keyword;

        public string Summary
        {
            get { return summary; }
            set
            {
                summary = value;
                RaisePropertyChanged("Summary");
            }
        }
        private string summary;

        /// <summary>
        /// Busy flag set just before a long step and cleared after it; commands stay enabled while
        /// it is true, since each canExecute returns true.
        /// </summary>
        public bool IsRunning
        {
            get { return isRunning; }
            set
            {
                isRunning = value;
                RaisePropertyChanged("IsRunning");
            }
        }
        private bool isRunning;

        /// <summary>
        /// Current record for bookmarking and deletion. Those commands treat ID 0 as no selection,
        /// and Init and SearchSavedText put a fresh model here as the placeholder.
        /// </summary>
        public TextExtractorResultModel SelectedText
        {
            get { return selectedText; }
            set
            {
                selectedText = value;
                RaisePropertyChanged("SelectedText");
            }
        }
        private TextExtractorResultModel selectedText;

        /// <summary>
        /// Results of the last search; Export writes these rows, and a delete removes the row here
        /// after the database delete.
        /// </summary>
        public ObservableCollection<TextExtractorResultModel> Textes
        {
            get { return textes; }
            set
            {
                textes = value;
                RaisePropertyChanged("Textes");
            }
        }
        private ObservableCollection<TextExtractorResultModel> textes;

        public string ExtractedText
        {
            get { return extractedText; }
            set
            {
                extractedText = value;
                RaisePropertyChanged("ExtractedText");
            }
        }
        private string extractedText;

        public System.Windows.Media.Imaging.BitmapImage Image
        {
            get { return image; }
            set
            {
                image = value;
                RaisePropertyChanged("Image");
            }
        }
        private System.Windows.Media.Imaging.BitmapImage image;

        /// <summary>
        /// Bytes of the file being saved, possibly resized; stored on the new record and cleared
        /// once the save is done.
        /// </summary>
        private byte[] imageSource;


        public ObservableCollection<string> Accents
        {
            get { return _accents; }
            set
            {
                _accents = value;
                RaisePropertyChanged("Accents");
            }
        }
        private ObservableCollection<string> _accents;


        public string SelectedAccent
        {
            get { return _selectedAccent; }
            set
            {
                _selectedAccent = value;
                RaisePropertyChanged("SelectedAccent");
            }
        }
        private string _selectedAccent;

        public RelayCommand ExtractTextFromImageCommand { get; private set; }
        public RelayCommand SaveExtractTextCommand { get; private set; }
        public RelayCommand SearchSavedTextCommand { get; private set; }
        public RelayCommand DeleteSelectedTextCommand { get; private set; }
        public RelayCommand ToggleSwitchChangedCommand { get; private set; }
        public RelayCommand ExportCommand { get; private set; }
        public RelayCommand LanguagesDropDownCommand { get; private set; }
        #endregion
        /// <summary>
        /// Init runs before the commands are created, so all start values are in place before any
        /// command can run.
        /// </summary>
        public TextExtractorViewModel(SQLiteDBHelper dbHelper, IDialogCoordinator dialogService)
        {
            this.dbHelper = dbHelper;
            this.dialogService = dialogService;
            Init();

            ExtractTextFromImageCommand = new RelayCommand(ExtractTextFromImage, () => true);
            SaveExtractTextCommand = new RelayCommand(SaveExtractText, () => true);
            SearchSavedTextCommand = new RelayCommand(SearchSavedText, () => true);
            DeleteSelectedTextCommand = new RelayCommand(DeleteSelectedText, () => true);
            ToggleSwitchChangedCommand = new RelayCommand(UpdateBookmarkStatus, () => true);
            ExportCommand = new RelayCommand(Export, () => true);


        }

        #region Methods
        /// <summary>
        /// Resets every bound property to its start state. AccentsInit and LanguagesInit come after
        /// the plain defaults, and LanguagesInit may write the saved language file back through the
        /// SelectedLanguage setter.
        /// </summary>
        private void Init()
        {
            ExtractedText = "";
            Image = new System.Windows.Media.Imaging.BitmapImage();
            Textes = new ObservableCollection<TextExtractorResultModel>();
            SelectedText = new TextExtractorResultModel();
            Summary = "";
            Keyword = "";
            // Default search window: the last 90 days up to now.
            FromDate = DateTime.Now.AddDays(-90);
            ToDate = DateTime.Now;
            UseOnlineSearch = true;
            PDFStream = null;
            FilePath = "";
            AccentsInit();

            LanguagesInit();
            Title = "Text Extract_" + TextExtractorUtils.versionNumber;


        }

        /// <summary>
        /// Uses the saved accent when one exists, otherwise Blue; an empty saved string counts as
        /// none.
        /// </summary>
        private void AccentsInit()
        {
            Accents = new ObservableCollection<string>();

            foreach (var item in MVVMLightUtils.GetAvailableAccents())
            {
                Accents.Add(item);
            }

            if (string.IsNullOrEmpty(MVVMLightUtils.GetSavedAccent()))
            {
                SelectedAccent = "Blue";
                return;
            }


            SelectedAccent = MVVMLightUtils.GetSavedAccent();
        }

        /// <summary>
        /// Builds the fixed list of 21 languages, then restores the selection by matching the saved
        /// code against LanguageCode.
        /// </summary>
        private void LanguagesInit()
        {
            Languages = new ObservableCollection<LanguageModel>();
            Languages.Add(new LanguageModel() { LanguageCode = "eng", CountryName = "English", LanguageEnumValue = OCRSpaceLanguages.eng });
            Languages.Add(new LanguageModel() { LanguageCode = "chs", CountryName = "Chinese(Simplified)", LanguageEnumValue = OCRSpaceLanguages.chs });
            Languages.Add(new LanguageModel() { LanguageCode = "cht", CountryName = "Chinese(Traditional)", LanguageEnumValue = OCRSpaceLanguages.cht });
            Languages.Add(new LanguageModel() { LanguageCode = "cze", CountryName = "Czech", LanguageEnumValue = OCRSpaceLanguages.ce });
            Languages.Add(new LanguageModel() { LanguageCode = "dan", CountryName = "Danish", LanguageEnumValue = OCRSpaceLanguages.dan });
            Languages.Add(new LanguageModel() { LanguageCode = "dut", CountryName = "Dutch", LanguageEnumValue = OCRSpaceLanguages.dut });
            Languages.Add(new LanguageModel() { LanguageCode = "fin", CountryName = "Finnish ", LanguageEnumValue = OCRSpaceLanguages.fin });
            Languages.Add(new LanguageModel() { LanguageCode = "fre", CountryName = "French", LanguageEnumValue = OCRSpaceLanguages.fre });
            Languages.Add(new LanguageModel() { LanguageCode = "ger", CountryName = "German", LanguageEnumValue = OCRSpaceLanguages.ger });
            Languages.Add(new LanguageModel() { LanguageCode = "gre", CountryName = "Greek", LanguageEnumValue = OCRSpaceLanguages.gre });
            Languages.Add(new LanguageModel() { LanguageCode = "hun", CountryName = "Hungarian", LanguageEnumValue = OCRSpaceLanguages.hun });
            Languages.Add(new LanguageModel() { LanguageCode = "kor", CountryName = "Korean", LanguageEnumValue = OCRSpaceLanguages.kor });
            Languages.Add(new LanguageModel() { LanguageCode = "ita", CountryName = "Italian", LanguageEnumValue = OCRSpaceLanguages.ita });
            Languages.Add(new LanguageModel() { LanguageCode = "jpn", CountryName = "Japanese", LanguageEnumValue = OCRSpaceLanguages.jpn });
            Languages.Add(new LanguageModel() { LanguageCode = "nor", CountryName = "Norwegian", LanguageEnumValue = OCRSpaceLanguages.nor });
            Languages.Add(new LanguageModel() { LanguageCode = "pol", CountryName = "Polish", LanguageEnumValue = OCRSpaceLanguages.pol });
            Languages.Add(new LanguageModel() { LanguageCode = "por", CountryName = "Portuguese", LanguageEnumValue = OCRSpaceLanguages.por });
            Languages.Add(new LanguageModel() { LanguageCode = "rus", CountryName = "Russian", LanguageEnumValue = OCRSpaceLanguages.rus });
            Languages.Add(new LanguageModel() { LanguageCode = "spa", CountryName = "Spanish", LanguageEnumValue = OCRSpaceLanguages.spa });
            Languages.Add(new LanguageModel() { LanguageCode = "swe", CountryName = "Swedish", LanguageEnumValue = OCRSpaceLanguages.swe });
            Languages.Add(new LanguageModel() { LanguageCode = "tur", CountryName = "Turkish", LanguageEnumValue = OCRSpaceLanguages.tur });


            // An empty or whitespace-only saved value selects index 0, English, and the setter
            // then writes eng back to the file.
            var selectedLanguageCode = GetSavedLanguage();
            if (string.IsNullOrWhiteSpace(selectedLanguageCode))
            {
                SelectedLanguage = 0;
                return;
            }

            // The match is exact and case-sensitive; for example, a saved ger selects index 8. If
            // nothing matches, the setter is never called, SelectedLanguage keeps the 0 it has as
            // a fresh field, and the file is left as it was.
            for (int i = 0; i < Languages.Count; i++)
            {
                if (Languages[i].LanguageCode == selectedLanguageCode)
                {
                    SelectedLanguage = i;
                    break;
                }

            }

        }

        /// <summary>
        /// Writes the ID, ExtractedWords, AddedOn and Bookmarked columns of every listed row to a
        /// sheet named Details in a new workbook under PathCollections.parentPath.
        /// </summary>
        private async void Export()
        {
            if (Textes == null || Textes.Count == 0)
            {
                await dialogService.ShowMessageAsync(this, "Warning", $"Nothing to export.", MessageDialogStyle.Affirmative, null);
                return;
            }


            // Named from local time down to the second, so two exports within the same second
            // share one name.
            var filename = Path.Combine(PathCollections.parentPath, DateTime.Now.ToString("yyyyMMddHHmmss") + ".xlsx");


            string errormessage = "";

            List<string> propertiesToInclude = new List<string>();
            propertiesToInclude.Add("ID");
            propertiesToInclude.Add("ExtractedWords");
            propertiesToInclude.Add("AddedOn");
            propertiesToInclude.Add("Bookmarked");

            IsRunning = true;

            // The Excel write runs off the UI thread; Textes.ToList() is evaluated there too,
            // inside the lambda.
            await Task.Run(() =>
            {
                ExcelUtils.ExportToExcelWithPropertiesSpecified<TextExtractorResultModel>(Textes.ToList(), "Details", filename, propertiesToInclude);

            });

            IsRunning = false;

            if (!string.IsNullOrEmpty(errormessage))
            {
                await dialogService.ShowMessageAsync(this, "Warning", errormessage, MessageDialogStyle.Affirmative, null);
                Summary = errormessage;
            }
            else
            {
                Summary = $"Data has been exported to {filename}.";
            }
        }

        /// <summary>
        /// Saves the whole SelectedText through UpdateText on a worker thread, so every value it
        /// holds at that moment is written, bookmark flag included.
        /// </summary>
        private async void UpdateBookmarkStatus()
        {
            if (SelectedText == null || SelectedText.ID == 0)
            {
                await dialogService.ShowMessageAsync(this, "Warning", $"No record selected.", MessageDialogStyle.Affirmative, null);
                return;
            }

            await Task.Run(() =>
            {
                dbHelper.UpdateText(SelectedText);
            });

        }

        /// <summary>
        /// Saves the extracted text with the source file's bytes as a new record, then clears the
        /// extraction state.
        /// </summary>
        private async void SaveExtractText()
        {
            // Extracted text is required; because a save clears ExtractedText, this also stops the
            // same text from being saved twice.
            if (string.IsNullOrEmpty(ExtractedText))
            {
                await dialogService.ShowMessageAsync(this, "Warning", $"No text extracted.", MessageDialogStyle.Affirmative, null);
                return;
            }

            TextExtractorResultModel temp = new TextExtractorResultModel();
            temp.ExtractedWords = ExtractedText;
            bool isPDF = false;
            // The extension check ignores case, so a name ending in .PDF also counts.
            if (!string.IsNullOrEmpty(FilePath) && FilePath.ToLower().EndsWith(".pdf"))
            {
                isPDF = true;
            }
            else
            {
                isPDF = false;
            }

            // The whole file is read, PDF or not; FileShare.ReadWrite lets it open while another
            // handle has it open for reading or writing.
            using (FileStream fs = File.Open(FilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                int size = Convert.ToInt32(fs.Length);
                imageSource = new byte[size];
                fs.Read(imageSource, 0, size);
            }


            #region Resize image

            // Files above 2000 KB (integer division, so from 2,049,024 bytes) are shrunk by ratio
            // = 2,400,000 / length, rounded to two places. For example, 4,800,000 bytes gives 0.5.
            // A PDF is kept whole.
            if (!isPDF && imageSource.Length / 1024 > 2000)
            {
                var ratio = Math.Round((1 / (decimal)(imageSource.Length * 1.0 / 1200 / 2000)), 2);
                imageSource = TextExtractorUtils.ResizeImageByRatio(FilePath, (double)ratio);

            }

            #endregion
            // A PDF record keeps the raw file bytes; SearchSavedText later builds no image for
            // such a record.
            temp.ImageTaken = imageSource;
            temp.IsPDF = isPDF;
            // Runs on the calling thread, unlike the search, bookmark and delete calls.
            dbHelper.AddExtractedText(temp);

            await dialogService.ShowMessageAsync(this, "Info", $"Data saved.", MessageDialogStyle.Affirmative, null);

            // Clears the preview, bytes, text and PDF stream but keeps FilePath, so the same file
            // can be extracted again without picking it anew.
            Image = null;
            imageSource = null;
            ExtractedText = "";
            PDFStream = null;

        }


        /// <summary>
        /// Reads the file at FilePath, shrinks it when large, gets text from the OCR helpers, logs
        /// the attempt and may ask for a store review.
        /// </summary>
        private async void ExtractTextFromImage()
        {
            ExtractedText = "";
            byte[] imageBytes = null;
            // SelectedLanguage must be a valid index into Languages here.
            var selectedLanguage = Languages[SelectedLanguage].LanguageCode;
            bool showMaxSizeWarning = false;
            try
            {
                // PDF files are handed off by message to the recipient registered for the
                // ExtractTextFromPDFFile token. This method then returns with no OCR, no log entry
                // and no review prompt, and IsHandwriting keeps its value.
                if (!string.IsNullOrEmpty(FilePath) && FilePath.ToLower().EndsWith(".pdf"))
                {
                    Messenger.Default.Send(new NotificationMessage<bool>("Added", true, "ExtractTextFromPDFFile"));

                    return;

                }

                showMaxSizeWarning = false;

                // An empty path never ends with .pdf, so it passes the PDF test and is caught
                // here.
                if (string.IsNullOrEmpty(FilePath))
                {
                    await dialogService.ShowMessageAsync(this, "Warning", $"No image or PDF file selected.", MessageDialogStyle.Affirmative, null);
                    return;

                }

                // Convert.ToInt32 throws OverflowException for a file over int.MaxValue bytes, and
                // opening a missing file throws; the catch below logs and shows either.
                using (FileStream fs = File.Open(FilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    int size = Convert.ToInt32(fs.Length);
                    imageBytes = new byte[size];
                    fs.Read(imageBytes, 0, size);
                }

                #region Resize image

                // Same threshold and ratio as in SaveExtractText. For example, 3,000,000 bytes is
                // 2929 KB, above 2000, and gives a ratio of 2,400,000 / 3,000,000 = 0.8.
                if (imageBytes.Length / 1024 > 2000)
                {
                    var ratio = Math.Round((1 / (decimal)(imageBytes.Length * 1.0 / 1200 / 2000)), 2);
                    imageBytes = TextExtractorUtils.ResizeImageByRatio(FilePath, (double)ratio);

                }

                #endregion

            }
            catch (Exception ex)
            {
                // Any failure while reading or resizing ends the method before OCR, so no extract
                // log row is written.
                var errorMessage = ex.Message;
                ExceptionHandlingUtils.LogException(ex);
                await dialogService.ShowMessageAsync(this, "Warning", errorMessage, MessageDialogStyle.Affirmative, null);
                return;
            }


            // Online mode tries InternalOCRServiceHelper first and falls back to tesseractHelper
            // only when that returns null or empty text.
            if (UseOnlineSearch)
            {
                InternalOCRServiceHelper helper = new InternalOCRServiceHelper(Languages[SelectedLanguage].LanguageEnumValue, IsHandwriting, showMaxSizeWarning);

                IsRunning = true;

                // The possibly resized bytes are sent, not the original file.
                ExtractedText = await helper.ExtractTextViaInternalOCRService(imageBytes);

                IsRunning = false;

                if (string.IsNullOrEmpty(ExtractedText))
                {
                    tesseractHelper tHelper = new tesseractHelper();

                    IsRunning = true;
                    ExtractedText = await tHelper.ExtractText(imageBytes);
                    IsRunning = false;
                    if (string.IsNullOrEmpty(ExtractedText))
                    {
                        await dialogService.ShowMessageAsync(this, "Warning", $"No text extracted.", MessageDialogStyle.Affirmative, null);
                    }
                }
            }
            else
            {
                tesseractHelper tHelper = new tesseractHelper();

                IsRunning = true;
                ExtractedText = await tHelper.ExtractText(imageBytes);
                IsRunning = false;
                if (string.IsNullOrEmpty(ExtractedText))
                {
                    await dialogService.ShowMessageAsync(this, "Warning", $"No text extracted.", MessageDialogStyle.Affirmative, null);
                }
            }


            #region Update extract log
            // One log row per attempt that reached OCR; Succeeded is true when any text came back.
            var tempLog = new ExtractLog();
            tempLog.Succeeded = !string.IsNullOrEmpty(ExtractedText);
            dbHelper.AddExtractLog(tempLog);
            #endregion

            if (!string.IsNullOrEmpty(ExtractedText))
            {
                // A review prompt is considered only after a successful extraction, and dbHelper
                // decides whether it is due.
                if (dbHelper.ShouldAskForReviewRequest())
                {

                    bool result = false;
                    // Only the affirmative button opens the store review page; either answer is
                    // stored through InsertReviewRequest and then reported through
                    // LogReviewAndRateRequestNew.
                    if (await dialogService.ShowMessageAsync(this, "Review App", "Thank you for using our app! We hope you're enjoying your experience so far. \nIf you have a moment, we'd really appreciate it if you could leave a review in the app store. \nYour feedback is important to us and helps us improve our app for you and other users. \nThank you in advance for your support!", MessageDialogStyle.AffirmativeAndNegative, null) == MessageDialogResult.Affirmative)
                    {
                        result = true;
                        await Launcher.LaunchUriAsync(new Uri(@"ms-windows-store://review/?ProductId=YOUR_STORE_PRODUCT_ID"));
                    }
                    var temp = new ReviewRequestModel();
                    temp.Result = result;
                    dbHelper.InsertReviewRequest(temp);
                    await new InternalOCRServiceHelper(OCRSpaceLanguages.eng, false, false).LogReviewAndRateRequestNew(result);

                }
            }


            // Handwriting mode lasts for one extraction.
            IsHandwriting = false;
        }


        /// <summary>
        /// Replaces the result list with the records that match Keyword, the date range and the
        /// bookmark filter.
        /// </summary>
        private async void SearchSavedText()
        {
            // The list and selection are cleared before the query, so when nothing matches the
            // view shows an empty list.
            Textes.Clear();
            SelectedText = new TextExtractorResultModel();
            List<TextExtractorResultModel> retrieved = new List<TextExtractorResultModel>();
            IsRunning = true;
            await Task.Run(() =>
            {
                // Dates are widened to whole days by formatting and reparsing; a FromDate at 14:30
                // becomes 00:00:00 of that day, and ToDate becomes 23:59:59 of its day.
                retrieved = dbHelper.GetAllSavedTextesByKeyword(Keyword, Convert.ToDateTime(FromDate.ToString("yyyy-MM-dd 00:00:00")), Convert.ToDateTime(ToDate.ToString("yyyy-MM-dd 23:59:59")), BookmarkedOnly);
            });

            IsRunning = false;
            if (retrieved == null || retrieved.Count == 0)
            {
                Summary = "No saved text found.";

                await dialogService.ShowMessageAsync(this, "Warning", $"No saved text found.", MessageDialogStyle.Affirmative, null);

                return;
            }


            foreach (var item in retrieved)
            {
                // Images are decoded only for non-PDF rows that have bytes; PDF rows and rows
                // without bytes get no Image from this loop.
                if (item.ImageTaken != null && item.ImageTaken.Length != 0 && !item.IsPDF)
                {
                    item.Image = TextExtractorUtils.ToImage(item.ImageTaken);
                }
                Textes.Add(item);
            }

            Summary = $"{Textes.Count} records found.";

            // Selects the first row, so bookmark and delete work before the user clicks a row.
            if (textes != null && Textes.Count > 0)
            {
                SelectedText = Textes[0];
            }

        }

        /// <summary>
        /// Deletes from the database on a worker thread first, then removes SelectedText from
        /// Textes and refreshes the count.
        /// </summary>
        private async void DeleteSelectedText()
        {
            if (SelectedText == null || SelectedText.ID == 0)
            {
                await dialogService.ShowMessageAsync(this, "Warning", $"No record selected.", MessageDialogStyle.Affirmative, null);
                return;
            }

            await Task.Run(() =>
            {
                dbHelper.DeleteText(SelectedText);
            });

            Textes.Remove(SelectedText);

            Summary = $"{Textes.Count} records found.";

        }



        /// <summary>
        /// Writes the current code, such as eng, replacing the file's contents; skipped while
        /// Languages is null or empty.
        /// </summary>
        private void SaveSelectedLanguageToFile()
        {
            if (Languages != null && Languages.Count > 0)
            {
                File.WriteAllText(PathCollections.SelectedLanguage, Languages[SelectedLanguage].LanguageCode);
            }

        }

        /// <summary>
        /// Returns the file's full text, or an empty string when the file does not exist. The text
        /// is not trimmed, so LanguagesInit compares it exactly as written.
        /// </summary>
        public string GetSavedLanguage()
        {
            var res = "";
            if (File.Exists(PathCollections.SelectedLanguage))
            {
                res = File.ReadAllText(PathCollections.SelectedLanguage);

            }

            return res;
        }

        #endregion
    }
}
