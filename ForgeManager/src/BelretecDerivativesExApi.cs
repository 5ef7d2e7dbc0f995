using Autodesk.Forge;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Text;

namespace ForgeManager
{
    /// <summary>
    /// The derivative service's calls that the SDK's DerivativesApi lacks: the job registration
    /// and the download of a derivative.
    /// </summary>
    public class BelretecDerivativesExApi : DerivativesApi
    {
        public BelretecDerivativesExApi(string basePath) : base(basePath)
        {
        }

        /// <summary>
        /// Registers the translation job; the parameters go as their JSON.
        /// </summary>
        public void CreateNewRegistration(RegisterParameters parameters)
        {
            byte[] body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(parameters));
            Configuration.ApiClient.CallApi("derivativeservice/v2/registration", "POST", body, "application/json");
        }

        public void DeleteRegistration(string design)
        {
            Configuration.ApiClient.CallApi("derivativeservice/v2/registration/" + Uri.EscapeDataString(design), "DELETE");
        }

        /// <summary>
        /// Writes the derivative to filePath. A failed request throws ApiException.
        /// </summary>
        public bool DownloadDerivativeManifest(string urn, string derivativeUrn, string filePath)
        {
            string path = "modelderivative/v2/designdata/" + Uri.EscapeDataString(urn) + "/manifest/" + Uri.EscapeDataString(derivativeUrn);
            File.WriteAllBytes(filePath, Configuration.ApiClient.CallApi(path, "GET"));
            return true;
        }
    }
}
