/*
 * Loads a picture from a file and writes it as JPEG at a chosen quality, which starts at 90, to a
 * file or to an in-memory stream. Resize and Quality return the same instance, so calls chain with
 * Save or ToStream last, and both of those encode through Encode.
 */
namespace TextExtractor.Utils
{
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// Resizes a picture file and writes it as JPEG at the chosen quality.
    /// </summary>
    public class ImageResizing : IImageResizing
    {
        private Image image;
        private long quality = 90;

        public ImageResizing(string path)
        {
            image = Image.FromFile(path);
        }

        public ImageResizing Resize(int width, int height)
        {
            // new Bitmap stretches the picture to exactly the given size without keeping its
            // aspect ratio. The old image is disposed only after it has been copied.
            var resized = new Bitmap(image, width, height);
            image.Dispose();
            image = resized;
            return this;
        }

        public ImageResizing Quality(int quality)
        {
            this.quality = quality;
            return this;
        }

        public void Save(string path, bool dispose)
        {
            using (var stream = File.Create(path))
            {
                Encode(stream);
            }
            if (dispose)
            {
                image.Dispose();
            }
        }

        public MemoryStream ToStream()
        {
            var stream = new MemoryStream();
            Encode(stream);
            // The stream is rewound so that the caller reads the JPEG from its first byte.
            stream.Position = 0;
            return stream;
        }

        private void Encode(Stream stream)
        {
            var jpeg = ImageCodecInfo.GetImageEncoders().First(codec => codec.FormatID == ImageFormat.Jpeg.Guid);
            using (var parameters = new EncoderParameters(1))
            {
                parameters.Param[0] = new EncoderParameter(Encoder.Quality, quality);
                image.Save(stream, jpeg, parameters);
            }
        }
    }
}
