// Stand-in for Prism 4's Microsoft.Practices.Prism.Events: an event aggregator whose events are published
// to their subscribers on the UI thread or a background thread.
namespace Microsoft.Practices.Prism.Events
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;

    /// <summary>
    /// Prism also has PublisherThread, the default of its one-argument Subscribe; this stub has
    /// only these two.
    /// </summary>
    public enum ThreadOption
    {
        UIThread,
        BackgroundThread
    }

    public class SubscriptionToken
    {
    }

    public abstract class EventBase
    {
        /// <summary>The UI thread's context, set by the aggregator that made the event.</summary>
        public SynchronizationContext SynchronizationContext { get; set; }
    }

    public class CompositePresentationEvent<TPayload> : EventBase
    {
        private readonly List<Tuple<Action<TPayload>, ThreadOption, Predicate<TPayload>>> subscriptions =
            new List<Tuple<Action<TPayload>, ThreadOption, Predicate<TPayload>>>();

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption)
        {
            return this.Subscribe(action, threadOption, false, null);
        }

        /// <summary>
        /// keepSubscriberReferenceAlive is ignored and every action is held strongly, unlike Prism,
        /// which by default keeps only a weak reference; the token returned cannot unsubscribe,
        /// since this stub has no Unsubscribe.
        /// </summary>
        public virtual SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive, Predicate<TPayload> filter)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            lock (this.subscriptions)
            {
                this.subscriptions.Add(Tuple.Create(action, threadOption, filter));
            }

            return new SubscriptionToken();
        }

        public virtual void Publish(TPayload payload)
        {
            List<Tuple<Action<TPayload>, ThreadOption, Predicate<TPayload>>> current;
            lock (this.subscriptions)
            {
                current = this.subscriptions.ToList();
            }

            foreach (var subscription in current.Where(s => s.Item3 == null || s.Item3(payload)))
            {
                var action = subscription.Item1;
                switch (subscription.Item2)
                {
                    case ThreadOption.UIThread when this.SynchronizationContext != null && SynchronizationContext.Current != this.SynchronizationContext:
                        this.SynchronizationContext.Post(o => action((TPayload)o), payload);
                        break;
                    case ThreadOption.BackgroundThread:
                        ThreadPool.QueueUserWorkItem(o => action((TPayload)o), payload);
                        break;
                    default:
                        action(payload);
                        break;
                }
            }
        }
    }

    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    /// <summary>Keeps one instance per event type.</summary>
    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> events = new Dictionary<Type, EventBase>();

        // Captured where the aggregator is made (the UI thread), for UIThread subscriptions.
        private readonly SynchronizationContext synchronizationContext = SynchronizationContext.Current;

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (this.events)
            {
                EventBase existing;
                if (!this.events.TryGetValue(typeof(TEventType), out existing))
                {
                    existing = new TEventType { SynchronizationContext = this.synchronizationContext };
                    this.events[typeof(TEventType)] = existing;
                }

                return (TEventType)existing;
            }
        }
    }
}
