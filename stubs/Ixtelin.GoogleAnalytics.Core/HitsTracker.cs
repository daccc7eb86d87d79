// Stand-in for the payload and sending classes of Ixtelin.GoogleAnalytics.Core (the maker's analytics
// library, not shipped): composes the hit's fields as a URL-encoded body and posts it to the endpoint set
// under appSettings "GoogleAnalyticsEndpoint" in the program's .config (this machine by default).
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Ixtelin.GoogleAnalytics.Core.Parameters;
using Ixtelin.GoogleAnalytics.Core.PayloadData;

namespace Ixtelin.GoogleAnalytics.Core
{
    public enum SendMethod
    {
        Post
    }

    public class SendingHitResult
    {
        public SendingHitResult(bool success, string payloadData, Exception exception)
        {
            Success = success;
            PayloadData = payloadData;
            Exception = exception;
        }

        public bool Success { get; private set; }
        public string PayloadData { get; private set; }
        public Exception Exception { get; private set; }
    }

    public class PayloadDataCompositor
    {
        private readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();

        /// <summary>Adds the fields of a parameter group; a null group or an empty field is left out.</summary>
        public void Add(object parameters)
        {
            var group = parameters as ParametersBase;
            if (group == null) return;
            _fields.AddRange(group.GetFields().Where(f => !string.IsNullOrEmpty(f.Value)));
        }

        public override string ToString()
        {
            return string.Join("&", _fields.Select(f => f.Key + "=" + Uri.EscapeDataString(f.Value)));
        }
    }

    public class HitsTracker
    {
        public const string EndpointSettingName = "GoogleAnalyticsEndpoint";
        private const string DefaultEndpoint = "http://127.0.0.1:8791/collect";

        public List<KeyValuePair<string, string>> HttpHeaders { get; set; }

        public async Task<SendingHitResult> SendHit(SendMethod method, PayloadDataBase payloadData)
        {
            string payload = payloadData.GetPayloadData();
            try
            {
                string endpoint = ConfigurationManager.AppSettings[EndpointSettingName] ?? DefaultEndpoint;
                using (var client = new HttpClient())
                {
                    foreach (var header in HttpHeaders ?? new List<KeyValuePair<string, string>>())
                    {
                        client.DefaultRequestHeaders.TryAddWithoutValidation(header.Key, header.Value);
                    }
                    HttpResponseMessage response = await client.PostAsync(endpoint, new StringContent(payload, Encoding.UTF8, "application/x-www-form-urlencoded"));
                    return new SendingHitResult(response.IsSuccessStatusCode, payload, null);
                }
            }
            catch (Exception ex)
            {
                return new SendingHitResult(false, payload, ex);
            }
        }
    }
}

namespace Ixtelin.GoogleAnalytics.Core.PayloadData
{
    public abstract class PayloadDataBase
    {
        protected PayloadDataBase(GeneralParameters generalParameters, HitParameters hitParameters, UserParameters userParameters)
        {
            GeneralParameters = generalParameters;
            HitParameters = hitParameters;
            UserParameters = userParameters;
        }

        public GeneralParameters GeneralParameters { get; private set; }
        public HitParameters HitParameters { get; private set; }
        public UserParameters UserParameters { get; private set; }

        public string GetPayloadData()
        {
            return ProducePlainPayloadData();
        }

        protected virtual string ProducePlainPayloadData()
        {
            return ProduceDataCompositor().ToString();
        }

        protected virtual PayloadDataCompositor ProduceDataCompositor()
        {
            return InitGenericParameters();
        }

        protected PayloadDataCompositor InitGenericParameters()
        {
            var compositor = new PayloadDataCompositor();
            compositor.Add(GeneralParameters);
            compositor.Add(HitParameters);
            compositor.Add(UserParameters);
            return compositor;
        }
    }
}
