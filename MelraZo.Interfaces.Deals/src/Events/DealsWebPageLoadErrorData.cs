/*
 * Payload holding an error text, the URL that failed and an IsRewards flag, all fixed by the
 * constructor. Unlike the files around it, this file declares no event class.
 */
namespace MelraZo.Interfaces.Deals.Events
{
    public class DealsWebPageLoadErrorData
    {
        public DealsWebPageLoadErrorData(string errorText, string failedUrl, bool isRewards)
        {
            ErrorText = errorText;
            FailedUrl = failedUrl;
            IsRewards = isRewards;
        }
        public string ErrorText
        {
            get;
            private set;
        }
        public string FailedUrl
        {
            get;
            private set;
        }
        public bool IsRewards
        {
            get;
            private set;
        }
    }
}
