/*
 * Loads an image or PDF, chosen from disk or pasted from the clipboard, into one of two viewers.
 * When the view model sends the extract notification, it runs OCR on the PDF viewer's current page
 * and writes the result to the output box. Only one of pdfViewer and imgUploaded is visible at a
 * time, and lblPDFWarning follows the PDF viewer; the constructor and every loading path set all
 * three together. Extraction tries the OCR service helper first and falls back to the Tesseract
 * helper, then logs the result to SQLite and may ask for a store review. Theme, translation and
 * rating go through the theme manager and the system launcher, and closing the window detaches it
 * from the messenger and re-registers the view model.
 */
using ControlzEx.Theming;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Win32;
using OCRSpaceHelper;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using TextExtractor.Models;
using TextExtractor.Utils;
using TextExtractor.ViewModels;
using Windows.System;
using static TextExtractor.Utils.PathCollections;
using Image = System.Windows.Controls.Image;

namespace TextExtractor;

/// <summary>
///     Interaction logic for MainWindow.xaml
/// </summary>
public partial class MainWindow
{
    /// <summary>
    /// Mirrors the header that comes before a DIB in a .bmp file. Pack = 2 puts the int fields at
    /// offsets 2 and 10 with no padding, so Marshal.SizeOf gives 14 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    private struct BITMAPFILEHEADER
    {
        public static readonly short BM = 0x4d42; // BM 

        public short bfType;
        public int bfSize;
        public short bfReserved1;
        public short bfReserved2;
        /// <summary>
        /// Offset from the start of the file to the pixel bytes, so it must cover both headers plus
        /// any colour masks and palette.
        /// </summary>
        public int bfOffBits;
    }


    /// <summary>
    /// Layout read from the start of the clipboard DIB bytes; of its fields only biSize,
    /// biBitCount, biCompression, biSizeImage and biClrUsed are used here.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    private struct BITMAPINFOHEADER
    {
        public int biSize;
        public int biWidth;
        public int biHeight;
        public short biPlanes;
        public short biBitCount;
        public int biCompression;
        public int biSizeImage;
        public int biXPelsPerMeter;
        public int biYPelsPerMeter;
        public int biClrUsed;
        public int biClrImportant;
    }

    public MainWindow()
    {
        InitializeComponent();
        // The view model comes from the IoC container; MetroWindow_Closing re-registers the type
        // so a later window gets a new instance instead of this one.
        DataContext = SimpleIoc.Default.GetInstance<TextExtractorViewModel>();
        // Starts in image mode, the same state the image-loading paths set.
        pdfViewer.Visibility = Visibility.Hidden;
        imgUploaded.Visibility = Visibility.Visible;
        lblPDFWarning.Visibility = Visibility.Hidden;

        // The subscription is removed again in MetroWindow_Closing, so a closed window stops
        // reacting to extract requests.
        Messenger.Default.Register<NotificationMessage<bool>>(this, NotificationMessageReceivedWithBool);
    }

