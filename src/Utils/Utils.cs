using System.Collections.Generic;
using System;
using System.IO;
using System.Threading.Tasks;


using static TextExtractor.Utils.PathCollections;
using TextExtractor.Models;
using RestSharp;
using System.Reflection;

using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using GalaSoft.MvvmLight.Messaging;

using System.Windows;
using System.Windows.Media.Imaging;
using System.Linq;
using System.Runtime.InteropServices;
using ClosedXML.Excel;

namespace TextExtractor.Utils;

public class MVVMLightUtils
{
    //from
    //https://www.youtube.com/watch?v=DRt_6vLaBb0
    public static async Task DisplayMessage(MetroWindow window, string messageString, bool warningWithBlackgroundColor = false)
    {
        // With the flag set the dialog uses the inverted colour scheme; otherwise library default
        // settings apply.
        if (warningWithBlackgroundColor == true)
        {
            MetroDialogSettings mds = new();
            //use dark mode, means black background, white words
            mds.ColorScheme = MetroDialogColorScheme.Inverted;
            await DialogManager.ShowMessageAsync(window, "", messageString, MessageDialogStyle.Affirmative, mds);
        }
        else
        {
            await DialogManager.ShowMessageAsync(window, "", messageString, MessageDialogStyle.Affirmative, null);
        }
    }

    /// <summary>
    /// Being async void, the caller cannot await this; the answer reaches the caller only through
    /// the callback's Execute with true for Affirmative and false otherwise.
    /// </summary>
    public static async void DisplayMessageWithActionRequired(MetroWindow window, string messageString, NotificationMessageAction<bool> msg)
    {
        var result = await DialogManager.ShowMessageAsync(window, "Continue?", messageString, MessageDialogStyle.AffirmativeAndNegative, null);
        if (result == MessageDialogResult.Affirmative)
        {
            msg.Execute(true);
        }
        else
        {
            msg.Execute(false);
        }
    }

    public static void DisplayWindows(string toOpenWindowTitle)
    {
        // An already open window with the same title is reused, so each title is shown at most
        // once.
        Window window = Application.Current.Windows.OfType<Window>().FirstOrDefault(s => s.Title == toOpenWindowTitle);
        if (window == null)
        {
            // Only these two titles can create a window; any other unmatched title leaves window
            // null and the next line throws.
            switch (toOpenWindowTitle)
            {
                case "About Me":
                    window = new AboutMeWindow();
                    break;
                case "Image Detail":
                    window = new ImageDetailWindow();
                    break;
            }
        }

        // Every window but About Me is maximised, including a reused one that the user had
        // restored.
        if(window.WindowState != WindowState.Maximized && toOpenWindowTitle != "About Me")
        {
            window.WindowState = WindowState.Maximized;
        }

        window.Show();
        window.Focus();
        window.Activate();
    }

    //from
    //https://mahapps.com/docs/themes/thememanager
    public static List<String> GetAvailableAccents()
    {
        return new List<string>
        {
            "Red",
            "Green" ,
            "Blue" ,
            "Purple" ,
            "Orange",
            "Lime" ,
            "Emerald" ,
            "Teal" ,
            "Cyan" ,
            "Cobalt" ,
            "Indigo" ,
            "Violet" ,
            "Pink" ,
            "Magenta" ,
            "Crimson" ,
            "Amber" ,
            "Yellow" ,
            "Brown" ,
            "Olive" ,
            "Steel" ,
            "Mauve" ,
            "Taupe" ,
            "Sienna"
        };
    }

    //return AccentColorName like "Crimson" or "AccentToggle"
    //be sure your accent name are defined in App.xaml
    //be sure you AccentNameString combined with Mode name are stored in "SelectedAccent.txt" file
    //otherwise you will find no saved AccentColor returned, and UI will locate to default AccentName "Sienna"
    public static string GetSavedAccent()
    {
        // Empty is returned when the file is missing, empty or malformed, so callers must supply
        // their own default accent.
        string AccentColorName = "";
        if (File.Exists(PathCollections.SelectedAccent))
        {
            string content = File.ReadAllText(PathCollections.SelectedAccent);
            if (!string.IsNullOrEmpty(content))
            {

                // The file is expected to hold two parts separated by one dot, the second being
                // the accent name; any other count of dots yields an empty name.
                List<string> contentList = content.Split('.').ToList();
                if (contentList != null && contentList.Count == 2)
                {
                    AccentColorName = contentList[1];
                }
            }
        }
        return AccentColorName;
    }

