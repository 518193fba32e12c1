// Stand-in for the online OCR service that InternalOCRServiceHelper calls, which cannot be reached from
// here. It does the service's work on loopback: the two extraction routes read the picture with Tesseract,
// the two review routes record the request on the console. No credentials are checked.
// Start: dotnet run --project stubs/OcrService [http://127.0.0.1:5080/]
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Tesseract;

namespace OcrService
{
    /// <summary>
    /// The body that the program's OCRRequest serialises to.
    /// </summary>
    public class OcrRequest
    {
        public string ImageBytes { get; set; }

        public string LanguageCode { get; set; }

        public string Device { get; set; }
    }

    public class OcrServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        public OcrServer(string prefix)
        {
            listener.Prefixes.Add(prefix);
        }

        /// <summary>
        /// Every path served, without its leading slashes, such as "api/LogRateRequestNew?accepted=1".
        /// </summary>
        public List<string> ServedPaths { get; } = new List<string>();

        public void Start()
        {
            listener.Start();
            Task.Run(ServeAsync);
        }

        public void Dispose()
        {
            listener.Close();
        }

        private async Task ServeAsync()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception) when (!listener.IsListening)
                {
                    return;
                }
                Handle(context);
            }
        }

        private void Handle(HttpListenerContext context)
        {
            // The program puts a double slash before api.
            var path = context.Request.RawUrl.TrimStart('/');
            lock (ServedPaths)
            {
                ServedPaths.Add(path);
            }

            var route = context.Request.HttpMethod + " " + path.Split('?')[0];
            try
            {
                if (route == "POST api/ExtractImageViaM" || route == "POST api/ExtractImageViaMR")
                {
                    Extract(context);
                }
                else if (route == "GET api/LogRateRequest" || route == "POST api/LogRateRequestNew")
                {
                    Console.WriteLine($"Review request logged: {path}");
                }
                else
                {
                    context.Response.StatusCode = 404;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"{route} failed: {ex.Message}");
                context.Response.StatusCode = 500;
            }
            finally
            {
                context.Response.Close();
            }
        }

        private static void Extract(HttpListenerContext context)
        {
            OcrRequest request;
            byte[] image;
            try
            {
                using var reader = new StreamReader(context.Request.InputStream);
                request = JsonSerializer.Deserialize<OcrRequest>(reader.ReadToEnd());
                image = Convert.FromBase64String(request.ImageBytes);
            }
            catch (Exception)
            {
                // Not JSON, no ImageBytes, or ImageBytes not in base64.
                context.Response.StatusCode = 400;
                return;
            }

            var body = JsonSerializer.SerializeToUtf8Bytes(new { ExtractedText = Read(image, request.LanguageCode) });
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(body);
        }

        /// <summary>
        /// Reads with the traineddata that the language code names when that file is here, else English.
        /// </summary>
        private static string Read(byte[] image, string languageCode)
        {
            var tessdata = Path.Combine(AppContext.BaseDirectory, "tessdata");
            var language = File.Exists(Path.Combine(tessdata, languageCode + ".traineddata")) ? languageCode : "eng";
            using var engine = new TesseractEngine(tessdata, language, EngineMode.Default);
            using var pix = Pix.LoadFromMemory(image);
            using var page = engine.Process(pix);
            return page.GetText().Trim();
        }
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            var prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:5080/";
            using var server = new OcrServer(prefix);
            server.Start();
            Console.WriteLine($"OCR service stand-in listening on {prefix}; Ctrl+C stops it.");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
