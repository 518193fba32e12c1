/*
 * Checks that BinaryStructConverter turns bitmap header structs into bytes and back in their
 * on-disk layout. A file header packed on 2 bytes gives 14 bytes with each field at its fixed
 * offset, and the start of an info header is read back from the front of a byte array.
 */
using System;
using System.Runtime.InteropServices;
using TextExtractor.Utils;
using Xunit;

namespace TextExtractor.Tests
{
    public class BitmapHeaderTests
    {
        // The layouts of MainWindow's clipboard headers.
        [StructLayout(LayoutKind.Sequential, Pack = 2)]
        private struct FileHeader
        {
            public short bfType;
            public int bfSize;
            public short bfReserved1;
            public short bfReserved2;
            public int bfOffBits;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct InfoHeaderStart
        {
            public int biSize;
            public int biWidth;
            public int biHeight;
        }

        [Fact]
        public void HeadersKeepTheirOnDiskLayout()
        {
            // 0x4d42 written little-endian gives the bytes 'B' and 'M'. With Pack = 2 the fields
            // sit at offsets 0, 2, 6, 8 and 10, which makes 14 bytes, where default packing would
            // pad the header to 16.
            var bytes = BinaryStructConverter.ToByteArray(new FileHeader { bfType = 0x4d42, bfSize = 30054, bfOffBits = 54 });

            Assert.Equal(14, bytes.Length);
            Assert.Equal("BM", System.Text.Encoding.ASCII.GetString(bytes, 0, 2));
            Assert.Equal(30054, BitConverter.ToInt32(bytes, 2));
            Assert.Equal(54, BitConverter.ToInt32(bytes, 10));

            // A DIB starts with its info header, followed by the pixels.
            var dib = new byte[100];
            BitConverter.GetBytes(40).CopyTo(dib, 0);
            BitConverter.GetBytes(120).CopyTo(dib, 4);
            BitConverter.GetBytes(-80).CopyTo(dib, 8);
            var info = BinaryStructConverter.FromByteArray<InfoHeaderStart>(dib);
            Assert.Equal((40, 120, -80), (info.biSize, info.biWidth, info.biHeight));
        }
    }
}
