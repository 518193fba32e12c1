// Stand-in for Syncfusion's WPF PDF viewer (not served by any registry): Docnet.Core renders the pages, the
// control shows the first one, and ExportAsImage hands a page over as a picture on white paper.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Docnet.Core;
using Docnet.Core.Models;

namespace Syncfusion.Windows.PdfViewer
{
    public enum PdfRenderingEngine
    {
        Wpf
    }

    public class PdfViewerControl : ContentControl
    {
        private readonly Image pageImage = new Image();
        private string filePath;

        public PdfViewerControl()
        {
            Content = new ScrollViewer { Content = pageImage };
        }

        public PdfRenderingEngine RenderingEngine { get; set; }

        public int CurrentPage { get; private set; }

        public void Load(string path)
        {
            filePath = path;
            CurrentPage = 1;
            pageImage.Source = ExportAsImage(0);
        }

        public BitmapSource ExportAsImage(int pageIndex)
        {
            using var reader = DocLib.Instance.GetDocReader(filePath, new PageDimensions(2.0));
            using var page = reader.GetPageReader(pageIndex);
            var width = page.GetPageWidth();
            var height = page.GetPageHeight();
            // Docnet leaves the paper transparent, so the page is drawn over white.
            var rendered = BitmapSource.Create(width, height, 96, 96, PixelFormats.Bgra32, null, page.GetImage(), width * 4);
            var bounds = new Rect(0, 0, width, height);
            var visual = new DrawingVisual();
            using (var context = visual.RenderOpen())
            {
                context.DrawRectangle(Brushes.White, null, bounds);
                context.DrawImage(rendered, bounds);
            }

            var result = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            result.Render(visual);
            return result;
        }
    }
}
