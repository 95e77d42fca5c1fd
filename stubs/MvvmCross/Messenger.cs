// Stand-in for the MvvmCross Messenger plugin: publish/subscribe by message type, with tags and
// main-thread delivery (through Xamarin.Forms' Device.BeginInvokeOnMainThread). A weak subscription
// lasts as long as its token is kept (and not disposed), a strong one until its token is disposed.
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace MvvmCross.Plugin.Messenger
{
    public abstract class MvxMessage
    {
        protected MvxMessage(object sender)
        {
            Sender = sender;
        }

        public object Sender { get; }
    }

    public enum MvxReference
    {
        Weak,
        Strong
    }

    public sealed class MvxSubscriptionToken : IDisposable
    {
        private readonly Action _unsubscribe;
        private readonly object _keepAlive;

        internal MvxSubscriptionToken(Action unsubscribe, object keepAlive)
        {
            _unsubscribe = unsubscribe;
            _keepAlive = keepAlive;
        }

        public void Dispose() => _unsubscribe();
    }

    public interface IMvxMessenger
    {
        MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null) where TMessage : MvxMessage;

        MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null) where TMessage : MvxMessage;

        bool HasSubscriptionsFor<TMessage>() where TMessage : MvxMessage;

        bool HasSubscriptionsForTag<TMessage>(string tag) where TMessage : MvxMessage;

        void Publish<TMessage>(TMessage message) where TMessage : MvxMessage;
    }

    public class MvxMessengerHub : IMvxMessenger
    {
        private class Subscription
        {
            public Type MessageType;
            public string Tag;
            public Action<MvxMessage> Strong;
            public WeakReference<Action<MvxMessage>> Weak;

            public Action<MvxMessage> Deliver
            {
                get
                {
                    if (Strong != null)
                        return Strong;
                    return Weak.TryGetTarget(out var deliver) ? deliver : null;
                }
            }
        }

        private readonly object _lock = new object();
        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        public MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null) where TMessage : MvxMessage
        {
            return Add<TMessage>(m => deliveryAction((TMessage)m), reference, tag);
        }

        public MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null) where TMessage : MvxMessage
        {
            // Delivery is posted through Forms' Device.BeginInvokeOnMainThread rather than through
            // MvvmCross's main-thread dispatcher.
            return Add<TMessage>(m => Device.BeginInvokeOnMainThread(() => deliveryAction((TMessage)m)), reference, tag);
        }

        public bool HasSubscriptionsFor<TMessage>() where TMessage : MvxMessage
        {
            lock (_lock)
                return Live().Any(s => s.MessageType == typeof(TMessage));
        }

        public bool HasSubscriptionsForTag<TMessage>(string tag) where TMessage : MvxMessage
        {
            lock (_lock)
                return Live().Any(s => s.MessageType == typeof(TMessage) && s.Tag == tag);
        }

        public void Publish<TMessage>(TMessage message) where TMessage : MvxMessage
        {
            List<Action<MvxMessage>> targets;
            lock (_lock)
                targets = Live().Where(s => s.MessageType.IsAssignableFrom(message.GetType())).Select(s => s.Deliver).ToList();
            foreach (var deliver in targets)
                deliver?.Invoke(message);
        }

        /// <summary>
        /// Drops the weak subscriptions whose tokens are gone.
        /// </summary>
        private List<Subscription> Live()
        {
            _subscriptions.RemoveAll(s => s.Deliver == null);
            return _subscriptions;
        }

        private MvxSubscriptionToken Add<TMessage>(Action<MvxMessage> deliver, MvxReference reference, string tag)
        {
            var subscription = new Subscription { MessageType = typeof(TMessage), Tag = tag };
            if (reference == MvxReference.Strong)
                subscription.Strong = deliver;
            else
                subscription.Weak = new WeakReference<Action<MvxMessage>>(deliver);
            lock (_lock)
                _subscriptions.Add(subscription);
            // Adding or removing a subscription publishes no subscriber-change message in this
            // stub, unlike MvvmCross's hub.
            return new MvxSubscriptionToken(() =>
            {
                lock (_lock)
                    _subscriptions.Remove(subscription);
            }, deliver);
        }
    }
}