    //return both AccentName and mode string together
    //be sure you AccentNameString combined with Mode name are stored in "SelectedAccent.txt" file
    //otherwise you will find no saved AccentColor returned, and UI will locate to default AccentName "Sienna"
    public static string GetSavedAccentWithDarkOrLightMode()
    {
        // Returns the raw file text, mode and accent together, unparsed; empty when the file does
        // not exist.
        string result = "";
        if (File.Exists(PathCollections.SelectedAccent))
        {
            result = File.ReadAllText(PathCollections.SelectedAccent);
        }
        return result;
    }
}

public class PathCollections
{
    public static string parentPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
    public static string SelectedAccent = Path.Combine(parentPath, "SelectedAccent.txt");
    public static string SelectedLanguage = Path.Combine(parentPath, "Language.txt");
    /// <summary>
    /// Resolved from the entry assembly, so files here sit next to the executable, while the
    /// settings files live under My Documents.
    /// </summary>
    public static string AppRoot = Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location);
    public static string logoPath = Path.Combine(AppRoot, "Logo.png");
    public static string DBPath = Path.Combine(parentPath, "TextExtractor.db");
    public static string LogPath = Path.Combine(parentPath, "TextExtractorLog.txt");
}

public class ExceptionHandlingUtils
{
    public static void LogException(Exception ex)
    {
        File.AppendAllText(PathCollections.LogPath, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {ex}{Environment.NewLine}");
    }
}

public class ExcelUtils
{
    /// <summary>
    /// Writes one header row with the property names, then one row per item with only those
    /// properties, in the order given.
    /// </summary>
    public static void ExportToExcelWithPropertiesSpecified<T>(List<T> list, string sheetName, string fileName, List<string> propertiesToInclude)
    {
        using (var workbook = new XLWorkbook())
        {
            var sheet = workbook.Worksheets.Add(sheetName);
            for (int column = 0; column < propertiesToInclude.Count; column++)
            {
                sheet.Cell(1, column + 1).Value = propertiesToInclude[column];
                var property = typeof(T).GetProperty(propertiesToInclude[column]);
                for (int row = 0; row < list.Count; row++)
                {
                    sheet.Cell(row + 2, column + 1).Value = XLCellValue.FromObject(property.GetValue(list[row]));
                }
            }
            workbook.SaveAs(fileName);
        }
    }
}

/// <summary>
/// Copies a struct to and from its unmanaged byte layout, such as the bitmap headers of a
/// clipboard DIB.
/// </summary>
public class BinaryStructConverter
{
    public static T FromByteArray<T>(byte[] bytes) where T : struct
    {
        GCHandle handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
        try
        {
            return Marshal.PtrToStructure<T>(handle.AddrOfPinnedObject());
        }
        finally
        {
            handle.Free();
        }
    }

    public static byte[] ToByteArray<T>(T value) where T : struct
    {
        byte[] bytes = new byte[Marshal.SizeOf<T>()];
        GCHandle handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
        try
        {
            Marshal.StructureToPtr(value, handle.AddrOfPinnedObject(), false);
        }
        finally
        {
            handle.Free();
        }
        return bytes;
    }
}

public class TextExtractorUtils
{
    /// <summary>
    /// Fixed in code, not read from the assembly.
    /// </summary>
    public static string versionNumber = "1.0.9.0";

