/*
 * Request and response shapes for the loyalty calls: joining, listing awards grouped by merchant,
 * reward tiers, claiming an award, and offers. Rewards arrive nested, with a RewardsResponse
 * holding merchants and each merchant holding its award details. GetDiscountsResponse also turns
 * its amount into display text, chosen by the kind of discount.
 */
using System;
using System.Collections.Generic;

namespace Gallevan.Mobile.Common.MobileApiModels
{
    public class JoinNowRequest
    {
        public string MobileScanCode { get; set; }
    }

    public class GetLoyaltyRewardsRequest
    {
        public string ScanCode { get; set; }
    }

    public class RewardsResponse
    {
        /// <summary>
        /// Null, not empty, when the answer has no such key, so readers must check before walking
        /// the list.
        /// </summary>
        public List<MerchantAward> merchantAwards { get; set; }
    }

    public class MerchantAward
    {
        public List<AwardDetail> awardDetails { get; set; }
    }

    public class AwardDetail
    {
        public string awardDefinitionID { get; set; }
        public string awardDescription { get; set; }
        public string Award { get; set; }
        public int pointsNeeded { get; set; }
    }

    public class GetRewardStatusRequest
    {
    }

    public class GetRewardStatusResponse
    {
        public List<RewardStatus> Rewards { get; set; }
    }

    /// <summary>
    /// A reward tier up to Points; StartPoints is worked out by the app from the tier below.
    /// </summary>
    public class RewardStatus
    {
        public string Name { get; set; }
        public string RuleIdentifier { get; set; }
        public int Points { get; set; }
        public int StartPoints { get; set; }
    }

    public class ClaimLoyaltyAwardRequest
    {
        public string awardId { get; set; }
        public string scanCode { get; set; }
    }

    public class ClaimLoyaltyAwardResponse
    {
        public DateTime TransactionDate { get; set; }
        public decimal AmountEarned { get; set; }
        public decimal NewBalance { get; set; }
    }

    public class GetDiscountsRequest
    {
    }

    /// <summary>
    /// An offer. DiscountTypeId holds a DiscountType number.
    /// </summary>
    public class GetDiscountsResponse
    {
        public string Name { get; set; }
        public decimal Amount { get; set; }
        public string Description { get; set; }
        public DateTime EndDate { get; set; }
        public int DiscountTypeId { get; set; }

        public string AmountUI
        {
            get
            {
                // Casting an int to an enum never throws, so an id that matches no DiscountType
                // member falls to the default branch.
                switch ((DiscountType)DiscountTypeId)
                {
                    case DiscountType.AMOUNT:
                        // Uses the current culture's currency format, e.g. 5 shows as "$5.00 Off "
                        // in a US culture; the trailing space is part of the text.
                        return $"{Amount:C} Off ";
                    case DiscountType.PERCENTAGE:
                        // One decimal place: 15 becomes "15.0 % Off ".
                        return $"{Amount:N1} % Off ";
                    case DiscountType.BUYXGETY:
                        return $"{Amount:C} Off ";
                    default:
                        // Prints the raw decimal with no symbol, keeping its scale: 2.50 stays
                        // "2.50".
                        return $"{Amount}";
                }
            }
        }
    }
}
