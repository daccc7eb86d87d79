// Stand-in for the maker's licence-server client. The licence server cannot be had, so this
// client refuses every request the way the server answers a refused one: an
// IxtelinLicenseRequestException with HTTP 200, ErrorNumber 0 and a refusing result code
// (no valid licence: 3; key not accepted: -1). It makes no key and grants no licence.
using System;
using System.Net;
using System.Threading.Tasks;

namespace Ixtelin.License
{
    public class LicenseData
    {
        public DateTime RegisterTime { get; set; }
        public DateTime ExpireTime { get; set; }
    }

    public class LicenseResult
    {
        public LicenseData Data { get; set; }

        /// <summary>
        /// Server time of the answer.
        /// </summary>
        public DateTime Time { get; set; }
    }

    public class IxtelinLicenseRequestException : Exception
    {
        public IxtelinLicenseRequestException(HttpStatusCode httpStatusCode, int errorNumber, int resultCode, string errorCode, string message)
            : base(message)
        {
            HttpStatusCode = httpStatusCode;
            ErrorNumber = errorNumber;
            ResultCode = resultCode;
            ErrorCode = errorCode;
        }

        public HttpStatusCode HttpStatusCode { get; private set; }
        public int ErrorNumber { get; private set; }
        public int ResultCode { get; private set; }
        public string ErrorCode { get; private set; }
    }

    public class IxtelinLicenseClient
    {
        public const int ResultCodeNoLicense = 3;
        public const int ResultCodeKeyRefused = -1;

        public string ServerUrl { get; set; }
        public string AppID { get; set; }
        public string ServiceCode { get; set; }
        public string UserUUID { get; set; }
        public string UserToken { get; set; }
        public string APIVersion { get; set; }

        public Task<LicenseResult> GetCurrentLicenseAsync()
        {
            return Refuse(ResultCodeNoLicense, "No valid licence for this user.");
        }

        public Task<LicenseResult> RegisterAsync(string key)
        {
            return Refuse(ResultCodeKeyRefused, "Key not accepted.");
        }

        private Task<LicenseResult> Refuse(int resultCode, string message)
        {
            var source = new TaskCompletionSource<LicenseResult>();
            source.SetException(new IxtelinLicenseRequestException(HttpStatusCode.OK, 0, resultCode, string.Empty,
                string.Format("{0} (licence stand-in for {1})", message, ServerUrl)));
            return source.Task;
        }
    }
}
