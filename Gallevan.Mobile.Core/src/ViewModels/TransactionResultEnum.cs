/*
 * Lists the three possible outcomes of a transaction: succeeded, failed or cancelled.
 */
namespace Gallevan.Mobile.Core.ViewModels
{
    public enum TransactionResultEnum
    {
        TRANSACTION_SUCCEEDED,
        TRANSACTION_FAILED,
        TRANSACTION_CANCELLED
    }
}