    /// <summary>
    /// Handles only the "ExtractTextFromPDFFile" notification; the bool payload is not read, and
    /// every other notification is ignored.
    /// </summary>
    private async void NotificationMessageReceivedWithBool(NotificationMessage<bool> msg)
    {
        if (msg.Notification == "ExtractTextFromPDFFile")
        {
            try
            {
                string extractedText;
                // CurrentPage counts from 1 while ExportAsImage takes a zero-based index, so page
                // 3 in the viewer exports index 2.
                var page = pdfViewer.ExportAsImage(pdfViewer.CurrentPage - 1);
                var desiredImage = new byte[0];
                // If no page image comes back, desiredImage stays an empty array and is still
                // passed to the OCR helpers.
                if (page != null)
                {
                    using (var stream = new MemoryStream())
                    {
                        var encoder = new JpegBitmapEncoder();
                        encoder.Frames.Add(BitmapFrame.Create(page));
                        encoder.Save(stream);

                        desiredImage = stream.ToArray();

                        stream.Close();
                    }
                }

                // The language is fixed to English; only the handwriting flag comes from the UI,
                // and an unset checkbox counts as false.
                var language = OCRSpaceLanguages.eng;
                var handwriting = ckbHandwriting.IsChecked ?? false;

                var ocrServiceHelper = new InternalOCRServiceHelper(
                    language,
                    handwriting,
                    true);
                // The spinner is turned on just around each OCR await so it shows only while a
                // request is pending.
                progressRing.IsActive = true;
                extractedText = await ocrServiceHelper.ExtractTextViaInternalOCRService(desiredImage);
                progressRing.IsActive = false;

                // The Tesseract helper runs only when the first engine returns null or empty text.
                if (string.IsNullOrEmpty(extractedText))
                {
                    var tesseractHelper = new tesseractHelper();
                    progressRing.IsActive = true;
                    extractedText = await tesseractHelper.ExtractText(desiredImage);
                    progressRing.IsActive = false;
                }

                // If both engines return nothing, no log entry is written and no prompt appears,
                // and the text box keeps its previous content.
                if (!string.IsNullOrEmpty(extractedText))
                {
                    txtExtractedText.Text = extractedText;
                    var logModel = new ExtractLog
                    {
                        Succeeded = !string.IsNullOrEmpty(extractedText)
                    };
                    var sqLiteDBHelper = new SQLiteDBHelper();
                    sqLiteDBHelper.AddExtractLog(logModel);
                    //Review Logic - Start
                    if (!string.IsNullOrEmpty(extractedText) && sqLiteDBHelper.ShouldAskForReviewRequest())
                    {
                        // The prompt appears only when ShouldAskForReviewRequest agrees.
                        // feedbackResult becomes true only when the user confirms and the store
                        // launch completes without throwing.
                        var feedbackResult = false;
                        var result = await DialogManager.ShowMessageAsync(this, "Review App",
                            "Thank you for using our app! We hope you're enjoying your experience so far.\n " +
                            "If you have a moment, we'd really appreciate it if you could leave a review in the app store. \n" +
                            "Your feedback is important to us and helps us improve our app for you and other users. \n" +
                            "Thank you in advance for your support!",
                            MessageDialogStyle.AffirmativeAndNegative);

                        if (result == MessageDialogResult.Affirmative)
                        {
                            await Launcher.LaunchUriAsync(new Uri("ms-windows-store://review/?ProductId=YOUR_STORE_PRODUCT_ID"));
                            feedbackResult = true;
                        }

                        var reviewRequest = new ReviewRequestModel
                        {
                            Result = feedbackResult
                        };

                        // The answer is stored in SQLite and then also sent through a second OCR
                        // helper, which is built with handwriting off and its third flag false.
                        sqLiteDBHelper.InsertReviewRequest(reviewRequest);

                        //Review Logic - End
                        await new InternalOCRServiceHelper(OCRSpaceLanguages.eng, false, false).LogReviewAndRateRequestNew(feedbackResult);
                    }
                }
            }
            catch (Exception ex)
            {
                // Clears the spinner, because the exception may come from an await made while it
                // was on.
                progressRing.IsActive = false;
                Utils.ExceptionHandlingUtils.LogException(ex);
                await this.ShowMessageAsync("Error", ex.Message);
            }
        }
    }

    private void DarkModeSwitch_Toggled(object sender, RoutedEventArgs e)
    {
        ChangeThemeBasedOnSelection();
    }

