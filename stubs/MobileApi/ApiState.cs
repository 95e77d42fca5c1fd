// Mobile API stand-in: the operator's catalog and the users, loaded from the data file and changed
// by the calls.
using System.Text.Json;
using System.Text.Json.Serialization;
using Gallevan.Mobile.Common.MobileApiModels;

namespace Gallevan.MobileApi
{
    public class Location
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// A market card bought at a kiosk; Owner is the email of the account it was merged into.
    /// </summary>
    public class PhysicalCard
    {
        public string Scancode { get; set; }
        public int LocationId { get; set; }
        public int CustomerMarketCardId { get; set; }
        public int MarketUserId { get; set; }
        public decimal Balance { get; set; }
        public string Owner { get; set; }
    }

    public class LoyaltyAward
    {
        public string AwardDefinitionID { get; set; }
        public string AwardDescription { get; set; }
        public string Award { get; set; }
        public int PointsNeeded { get; set; }
        public decimal Amount { get; set; }
    }

    public class User
    {
        public string Email { get; set; }
        public string Password { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Phone { get; set; }
        public string Pin { get; set; }
        public string Scancode { get; set; }
        public bool NeedsActivation { get; set; }
        public decimal Balance { get; set; }
        public int Points { get; set; }
        public bool IsAdvantage { get; set; }
        public List<GetStoredCardsResponse> StoredCards { get; set; } = new List<GetStoredCardsResponse>();
        public GetAutoRechargeSettingsResponse AutoRecharge { get; set; } = new GetAutoRechargeSettingsResponse { CardID = "0", ReloadAmount = "0", ReloadThreshold = "0" };
        public List<GetHistoryResponse> History { get; set; } = new List<GetHistoryResponse>();
    }

    public class ApiState
    {
        public string OperatorName { get; set; }
        public bool LoyaltyEnabled { get; set; }
        public double BalanceTimerRefresh { get; set; } = 60;
        public List<Location> Locations { get; set; } = new List<Location>();
        public List<PhysicalCard> PhysicalCards { get; set; } = new List<PhysicalCard>();
        public List<GetDiscountsResponse> Discounts { get; set; } = new List<GetDiscountsResponse>();
        public List<RewardStatus> RewardTiers { get; set; } = new List<RewardStatus>();
        public List<LoyaltyAward> LoyaltyAwards { get; set; } = new List<LoyaltyAward>();
        public List<reloadDenominationsWithBonuses> ReloadDenominations { get; set; } = new List<reloadDenominationsWithBonuses>();
        public List<User> Users { get; set; } = new List<User>();

        /// <summary>
        /// Charging a card is billing: declined unless a test's own call sets this.
        /// </summary>
        [JsonIgnore]
        public bool ApproveCharges { get; set; }

        /// <summary>
        /// What the server would have sent, one line an email.
        /// </summary>
        public List<string> SentEmails { get; } = new List<string>();

        public static ApiState Load(string path)
        {
            return JsonSerializer.Deserialize<ApiState>(File.ReadAllText(path), new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }

        public User FindUser(string email) => Users.FirstOrDefault(u => string.Equals(u.Email, email, StringComparison.OrdinalIgnoreCase));

        public void SendEmail(string to, string text)
        {
            var line = $"[email] to {to}: {text}";
            SentEmails.Add(line);
            Console.WriteLine(line);
        }
    }
}
