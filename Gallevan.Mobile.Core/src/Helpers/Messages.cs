/*
 * Message types for the MvvmCross messenger: a publisher passes itself as sender, and subscribers
 * are picked by the message's type. The first six carry nothing but the sender, so the type alone
 * is the signal that something changed or should close. The other four add the data a subscriber
 * needs. ScancodeAddedMessage fixes that data in its constructor, while the last three have it set
 * on properties after construction.
 */
using Gallevan.Mobile.Common.MobileApiModels;
using Gallevan.Mobile.Core.ViewModels;
using MvvmCross.Plugin.Messenger;

namespace Gallevan.Mobile.Core.Helpers
{
    public class CloseAllMessage : MvxMessage
    {
        public CloseAllMessage(object sender) : base(sender)
        {
        }
    }

    public class ScancodeChangeMessage : MvxMessage
    {
        public ScancodeChangeMessage(object sender) : base(sender)
        {
        }
    }

    public class NeedsActivationChangeMessage : MvxMessage
    {
        public NeedsActivationChangeMessage(object sender) : base(sender)
        {
        }
    }

    public class LoyaltyChangeMessage : MvxMessage
    {
        public LoyaltyChangeMessage(object sender) : base(sender)
        {
        }
    }

    public class ClosePointMessage : MvxMessage
    {
        public ClosePointMessage(object sender) : base(sender)
        {
        }
    }

    public class ShowAdvantageChangeMessage : MvxMessage
    {
        public ShowAdvantageChangeMessage(object sender) : base(sender)
        {
        }
    }

    /// <summary>
    /// A physical scancode the user confirmed, with the validation answer the merge needs.
    /// </summary>
    public class ScancodeAddedMessage : MvxMessage
    {
        /// <summary>
        /// All three values are taken here and have no setters, unlike the three messages below,
        /// which get their data after construction.
        /// </summary>
        public ScancodeAddedMessage(object sender, ValidateScancodeResponse scancodeResponse, bool isExistingUser, string scancode) : base(sender)
        {
            ScancodeResponse = scancodeResponse;
            IsExistingUser = isExistingUser;
            Scancode = scancode;
        }

        public ValidateScancodeResponse ScancodeResponse { get; }
        public bool IsExistingUser { get; }
        public string Scancode { get; }
    }

    public class TransactionResultMessage : MvxMessage
    {
        public TransactionResultMessage(object sender) : base(sender)
        {
        }

        /// <summary>
        /// Both are set after construction, so a message published without setting them carries the
        /// enum's zero value and a ReloadAmount of 0.
        /// </summary>
        public TransactionResultEnum Transactionresult { get; set; }
        public int ReloadAmount { get; set; }
    }

    public class VisaCheckoutResultMessage : MvxMessage
    {
        public VisaCheckoutResultMessage(object sender) : base(sender)
        {
        }

        public VisaCheckoutViewModel.VisaCheckoutResultEnum VisaCheckoutResult { get; set; }
        public string CallId { get; set; }
    }

    public class DeleteCardMessage : MvxMessage
    {
        public DeleteCardMessage(object sender) : base(sender)
        {
        }

        /// <summary>
        /// Stays null unless the publisher sets it before publishing.
        /// </summary>
        public string CardId { get; set; }
    }
}
