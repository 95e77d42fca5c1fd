// Stand-in for the MvvmCross Messenger plugin: publish/subscribe by message type, with tags and
// main-thread delivery (through Xamarin.Forms' Device.BeginInvokeOnMainThread). A subscription lasts
// until its token is disposed.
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

        internal MvxSubscriptionToken(Action unsubscribe)
        {
            _unsubscribe = unsubscribe;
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
            public Action<MvxMessage> Deliver;
        }

        private readonly object _lock = new object();
        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        public MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null) where TMessage : MvxMessage
        {
            return Add<TMessage>(m => deliveryAction((TMessage)m), tag);
        }

        public MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null) where TMessage : MvxMessage
        {
            return Add<TMessage>(m => Device.BeginInvokeOnMainThread(() => deliveryAction((TMessage)m)), tag);
        }

        public bool HasSubscriptionsFor<TMessage>() where TMessage : MvxMessage
        {
            lock (_lock)
                return _subscriptions.Any(s => s.MessageType == typeof(TMessage));
        }

        public bool HasSubscriptionsForTag<TMessage>(string tag) where TMessage : MvxMessage
        {
            lock (_lock)
                return _subscriptions.Any(s => s.MessageType == typeof(TMessage) && s.Tag == tag);
        }

        public void Publish<TMessage>(TMessage message) where TMessage : MvxMessage
        {
            List<Subscription> targets;
            lock (_lock)
                targets = _subscriptions.Where(s => s.MessageType.IsAssignableFrom(message.GetType())).ToList();
            foreach (var subscription in targets)
                subscription.Deliver(message);
        }

        private MvxSubscriptionToken Add<TMessage>(Action<MvxMessage> deliver, string tag)
        {
            var subscription = new Subscription { MessageType = typeof(TMessage), Tag = tag, Deliver = deliver };
            lock (_lock)
                _subscriptions.Add(subscription);
            return new MvxSubscriptionToken(() =>
            {
                lock (_lock)
                    _subscriptions.Remove(subscription);
            });
        }
    }
}