    private void AccentSelector_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        ChangeThemeBasedOnSelection();
    }

    /// <summary>
    /// With no accent selected nothing happens, so toggling dark mode alone changes nothing until
    /// an accent is chosen.
    /// </summary>
    private void ChangeThemeBasedOnSelection()
    {
        var accent = "";
        if (AccentSelector.SelectedItem != null)
        {
            accent = AccentSelector.SelectedItem.ToString();
            // For example, dark mode on with accent "Blue" gives "Dark.Blue", and with it off
            // gives "Light.Blue".
            var themeName = (DarkModeSwitch.IsOn ? "Dark." : "Light.") + accent;
            // The theme is applied to both this window and the application so that other windows
            // match.
            ThemeManager.Current.ChangeTheme(this, themeName);
            ThemeManager.Current.ChangeTheme(Application.Current, themeName);
            // The chosen theme name is written to the SelectedAccent path so it lasts beyond this
            // session.
            File.WriteAllText(SelectedAccent, themeName);
        }
    }

    private void MetroWindow_Closing(object sender, CancelEventArgs e)
    {
        Messenger.Default.Unregister<NotificationMessage<bool>>(this, NotificationMessageReceivedWithBool);
        // Unregistering and registering again drops the current view model instance, so the next
        // GetInstance builds a new one with fresh state.
        SimpleIoc.Default.Unregister<TextExtractorViewModel>();
        SimpleIoc.Default.Register<TextExtractorViewModel>();
    }

    private async void btnOpenFile_Click(object sender, RoutedEventArgs e)
    {
        // The path label is cleared first, so a cancelled or failed open leaves it blank.
        lblFilePath.Content = "";
        // Create OpenFileDialog 
        var dlg = new OpenFileDialog();

        // Set filter for file extension and default file extension 
        dlg.Filter = "All Graphics and PDF Types|*.bmp;*.jpg;*.jpeg;*.png;*.tif;*.tiff;*.pdf";

        // Display OpenFileDialog by calling ShowDialog method 
        var result = dlg.ShowDialog();

        // Get the selected file name and display in a TextBox 
        if (result == true)
        {
            try
            {
                var selectedPath = dlg.FileName;
                var fileInfo = new FileInfo(dlg.FileName);
                lblFilePath.Content = selectedPath;
                // The extension is lower-cased before comparing, so ".PDF" also opens in the PDF
                // viewer; every other allowed type goes to the image control.
                if (fileInfo.Extension.ToLower() == ".pdf")
                {
                    pdfViewer.RenderingEngine = Syncfusion.Windows.PdfViewer.PdfRenderingEngine.Wpf;
                    pdfViewer.Load(dlg.FileName);
                    pdfViewer.Visibility = Visibility.Visible;
                    imgUploaded.Visibility = Visibility.Hidden;
                    lblPDFWarning.Visibility = Visibility.Visible;
                }
                else
                {
                    var bi = new BitmapImage();

                    // BitmapImage.UriSource must be in a BeginInit/EndInit block.
                    bi.BeginInit();
                    bi.UriSource = new Uri(selectedPath);
                    bi.EndInit();

                    imgUploaded.Source = bi;
                    pdfViewer.Visibility = Visibility.Hidden;
                    imgUploaded.Visibility = Visibility.Visible;
                    lblPDFWarning.Visibility = Visibility.Hidden;
                }
            }
            catch (Exception ex)
            {
                Utils.ExceptionHandlingUtils.LogException(ex);
                await this.ShowMessageAsync("Error", ex.Message);
            }
        }
    }

    private void imgUploaded_MouseDown(object sender, MouseButtonEventArgs e)
    {
        // Only BitmapImage sources open the detail window; any other source type gives null and
        // returns early.
        var img = ((Image)sender).Source as BitmapImage;
        if (img == null) return;

        var vm = new ImageDetailViewModel();
        vm.SetVM(img);
        // The detail window is shown modelessly, so the main window stays usable.
        var detailWindow = new ImageDetailWindow();
        detailWindow.DataContext = vm;
        detailWindow.Show();
        detailWindow.Focus();
        detailWindow.Activate();
    }

    private void TextBox_GotFocus(object sender, RoutedEventArgs e)
    {
        var text = (System.Windows.Controls.TextBox)e.Source;
        // Focusing a text box inside a row selects that row, so commands bound to
        // lvSavedTexts.SelectedItem act on the row being edited.
        lvSavedTexts.SelectedItem = text.DataContext;
    }

    private void ToggleSwitch_Toggled(object sender, RoutedEventArgs e)
    {
        // Runs the command bound to btnToggleSwitchChanged, passing this window as the parameter.
        btnToggleSwitchChanged.Command.Execute(this);
    }

    /// <summary>
    /// Gives toggle switches in a row the same row-selection behaviour as text boxes, so the
    /// bookmark command acts on that row.
    /// </summary>
    private void tsBookmark_GotFocus(object sender, RoutedEventArgs e)
    {
        var toggleSwitch = (MahApps.Metro.Controls.ToggleSwitch)e.Source;
        lvSavedTexts.SelectedItem = toggleSwitch.DataContext;
    }

    private async void btnTranslate_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            // The text is URL-encoded so that newlines, spaces and ampersands stay inside the text
            // parameter. The source language is detected automatically and the target is English.
            var url = "https://" + $"translate.google.com/?sl=auto&tl=en&text={HttpUtility.UrlEncode(txtExtractedText.Text)}";
            await Launcher.LaunchUriAsync(new Uri(url));
        }
        catch (Exception exception)
        {
            exception.Message.ToString();
        }
    }

    private async void btnRateMe_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            await Launcher.LaunchUriAsync(new Uri("ms-windows-store://review/?ProductId=YOUR_STORE_PRODUCT_ID"));
        }
        catch (Exception exception)
        {
            exception.Message.ToString();
        }
    }

    private async void btnCopyImageFromClipboard_Click(object sender, RoutedEventArgs e)
    {
        // Clipboard DIB data holds the info header, masks or palette and pixels, but no file
        // header; null means no bitmap in that format is on the clipboard.
        var data = Clipboard.GetData("DeviceIndependentBitmap") as MemoryStream;
        if (data != null)
        {
            try
            {
                var dibBuffer = new byte[data.Length];
                data.Read(dibBuffer, 0, dibBuffer.Length);

                var infoHeader = BinaryStructConverter.FromByteArray<BITMAPINFOHEADER>(dibBuffer);

                // With Pack = 2 this is 14, which matches the file header size on disk.
                var fileHeaderSize = Marshal.SizeOf(typeof(BITMAPFILEHEADER));
                var infoHeaderSize = infoHeader.biSize;
                // Total file size is the file header plus the info header and image bytes as
                // reported by the DIB.
                var fileSize = fileHeaderSize + infoHeader.biSize + infoHeader.biSizeImage;
                // Three colour masks follow a 40-byte header with bitfield compression (3), and a
                // palette of up to 8 bits a pixel with no colour count holds 2^bits colours.
                var masksSize = infoHeader.biSize == 40 && infoHeader.biCompression == 3 ? 12 : 0;
                var colorCount = infoHeader.biClrUsed == 0 && infoHeader.biBitCount <= 8 ? 1 << infoHeader.biBitCount : infoHeader.biClrUsed;

                // Worked offsets: a 32-bit uncompressed DIB with a 40-byte header gives 14 + 40 +
                // 0 + 0 = 54; an 8-bit one with biClrUsed 0 gives 14 + 40 + 256 * 4 = 1078; a
                // 32-bit bitfields one gives 14 + 40 + 12 = 66.
                var fileHeader = BinaryStructConverter.ToByteArray(new BITMAPFILEHEADER
                {
                    bfType = BITMAPFILEHEADER.BM,
                    bfSize = fileSize,
                    bfReserved1 = 0,
                    bfReserved2 = 0,
                    bfOffBits = fileHeaderSize + infoHeaderSize + masksSize + colorCount * 4
                });

                //save as png
                var bitmapStream = new MemoryStream();
                // The file header is written before the DIB bytes, which together make a complete
                // BMP stream in memory.
                bitmapStream.Write(fileHeader, 0, fileHeaderSize);
                bitmapStream.Write(dibBuffer, 0, dibBuffer.Length);
                // Rewinds the stream so Image.FromStream reads it from the file header.
                bitmapStream.Seek(0, SeekOrigin.Begin);

                // Names the file by the current second, so two pastes within the same second
                // produce the same path.
                var filePath =
                    Path.Combine(parentPath, DateTime.Now.ToString("yyyyMMddHHmmss") + ".png");

                // System.Drawing parses the rebuilt BMP and saves it again as PNG; the using block
                // disposes the image after saving.
                using (var img = System.Drawing.Image.FromStream(bitmapStream))
                {
                    img.Save(filePath, ImageFormat.Png);
                }

                // From here on the saved PNG is displayed exactly like a file opened from disk,
                // including the switch to image mode.
                lblFilePath.Content = filePath;
                var bi = new BitmapImage();

                // BitmapImage.UriSource must be in a BeginInit/EndInit block.
                bi.BeginInit();
                bi.UriSource = new Uri(filePath);
                bi.EndInit();

                imgUploaded.Source = bi;
                pdfViewer.Visibility = Visibility.Hidden;
                imgUploaded.Visibility = Visibility.Visible;
                lblPDFWarning.Visibility = Visibility.Hidden;
            }
            catch (Exception exception)
            {
                Utils.ExceptionHandlingUtils.LogException(exception);
                await this.ShowMessageAsync("Eror", exception.Message);
            }
        }
    }

    private void Button_Click(object sender, RoutedEventArgs e)
    {
        // Opens the window registered under the "About Me" name through the MVVM Light utility.
        MVVMLightUtils.DisplayWindows("About Me");
    }
}
