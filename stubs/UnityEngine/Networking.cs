// Stand-in for Unity's UnityEngine.Networking web requests, run on HttpClient.
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UploadHandlerRaw
    {
        internal readonly byte[] data;
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public class DownloadHandlerBuffer
    {
        public byte[] data { get; internal set; }
    }

    // Asked with the server certificate's bytes for https; its answer replaces the default check.
    public class CertificateHandler
    {
        protected virtual bool ValidateCertificate(byte[] certificateData) { return false; }
        internal bool Validate(byte[] certificateData) { return ValidateCertificate(certificateData); }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest
    {
        public enum Result { Success, ConnectionError, ProtocolError }

        public string url, method;
        public UploadHandlerRaw uploadHandler;
        public DownloadHandlerBuffer downloadHandler;
        public CertificateHandler certificateHandler;
        public Result result { get; private set; }
        public string error { get; private set; }

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            return new UnityWebRequestAsyncOperation { task = Send() };
        }

        async Task Send()
        {
            HttpClientHandler handler = new HttpClientHandler();
            if (certificateHandler != null)
            {
                handler.ServerCertificateCustomValidationCallback = (message, certificate, chain, errors) => certificateHandler.Validate(certificate.GetRawCertData());
            }
            using HttpClient client = new HttpClient(handler);
            HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(method), url);
            if (uploadHandler != null) request.Content = new ByteArrayContent(uploadHandler.data);
            try
            {
                HttpResponseMessage response = await client.SendAsync(request);
                byte[] data = await response.Content.ReadAsByteArrayAsync();
                if (downloadHandler != null) downloadHandler.data = data;
                result = response.IsSuccessStatusCode ? Result.Success : Result.ProtocolError;
                if (!response.IsSuccessStatusCode) error = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (HttpRequestException e)
            {
                result = Result.ConnectionError;
                error = e.Message;
            }
        }
    }
}
