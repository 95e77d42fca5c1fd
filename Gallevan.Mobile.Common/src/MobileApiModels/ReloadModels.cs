/*
 * Request and response shapes for adding funds. They cover stored cards, the reload amounts on
 * offer and their bonuses, and the hosted payment form's fields. They also cover charging a stored
 * card, a Visa Checkout call or an Advantage account, and the auto-recharge settings. Amounts are
 * not typed alike across these calls, so a value moved between them must be converted. A
 * denomination is an int, the form request and the Advantage charge take decimals, and the
 * stored-card, Visa Checkout and auto-recharge shapes carry reload amounts as strings.
 */
using System.Collections.Generic;

namespace Gallevan.Mobile.Common.MobileApiModels
{
    public class GetStoredCardsRequest
    {
    }

    public class GetStoredCardsResponse
    {
        public string cardID { get; set; }
        public string lastFour { get; set; }
        public string cardType { get; set; }
        public bool isAutoChargeCard { get; set; }
    }

    public class DeleteStoredCardRequest
    {
        public string cardID { get; set; }
    }

    public class DeleteStoredCardResponse
    {
    }

    public class GetReloadDenominationsRequest
    {
    }

    public class GetReloadDenominationsResponse
    {
        public List<reloadDenominationsWithBonuses> reloadDenominationsWithBonuses { get; set; }
    }

    /// <summary>
    /// A reload amount in dollars with its bonus in cents.
    /// </summary>
    public class reloadDenominationsWithBonuses
    {
        /// <summary>
        /// Whole dollars, while bonusAmount is in cents: 20 with a bonus of 150 means a 20-dollar
        /// reload with 1.50 added.
        /// </summary>
        public int denomination { get; set; }
        public decimal bonusAmount { get; set; }
    }

    public class GetGGE4ParametersRequest
    {
        /// <summary>
        /// Decimal here though the offered denominations are ints; an int converts to it without
        /// loss.
        /// </summary>
        public decimal denomination { get; set; }
    }

    /// <summary>
    /// The fields of the payment gateway's hosted form, and the form's address in x_url.
    /// </summary>
    public class GetGGE4ParametersResponse
    {
        /// <summary>
        /// All values are strings except x_test_request and the two mmc ids, so anything that posts
        /// these as form text must turn those three into text.
        /// </summary>
        public string x_url { get; set; }
        public string x_login { get; set; }
        public string x_show_form { get; set; }
        public string x_fp_sequence { get; set; }
        public string x_fp_hash { get; set; }
        public string x_amount { get; set; }
        public string x_currency_code { get; set; }
        public bool x_test_request { get; set; }
        public string x_relay_response { get; set; }
        public string donation_prompt { get; set; }
        public string button_code { get; set; }
        public int mmc_operatorid { get; set; }
        public int mmc_marketuserid { get; set; }
        public string mmc_transactionid { get; set; }
        public string mmc_requesthost { get; set; }
        public string mmc_save_card_info { get; set; }
        public string mmc_is_mobile_recharge { get; set; }
        public string x_fp_timestamp { get; set; }
    }

    public class ChargeStoredCardRequest
    {
        public string cardID { get; set; }
        /// <summary>
        /// Text here, while ChargeAdvantageRequest carries the amount as a decimal.
        /// </summary>
        public string reloadAmount { get; set; }
        public string scanCode { get; set; }
    }

    public class ChargeVisaCheckoutRequest
    {
        public string callID { get; set; }
        public string reloadAmount { get; set; }
        public string scanCode { get; set; }
    }

    public class ChargeStoredCardResponse
    {
        /// <summary>
        /// A declined charge may come back as Approved false with a Message, while a 4xx status
        /// reaches the caller as an ArgumentException from ServiceClient instead.
        /// </summary>
        public bool Approved { get; set; }
        public string Message { get; set; }
    }

    public class ChargeAdvantageRequest
    {
        public decimal ReloadAmount { get; set; }
        public string ScanCode { get; set; }
    }

    public class AdvantageReloadResponse
    {
    }

    public class GetAutoRechargeSettingsRequest
    {
    }

    /// <summary>
    /// The get answer, the set request and the set answer carry the same four fields, with the
    /// amount and threshold as text.
    /// </summary>
    public class GetAutoRechargeSettingsResponse
    {
        public bool AutoRechargeEnabled { get; set; }
        public string CardID { get; set; }
        public string ReloadAmount { get; set; }
        public string ReloadThreshold { get; set; }
    }

    public class SetAutoRechargeSettingsRequest
    {
        public bool AutoRechargeEnabled { get; set; }
        public string CardID { get; set; }
        public string ReloadAmount { get; set; }
        public string ReloadThreshold { get; set; }
    }

    public class SetAutoRechargeSettingsResponse
    {
        public bool AutoRechargeEnabled { get; set; }
        public string CardID { get; set; }
        public string ReloadAmount { get; set; }
        public string ReloadThreshold { get; set; }
    }
}
