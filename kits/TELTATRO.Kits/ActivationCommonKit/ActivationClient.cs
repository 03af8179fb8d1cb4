using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using TELTATRO.AppKit;

namespace TELTATRO.ActivationCommonKit
{
    /// <summary>
    /// Talks to the activation service: each request is a JSON ActivationRequest posted to
    /// "{servicePath}/ActivateProduct", and the answer is a JSON AppActivation.
    /// </summary>
    public class ActivationClient : IDisposable
    {
        readonly HttpClient mClient;

        /// <param name="servicePath">The service's address, such as "http://host:port/".</param>
        /// <param name="proxy">The proxy to go through, or null to reach the service directly.</param>
        public ActivationClient(string servicePath, WebProxy proxy)
        {
            mClient = HttpClientFactory.Shared.CreateClient(servicePath.TrimEnd('/') + "/", proxy);
        }

        /// <summary>
        /// Asks the service to activate the key. A service that cannot be reached, or that answers
        /// with an HTTP error or no readable answer, fails the task.
        /// </summary>
        public async Task<AppActivation> ActivateProduct(string licenseKey, string productCode, UpdateVersion version,
            string fingerprint, string machineName, string domain, string email, string firstName, string lastName,
            string ipAddress, int requestVersion)
        {
            var request = new ActivationRequest
            {
                LicenseKey = licenseKey,
                ProductCode = productCode,
                Version = version.ToString(),
                MachineFingerprint = fingerprint,
                MachineName = machineName,
                Domain = domain,
                Email = email,
                FirstName = firstName,
                LastName = lastName,
                IpAddress = ipAddress,
                RequestVersion = requestVersion
            };

            using (HttpResponseMessage response = await mClient.PostAsJsonAsync("ActivateProduct", request).ConfigureAwait(false))
            {
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadFromJsonAsync<AppActivation>().ConfigureAwait(false)
                    ?? throw new HttpRequestException("The activation service sent no answer.");
            }
        }

        public void Dispose()
        {
            mClient.Dispose();
        }
    }
}
