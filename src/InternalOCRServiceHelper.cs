/*
 * Sends images to an HTTP OCR service and logs rate-request prompts. The extraction method chooses
 * an endpoint from the handwriting and PDF flags. It Base64-encodes the image bytes into an
 * OCRRequest that is posted as a JSON body, then reads ExtractedText from the JSON reply. The two
 * logging methods call their own endpoints without a body. Every method catches all exceptions and
 * returns its starting value, an empty string or false, instead of throwing.
 */
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Threading.Tasks;

namespace TextExtractor
{
    /// <summary>
    /// Newtonsoft serializes these properties under their own names as the JSON keys of the request
    /// body.
    /// </summary>
    public class OCRRequest
    {
        public string ImageBytes { get; set; }

        public string LanguageCode { get; set; }

        public string Device { get; set; }
    }

    public class InternalOCRServiceHelper
    {
        /// <summary>
        /// The service's base address, from OCR_SERVICE_URL when that is set.
        /// </summary>
        public static string ServiceUrl = Environment.GetEnvironmentVariable("OCR_SERVICE_URL") ?? "https://ocrservice.example";

        public OCRSpaceHelper.OCRSpaceLanguages Language { get; set; } = OCRSpaceHelper.OCRSpaceLanguages.eng; //default language

        public bool IsHandwriting;

        public bool IsPDF;

        /// <summary>
        /// This is the only constructor, so the property's eng initializer is always replaced by
        /// the argument.
        /// </summary>
        public InternalOCRServiceHelper(OCRSpaceHelper.OCRSpaceLanguages Language, bool IsHandwriting, bool IsPDF)
        {
            this.Language = Language;

            this.IsHandwriting = IsHandwriting;

            this.IsPDF = IsPDF;
        }


        public async Task<string> ExtractTextViaInternalOCRService(byte[] imageBytes)
        {
            string extractedText = "";
            try
            {
                RestClient client;

                // Either flag selects multi-recognition; for example, IsHandwriting false and
                // IsPDF true posts to ExtractImageViaMR.
                if(this.IsHandwriting || this.IsPDF)
                {
                    //use multi-recognition
                    client = new RestClient(ServiceUrl + "//api/ExtractImageViaMR");
                }
                else
                {
                    //use fast-recognition
                    client = new RestClient(ServiceUrl + "//api/ExtractImageViaM");
                }
              
                client.Timeout = -1;

                var request = new RestRequest(Method.POST);
                request.AddHeader("Authorization", "Basic <BASIC_AUTH_CREDENTIALS>");
                request.AddHeader("Content-Type", "application/json");

                // Base64 grows the payload by about a third: 3000 image bytes become a
                // 4000-character string.
                string base64ImageString = Convert.ToBase64String(imageBytes);

                var ocrRequest = new OCRRequest()
                {
                    ImageBytes = base64ImageString,
                    LanguageCode = this.Language.ToString(),
                    Device = "Windows"
                };

                string jsonContent = JsonConvert.SerializeObject(ocrRequest);

                request.AddParameter("application/json", jsonContent, ParameterType.RequestBody);

                //call api service
                IRestResponse response = await client.ExecuteAsync(request);

                var result = response.Content;

                // Content that is empty deserializes to null, which the check below handles;
                // content that is not valid JSON throws and ends in the catch.
                var extractedResult = JsonConvert.DeserializeObject<ExtractResultModel>(result);

                // A null result or an empty ExtractedText leaves the empty-string default in
                // place.
                if(extractedResult != null && !string.IsNullOrEmpty(extractedResult.ExtractedText))
                {
                    extractedText = extractedResult.ExtractedText;
                }

            }
            catch (Exception ex)
            {
                // The exception is only read into a local, so callers cannot tell a failed call
                // from an image that yielded no text.
                string error = ex.Message;
            }

            return extractedText;
        }

        /// <summary>
        /// Sends a GET with no body and sets logged to true once ExecuteAsync returns; the response
        /// status is not checked.
        /// </summary>
        public async Task<bool> LogReviewAndRateRequest()
        {
            bool logged = false;

            try
            {
                var client = new RestClient(ServiceUrl + "//api/LogRateRequest");
                client.Timeout = -1;

                var request = new RestRequest(Method.GET);
                request.AddHeader("Authorization", "Basic <BASIC_AUTH_CREDENTIALS>");
                request.AddHeader("Content-Type", "application/json");

                await client.ExecuteAsync(request);

                logged = true;
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return logged;
        }

        public async Task<bool> LogReviewAndRateRequestNew(bool accepted)
        {
            bool logged = false;

            try
            {
                // The flag goes into the query string as a digit; for example, true gives
                // "?accepted=1".
                int acceptedNum = accepted ? 1 : 0;

                string url = ServiceUrl + "//api/LogRateRequestNew?accepted=" + acceptedNum.ToString();

                var client = new RestClient(url);
                client.Timeout = -1;

                // The POST carries only the query-string flag and has no request body.
                var request = new RestRequest(Method.POST);
                request.AddHeader("Authorization", "Basic <BASIC_AUTH_CREDENTIALS>");
                request.AddHeader("Content-Type", "application/json");

                await client.ExecuteAsync(request);

                logged = true;
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }

            return logged;
        }
    }
}
