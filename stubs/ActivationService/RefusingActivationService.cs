// STAND-IN: this is not the vendor's activation service. It is a small HTTP service on 127.0.0.1
// that reads each activation request in the form ActivationClient sends it and refuses it, as a
// licence service that does not know the key would. It never activates anything.
using System;
using System.Net;
using System.Text.Json;
using System.Threading.Tasks;
using TELTATRO.ActivationCommonKit;

namespace TELTATRO.Stubs.ActivationService
{
    /// <summary>
    /// Answers POST /ActivateProduct with ActivationCodeInvalid for every well-formed request, and
    /// with 400 Bad Request for anything else.
    /// </summary>
    public sealed class RefusingActivationService : IDisposable
    {
        readonly HttpListener mListener = new HttpListener();

        public RefusingActivationService(int port)
        {
            mListener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
            mListener.Start();
            Task.Run(Serve);
        }

        async Task Serve()
        {
            while (mListener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await mListener.GetContextAsync();
                }
                catch (Exception ex) when (ex is HttpListenerException || ex is ObjectDisposedException)
                {
                    return;
                }

                using (HttpListenerResponse response = context.Response)
                {
                    ActivationRequest request = ReadRequest(context.Request);
                    if (request == null)
                    {
                        response.StatusCode = (int)HttpStatusCode.BadRequest;
                        continue;
                    }

                    Console.WriteLine("Refused activation of product {0} for machine {1}", request.ProductCode, request.MachineFingerprint);
                    response.ContentType = "application/json";
                    await JsonSerializer.SerializeAsync(response.OutputStream,
                        new AppActivation { Status = ActivationStatusCode.ActivationCodeInvalid }, JsonSerializerOptions.Web);
                }
            }
        }

        static ActivationRequest ReadRequest(HttpListenerRequest request)
        {
            if (request.HttpMethod != "POST" || request.Url.AbsolutePath != "/ActivateProduct")
            {
                return null;
            }

            try
            {
                ActivationRequest body = JsonSerializer.Deserialize<ActivationRequest>(request.InputStream, JsonSerializerOptions.Web);
                return body != null && !string.IsNullOrEmpty(body.ProductCode) && body.RequestVersion > 0 ? body : null;
            }
            catch (JsonException)
            {
                return null;
            }
        }

        public void Dispose()
        {
            mListener.Close();
        }
    }
}
