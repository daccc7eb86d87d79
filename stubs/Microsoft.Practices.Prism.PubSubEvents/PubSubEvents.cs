// Stands in for Prism 5 Microsoft.Practices.Prism.PubSubEvents; written from its callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace Microsoft.Practices.Prism.PubSubEvents
{
    public enum ThreadOption
    {
        /// <summary>Called synchronously on the thread that publishes.</summary>
        PublisherThread,
        /// <summary>Posted to the UI thread's synchronization context.</summary>
        UIThread,
        /// <summary>Queued to the thread pool.</summary>
        BackgroundThread
    }

    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    /// <summary>
    /// Keeps one event object per event type. The synchronization context current when the
    /// aggregator is built (the UI thread's) is handed to each event for UIThread subscribers.
    /// </summary>
    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> _events = new Dictionary<Type, EventBase>();
        private readonly SynchronizationContext _syncContext = SynchronizationContext.Current;

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (_events)
            {
                EventBase existing;
                if (!_events.TryGetValue(typeof(TEventType), out existing))
                {
                    existing = new TEventType { SynchronizationContext = _syncContext };
                    _events[typeof(TEventType)] = existing;
                }
                return (TEventType)existing;
            }
        }
    }

    /// <summary>Identifies one subscription, for Unsubscribe.</summary>
    public sealed class SubscriptionToken : IEquatable<SubscriptionToken>
    {
        private readonly Guid _id = Guid.NewGuid();

        public bool Equals(SubscriptionToken other)
        {
            return other != null && _id == other._id;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as SubscriptionToken);
        }

        public override int GetHashCode()
        {
            return _id.GetHashCode();
        }
    }

    /// <summary>
    /// Holds a delegate either strongly, or as a weak reference to its target plus the method,
    /// so that a subscriber that nothing else holds can be collected.
    /// </summary>
    internal sealed class DelegateReference
    {
        private readonly Delegate _strong;
        private readonly WeakReference _target;
        private readonly MethodInfo _method;
        private readonly Type _delegateType;

        public DelegateReference(Delegate @delegate, bool keepReferenceAlive)
        {
            if (@delegate == null)
            {
                throw new ArgumentNullException("delegate");
            }
            if (keepReferenceAlive || @delegate.Target == null)
            {
                _strong = @delegate;
            }
            else
            {
                _target = new WeakReference(@delegate.Target);
                _method = @delegate.Method;
                _delegateType = @delegate.GetType();
            }
        }

        /// <summary>Null once a weakly held target has been collected.</summary>
        public Delegate Target
        {
            get
            {
                if (_strong != null)
                {
                    return _strong;
                }
                object target = _target.Target;
                return target == null ? null : Delegate.CreateDelegate(_delegateType, target, _method);
            }
        }

        public bool Refers(Delegate other)
        {
            if (_strong != null)
            {
                return _strong.Equals(other);
            }
            return other != null && ReferenceEquals(_target.Target, other.Target) && _method.Equals(other.Method);
        }
    }

    /// <summary>One subscriber: the action, its optional filter and where it is called.</summary>
    public interface IEventSubscription
    {
        SubscriptionToken SubscriptionToken { get; set; }

        /// <summary>Returns what to run for a publish, or null when the subscriber is gone.</summary>
        Action<object[]> GetExecutionStrategy();
    }

    internal class EventSubscription<TPayload> : IEventSubscription
    {
        private readonly DelegateReference _action;
        private readonly DelegateReference _filter;
        private readonly ThreadOption _threadOption;
        private readonly SynchronizationContext _context;

        public EventSubscription(DelegateReference action, DelegateReference filter, ThreadOption threadOption, SynchronizationContext context)
        {
            _action = action;
            _filter = filter;
            _threadOption = threadOption;
            _context = context;
        }

        public SubscriptionToken SubscriptionToken { get; set; }

        public bool Refers(Action<TPayload> action)
        {
            return _action.Refers(action);
        }

        public Action<object[]> GetExecutionStrategy()
        {
            var action = (Action<TPayload>)_action.Target;
            var filter = _filter == null ? null : (Predicate<TPayload>)_filter.Target;
            if (action == null || (_filter != null && filter == null))
            {
                return null;
            }
            return arguments =>
            {
                TPayload payload = arguments != null && arguments.Length > 0 && arguments[0] != null ? (TPayload)arguments[0] : default(TPayload);
                if (filter != null && !filter(payload))
                {
                    return;
                }
                switch (_threadOption)
                {
                    case ThreadOption.BackgroundThread:
                        ThreadPool.QueueUserWorkItem(_ => action(payload));
                        break;
                    case ThreadOption.UIThread:
                        // Without a captured UI context (no UI thread, e.g. under test), the
                        // subscriber is called on the publisher's thread.
                        if (_context != null)
                        {
                            _context.Post(_ => action(payload), null);
                        }
                        else
                        {
                            action(payload);
                        }
                        break;
                    default:
                        action(payload);
                        break;
                }
            };
        }
    }

    /// <summary>Base of every event: keeps the subscriptions and runs them on publish.</summary>
    public abstract class EventBase
    {
        private readonly List<IEventSubscription> _subscriptions = new List<IEventSubscription>();

        public SynchronizationContext SynchronizationContext { get; set; }

        protected ICollection<IEventSubscription> Subscriptions
        {
            get { return _subscriptions; }
        }

        protected virtual SubscriptionToken InternalSubscribe(IEventSubscription eventSubscription)
        {
            eventSubscription.SubscriptionToken = new SubscriptionToken();
            lock (_subscriptions)
            {
                _subscriptions.Add(eventSubscription);
            }
            return eventSubscription.SubscriptionToken;
        }

        protected virtual void InternalPublish(params object[] arguments)
        {
            List<Action<object[]>> strategies = new List<Action<object[]>>();
            lock (_subscriptions)
            {
                // Subscribers whose target was collected are dropped here.
                for (int i = _subscriptions.Count - 1; i >= 0; i--)
                {
                    Action<object[]> strategy = _subscriptions[i].GetExecutionStrategy();
                    if (strategy == null)
                    {
                        _subscriptions.RemoveAt(i);
                    }
                    else
                    {
                        // Inserting at the front keeps subscription order, so the first subscriber
                        // runs first; Prism 5 adds to the end while walking backwards and so runs
                        // the last subscriber first.
                        strategies.Insert(0, strategy);
                    }
                }
            }
            foreach (Action<object[]> strategy in strategies)
            {
                strategy(arguments);
            }
        }

        public virtual void Unsubscribe(SubscriptionToken token)
        {
            lock (_subscriptions)
            {
                IEventSubscription subscription = _subscriptions.FirstOrDefault(s => s.SubscriptionToken.Equals(token));
                if (subscription != null)
                {
                    _subscriptions.Remove(subscription);
                }
            }
        }
    }

    /// <summary>An event carrying a payload of type TPayload.</summary>
    public class PubSubEvent<TPayload> : EventBase
    {
        public SubscriptionToken Subscribe(Action<TPayload> action)
        {
            return Subscribe(action, ThreadOption.PublisherThread);
        }

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption)
        {
            return Subscribe(action, threadOption, false);
        }

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive)
        {
            return Subscribe(action, threadOption, keepSubscriberReferenceAlive, null);
        }

        public virtual SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive, Predicate<TPayload> filter)
        {
            var actionReference = new DelegateReference(action, keepSubscriberReferenceAlive);
            var filterReference = filter == null ? null : new DelegateReference(filter, keepSubscriberReferenceAlive);
            // Prism 5 throws InvalidOperationException when a UIThread subscription is made while
            // the event's SynchronizationContext is null, whereas this stub falls back to the
            // subscribing thread's current context and does not throw.
            SynchronizationContext context = SynchronizationContext ?? SynchronizationContext.Current;
            return InternalSubscribe(new EventSubscription<TPayload>(actionReference, filterReference, threadOption, threadOption == ThreadOption.UIThread ? context : null));
        }

        public virtual void Publish(TPayload payload)
        {
            InternalPublish(payload);
        }

        public virtual void Unsubscribe(Action<TPayload> subscriber)
        {
            lock (Subscriptions)
            {
                IEventSubscription subscription = Subscriptions.Cast<EventSubscription<TPayload>>().FirstOrDefault(s => s.Refers(subscriber));
                if (subscription != null)
                {
                    Subscriptions.Remove(subscription);
                }
            }
        }

        public virtual bool Contains(Action<TPayload> subscriber)
        {
            lock (Subscriptions)
            {
                return Subscriptions.Cast<EventSubscription<TPayload>>().Any(s => s.Refers(subscriber));
            }
        }
    }
}
