/*
 * Tests the local Tesseract reader and the online OCR client against an OcrServer on loopback.
 * Each online test points the static InternalOCRServiceHelper.ServiceUrl at a free port and starts
 * a server there. It then checks both the text returned and the path the client asked for, and
 * using disposes the server at the end. The picture data/words.png is read once for the class.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using OCRSpaceHelper;
using OcrService;
using Xunit;

namespace TextExtractor.Tests
{
    public class OcrTests : TempSettings
    {
        private static readonly byte[] Words = File.ReadAllBytes(Path.Combine("data", "words.png"));

        /// <summary>
        /// Binding port 0 makes the OS pick an unused port, and the probe is stopped so that the
        /// port can be bound again. The address has no trailing slash, so StartService adds one,
        /// because HttpListener prefixes must end in '/'.
        /// </summary>
        private static string FreeLoopbackAddress()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return $"http://127.0.0.1:{port}";
        }

        private static OcrServer StartService()
        {
            InternalOCRServiceHelper.ServiceUrl = FreeLoopbackAddress();
            var server = new OcrServer(InternalOCRServiceHelper.ServiceUrl + "/");
            server.Start();
            return server;
        }

        [Fact]
        public async Task LocalOcrReadsTheWordsOfAPicture()
        {
            Assert.Equal("Invoice Total Paid", await new tesseractHelper().ExtractText(Words));
        }

        [Fact]
        public async Task LocalOcrGivesAnEmptyStringForEmptyBytes()
        {
            Assert.Equal("", await new tesseractHelper().ExtractText(new byte[0]));
        }

        [Fact]
        public async Task OnlineOcrReadsTheWordsOnTheFastRoute()
        {
            using var server = StartService();

            var text = await new InternalOCRServiceHelper(OCRSpaceLanguages.eng, false, false).ExtractTextViaInternalOCRService(Words);

            Assert.Equal("Invoice Total Paid", text);
            Assert.Equal(new[] { "api/ExtractImageViaM" }, server.ServedPaths);
        }

        [Fact]
        public async Task HandwritingTakesTheMultiRecognitionRoute()
        {
            using var server = StartService();

            var text = await new InternalOCRServiceHelper(OCRSpaceLanguages.eng, true, false).ExtractTextViaInternalOCRService(Words);

            Assert.Equal("Invoice Total Paid", text);
            Assert.Equal(new[] { "api/ExtractImageViaMR" }, server.ServedPaths);
        }

        [Fact]
        public async Task OnlineOcrGivesAnEmptyStringWhenNothingListens()
        {
            // Nothing is started on this fresh port, so the connection fails, and the client is
            // expected to return an empty string instead of throwing.
            InternalOCRServiceHelper.ServiceUrl = FreeLoopbackAddress();

            Assert.Equal("", await new InternalOCRServiceHelper(OCRSpaceLanguages.eng, false, false).ExtractTextViaInternalOCRService(Words));
        }

        [Fact]
        public async Task AcceptedReviewRequestReachesTheService()
        {
            using var server = StartService();

            Assert.True(await new InternalOCRServiceHelper(OCRSpaceLanguages.eng, false, false).LogReviewAndRateRequestNew(true));
            Assert.Equal(new[] { "api/LogRateRequestNew?accepted=1" }, server.ServedPaths);
        }
    }
}