    //from
    //https://stackoverflow.com/questions/1067586/how-can-i-resize-a-bitmapimage-in-wpf
    public static byte[] ResizeImage(string OriginalFile, int NewWidth, int MaxHeight)
    {
        try
        {
            System.Drawing.Image FullsizeImage = System.Drawing.Image.FromFile(OriginalFile);

            //due to the picture shake upside down in some cases in TextSharp
            //please refer the link below to get more tips
            //https://stackoverflow.com/questions/6222053/why-does-image-getthumbnailimage-cause-my-image-to-be-rotated
            FullsizeImage.RotateFlip(System.Drawing.RotateFlipType.Rotate180FlipNone);
            // Two 180 degree turns cancel out, leaving pixels unchanged but dropping the stored
            // orientation so the thumbnail is not rotated.
            FullsizeImage.RotateFlip(System.Drawing.RotateFlipType.Rotate180FlipNone);

            // Never upscales: a narrower image keeps its own width.
            if (FullsizeImage.Width <= NewWidth)
            {
                NewWidth = FullsizeImage.Width;
            }

            // Height scales with the width ratio, e.g. 2000x1000 at width 500 gives 250; if that
            // exceeds MaxHeight the width is scaled from MaxHeight instead.
            int NewHeight = FullsizeImage.Height * NewWidth / FullsizeImage.Width;
            if (NewHeight > MaxHeight)
            {
                // Resize with height instead
                NewWidth = FullsizeImage.Width * MaxHeight / FullsizeImage.Height;
                NewHeight = MaxHeight;
            }

            using System.Drawing.Image NewImage = FullsizeImage.GetThumbnailImage(NewWidth, NewHeight, null, IntPtr.Zero);

            // Clear handle to original file so that we can overwrite it if necessary
            FullsizeImage.Dispose();

            //get bytes to insert into databased with blob
            MemoryStream ms = new MemoryStream();
            NewImage.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);

            byte[] bmpBytes = ms.ToArray();
            ms.Close();
            return bmpBytes;
        }
        catch (Exception ex)
        {
            ExceptionHandlingUtils.LogException(ex);
            // On any failure an empty array is returned rather than null, so callers must check
            // the length.
            return new byte[] { };
        }
    }

    public static byte[] ResizeImageByRatio(string OriginalFile, double resizeRatio)
    {
        try
        {
            var fullsizeImage = System.Drawing.Image.FromFile(OriginalFile);

            //due to the picture shake upside down in some cases in TextSharp
            //please refer the link below to get more tips
            //https://stackoverflow.com/questions/6222053/why-does-image-getthumbnailimage-cause-my-image-to-be-rotated
            fullsizeImage.RotateFlip(System.Drawing.RotateFlipType.Rotate180FlipNone);
            fullsizeImage.RotateFlip(System.Drawing.RotateFlipType.Rotate180FlipNone);

            // Both sides scale by the same ratio with rounding, e.g. 1001x600 at 0.5 gives
            // 501x300.
            using var resizedImage = fullsizeImage.GetThumbnailImage((int)Math.Round(fullsizeImage.Width * resizeRatio), (int)Math.Round(fullsizeImage.Height * resizeRatio), null, nint.Zero);

            // Clear handle to original file so that we can overwrite it if necessary
            fullsizeImage.Dispose();

            //get bytes to insert into databased with blob
            MemoryStream ms = new MemoryStream();
            resizedImage.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);

            byte[] bmpBytes = ms.ToArray();
            ms.Close();
            return bmpBytes;
        }
        catch (Exception ex)
        {
            ExceptionHandlingUtils.LogException(ex);
            return new byte[] { };
        }
    }

    public static byte[] GetBytesFromBitmapSource(BitmapSource bitmapSource)
    {
        byte[] bytes = null;
        try
        {
            using (MemoryStream stream = new MemoryStream())
            {
                BmpBitmapEncoder encoder = new BmpBitmapEncoder();
                // Encoded as BMP, which is uncompressed and so larger than the JPEG produced by
                // the resize methods.
                encoder.Frames.Add(BitmapFrame.Create(bitmapSource));
                encoder.Save(stream);
                bytes = stream.ToArray();
            }
        }
        catch (Exception ex)
        {
            ExceptionHandlingUtils.LogException(ex);

        }
        // Null is returned on failure.
        return bytes;
    }

    public static byte[] ImageToByte(BitmapImage imageSource)
    {
        Stream stream = imageSource.StreamSource;
        byte[] buf = null;
        try
        {
            // Reads the whole stream from its start and leaves it open for the image; null when
            // there is no stream.
            if (stream != null && stream.Length > 0)
            {
                stream.Position = 0;
                using (BinaryReader br = new BinaryReader(stream, System.Text.Encoding.UTF8, true))
                {
                    buf = br.ReadBytes((int)stream.Length);
                }
            }
        }
        catch (Exception ex)
        {
            ExceptionHandlingUtils.LogException(ex);
        }
        return buf;
    }

    public static BitmapImage ToImage(byte[] array)
    {
        BitmapImage image = new BitmapImage();
        try
        {
            using (MemoryStream ms = new MemoryStream(array))
            {
                image = new BitmapImage();
                image.BeginInit();
                // OnLoad decodes everything during EndInit, which lets the stream be disposed
                // straight after without breaking the image.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = ms;
                image.EndInit();
            }
        }
        catch (Exception ex)
        {
            // On failure a blank, uninitialised image is returned rather than null.
            ExceptionHandlingUtils.LogException(ex);
        }
        return image;
    }

}
