/*
 * Prism event whose payload pairs a page URL with an IsRewards flag. Only the constructor sets
 * them, so no subscriber can change what later subscribers see.
 */
using Microsoft.Practices.Prism.PubSubEvents;

namespace MelraZo.Interfaces.Deals.Events
{
    public class DealsWebPageAuthenticationFailedData
    {
        public DealsWebPageAuthenticationFailedData(string url, bool isRewards)
        {
            Url = url;
            IsRewards = isRewards;
        }
        public string Url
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

    public class DealsWebPageAuthenticationFailedEvent : PubSubEvent<DealsWebPageAuthenticationFailedData>
    {
    }
}
