/*
 * Names discount kinds by fixed numbers, and none of them is zero, so default(DiscountType)
 * matches no member.
 */
namespace Gallevan.Mobile.Common.MobileApiModels
{
    public enum DiscountType
    {
        AMOUNT = 2,
        PERCENTAGE = 3,
        BUYXGETY = 4
    }
}
