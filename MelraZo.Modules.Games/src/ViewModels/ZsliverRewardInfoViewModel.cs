/*
 * A notification view model that shows how many ZSilver rewards were claimed today, as reported by
 * the deals service. Initialize subscribes to DealsPaidGameClaimedEvent and reads the current
 * total. Each event re-reads the total on the UI thread, and Release unsubscribes. Because the
 * service import is optional, the count stays 0 when no service is available.
 */
using Microsoft.Practices.Prism.PubSubEvents;
using MelraZo.Common.Events;
using MelraZo.Common.Navigation;
using MelraZo.Interfaces.Deals.Events;
using MelraZo.Interfaces.Deals.Interfaces;
using MelraZo.Modules.Games.Models;
using System;
using System.ComponentModel.Composition;

namespace MelraZo.Modules.Games.ViewModels
{
    /// <summary>
    /// View model showing the reward count claimed today
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ZsliverRewardInfoViewModel : AppNotificationBase
    {
        private IDealsService _dealsService;

        public const string ZsilverCountPropertyName = "ZsilverCount";
        private int _zSilverCount = 0;
        public int ZsilverCount
        {
            get { return _zSilverCount; }
            set
            {
                if (_zSilverCount == value)
                {
                    return;
                }

                _zSilverCount = value;
                OnPropertyChanged(ZsilverCountPropertyName);
            }
        }

        [ImportingConstructor]
        public ZsliverRewardInfoViewModel([Import(AllowDefault = true)]IDealsService service)
        {
            // May be null because the import allows a default, so every use checks it first.
            _dealsService = service; 
        }

        public override void Initialize()
        {
            base.Initialize();

            // Subscribing before the first read means a claim that arrives between the two still
            // triggers a refresh.
            SubscribeClaimedZSilverEvent();

            if(_dealsService != null)
            {
                ZsilverCount = _dealsService.TotalClaimedZSilverCountOnToday();
            }
        }

        public override void Release()
        {
            // The event subscription is removed before base release, so OnClaimedZSilver is not
            // called on a released instance.
            UnsubcribeClaimedZSilverEvent();

            base.Release();
        }

        private void SubscribeClaimedZSilverEvent()
        {
            // Delivered on the UI thread, so the count setter and its PropertyChanged notification
            // run on the dispatcher.
            EventService.GetEvent<DealsPaidGameClaimedEvent>().Subscribe(OnClaimedZSilver, ThreadOption.UIThread);
        }

        private void UnsubcribeClaimedZSilverEvent()
        {
            EventService.GetEvent<DealsPaidGameClaimedEvent>().Unsubscribe(OnClaimedZSilver);
        }

        private void OnClaimedZSilver(DealsPaidGameClaimedData data)
        {
            if(_dealsService != null)
            {
                // The event payload is ignored; the total is queried again from the service.
                ZsilverCount = _dealsService.TotalClaimedZSilverCountOnToday();
            }
        }

    }
}
