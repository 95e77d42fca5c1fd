// Mobile API stand-in: the routes the app's services call (MobileApiEndpoints), with the request
// and response models of Gallevan.Mobile.Common, over ApiState. Calls carry Basic credentials; a
// wrong one gets 401, and a request the server refuses gets 400 with its message.
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using Gallevan.Mobile.Common.MobileApi;
using Gallevan.Mobile.Common.MobileApiModels;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;

namespace Gallevan.MobileApi
{
    public class MobileApiServer
    {
        /// <summary>
        /// A real gateway fingerprint is keyed with the merchant's own transaction key; with this
        /// fixed string, the x_fp_hash below matches only a receiver using the same string.
        /// </summary>
        private const string GatewayKey = "stand-in-gateway-key";
        private readonly object _lock = new object();
        private int _nextScancode = 100000;
        private int _nextTransaction = 5000;

        public MobileApiServer(ApiState state)
        {
            State = state;
        }

        public ApiState State { get; }

        public WebApplication App { get; private set; }

        /// <summary>
        /// The address the app's ServiceClient takes, ending in "/api/".
        /// </summary>
        public string BaseUrl { get; private set; }

        /// <summary>
        /// Starts on 127.0.0.1; port 0 takes a free one.
        /// </summary>
        public static async Task<MobileApiServer> StartAsync(ApiState state, int port)
        {
            var server = new MobileApiServer(state);
            var builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
            server.App = builder.Build();
            server.MapRoutes(server.App.MapGroup("/api"));
            await server.App.StartAsync();
            var address = server.App.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            server.BaseUrl = address.TrimEnd('/') + "/api/";
            return server;
        }

        public Task StopAsync() => App.StopAsync();

        private void MapRoutes(RouteGroupBuilder api)
        {
            PostAnonymous<CreateProfileRequest>(api, MobileApiEndpoints.CREATEPROFILE, (http, request) => CreateProfile(request));
            PutAnonymous<MobileResetPasswordRequest>(api, MobileApiEndpoints.RESETPASSWORD, (http, request) =>
            {
                if (State.FindUser(request.email) != null)
                    State.SendEmail(request.email, "Reset your Gallevan password with the link in this email.");
                return Results.Ok(new MobileResetPasswordResponse());
            });
            PostAnonymous<EmailVerificationRequest>(api, MobileApiEndpoints.EMAILVERIFICATIONCODE, (http, request) =>
            {
                if (State.FindUser(request.Email) == null)
                    return Results.Ok(new EmailVerificationResponse { IsSuccess = false, ErrorMessage = "No account uses that email address." });
                State.SendEmail(request.Email, "Verify your email address with the link in this email.");
                return Results.Ok(new EmailVerificationResponse { IsSuccess = true });
            });

            Get(api, MobileApiEndpoints.AUTHENTICATE, user => Results.Ok(new AuthenticateResponse
            {
                userName = user.Email,
                firstName = user.FirstName,
                lastName = user.LastName,
                email = user.Email,
                phoneNumber = user.Phone,
                mobileScanCode = user.Scancode,
                isAdvantage = user.IsAdvantage,
                userBalance = user.Balance,
                userPoints = user.Points,
                isLoyaltyEnabled = State.LoyaltyEnabled,
                NeedsActivation = user.NeedsActivation,
                BalanceTimerRefresh = State.BalanceTimerRefresh
            }));
            Post<GetBalancePointsRequest>(api, MobileApiEndpoints.GETBALANCEPOINTS, (user, request) => Results.Ok(new GetBalancePointsResponse
            {
                ScanCode = user.Scancode,
                userBalance = user.Balance,
                userPoints = user.Points,
                needsActivation = user.NeedsActivation,
                isOperatorLoyaltyEnabled = State.LoyaltyEnabled
            }));
            Get(api, MobileApiEndpoints.GETMOBILESCANCODE, user => Results.Ok(new GetMobileScanCodeResponse { scanCode = user.Scancode }));
            Put<UpdateProfileRequest>(api, MobileApiEndpoints.UPDATEPROFILE, (user, request) =>
            {
                user.FirstName = request.firstName;
                user.LastName = request.lastName;
                user.Email = request.email;
                user.Phone = request.phoneNumber;
                return Results.Ok(new UpdateProfileResponse { firstName = user.FirstName, lastName = user.LastName, email = user.Email, phoneNumber = user.Phone });
            });
            Put<MobileChangePasswordRequest>(api, MobileApiEndpoints.CHANGEPASSWORD, (user, request) =>
            {
                if (request.oldPassword != user.Password)
                    return Results.Ok(new MobileChangePasswordResponse { result = false });
                user.Password = request.newPassword;
                return Results.Ok(new MobileChangePasswordResponse { result = true });
            });
            Post<GetUserPinRequest>(api, MobileApiEndpoints.GETUSERPIN, (user, request) => Results.Ok(new GetUserPinResponse { userPin = user.Pin }));
            Put<SetUserPinRequest>(api, MobileApiEndpoints.SETUSERPIN, (user, request) =>
            {
                user.Pin = request.userPin;
                return Results.Ok(new SetUserPinResponse());
            });

            Get(api, MobileApiEndpoints.GETHISTORY, user => Results.Ok(user.History.OrderByDescending(h => h.transactionDate).ToList()));
            Post<GetHistoryDetailPostRequest>(api, MobileApiEndpoints.GETHISTORYDETAILS, (user, request) =>
            {
                var entry = user.History.FirstOrDefault(h => h.transactionID == request.TransactionId);
                return entry == null ? Refuse("No such transaction.") : Results.Ok(entry);
            });

            Get(api, MobileApiEndpoints.GETDISCOUNTS, user => Results.Ok(State.Discounts));
            Post<JoinNowRequest>(api, MobileApiEndpoints.JOINLOYALTY, (user, request) =>
            {
                user.IsAdvantage = true;
                return Results.Ok(true);
            });
            Post<GetLoyaltyRewardsRequest>(api, MobileApiEndpoints.GETLOYALTYREWARDS, (user, request) => Results.Ok(new RewardsResponse
            {
                merchantAwards = new List<MerchantAward>
                {
                    new MerchantAward
                    {
                        awardDetails = State.LoyaltyAwards.Select(a => new AwardDetail { awardDefinitionID = a.AwardDefinitionID, awardDescription = a.AwardDescription, Award = a.Award, pointsNeeded = a.PointsNeeded }).ToList()
                    }
                }
            }));
            Post<GetRewardStatusRequest>(api, MobileApiEndpoints.GETREWARDSTATUS, (user, request) => Results.Ok(new GetRewardStatusResponse
            {
                Rewards = State.RewardTiers.Select(t => new RewardStatus { Name = t.Name, RuleIdentifier = t.RuleIdentifier, Points = t.Points }).ToList()
            }));
            Post<ClaimLoyaltyAwardRequest>(api, MobileApiEndpoints.CLAIMLOYALTYAWARD, (user, request) =>
            {
                var award = State.LoyaltyAwards.FirstOrDefault(a => a.AwardDefinitionID == request.awardId);
                if (award == null)
                    return Refuse("No such reward.");
                if (user.Points < award.PointsNeeded)
                    return Refuse("Not enough points for this reward.");
                user.Points -= award.PointsNeeded;
                user.Balance += award.Amount;
                AddHistory(user, "adjustment", award.Amount, award.AwardDescription);
                return Results.Ok(new ClaimLoyaltyAwardResponse { TransactionDate = DateTime.Now, AmountEarned = award.Amount, NewBalance = user.Balance });
            });

            Get(api, MobileApiEndpoints.GETSTOREDCARDS, user => Results.Ok(user.StoredCards));
            Post<DeleteStoredCardRequest>(api, MobileApiEndpoints.DELETESTOREDCARD, (user, request) =>
            {
                var removed = user.StoredCards.RemoveAll(c => c.cardID == request.cardID) > 0;
                if (removed && user.AutoRecharge.CardID == request.cardID)
                    user.AutoRecharge = new GetAutoRechargeSettingsResponse { CardID = "0", ReloadAmount = "0", ReloadThreshold = "0" };
                return removed ? Results.Ok(new DeleteStoredCardResponse()) : Refuse("No such card.");
            });
            Get(api, MobileApiEndpoints.GETRELOADDENOMINATIONS, user => Results.Ok(new GetReloadDenominationsResponse { reloadDenominationsWithBonuses = State.ReloadDenominations }));
            api.MapGet("v1/getGGE4Parameters/{denomination}", (HttpContext http, int denomination) => WithUser(http, user => Results.Ok(GatewayParameters(http, user, denomination))));
            Post<ChargeStoredCardRequest>(api, MobileApiEndpoints.CHARGESTOREDCARD_POST, (user, request) =>
            {
                var card = user.StoredCards.FirstOrDefault(c => c.cardID == request.cardID);
                if (card == null)
                    return Refuse("No such card.");
                return Results.Ok(Charge(user, request.reloadAmount, $"card ending in {card.lastFour}"));
            });
            Post<ChargeVisaCheckoutRequest>(api, MobileApiEndpoints.CHARGEVISACHECKOUT_POST, (user, request) =>
            {
                if (string.IsNullOrEmpty(request.callID))
                    return Refuse("No wallet authorization.");
                return Results.Ok(Charge(user, request.reloadAmount, "Visa Checkout"));
            });
            Post<ChargeAdvantageRequest>(api, MobileApiEndpoints.CHARGEADVANTAGE, (user, request) =>
            {
                var charge = Charge(user, request.ReloadAmount.ToString(CultureInfo.InvariantCulture), "advantage");
                return charge.Approved ? Results.Ok(new AdvantageReloadResponse()) : Refuse(charge.Message);
            });
            Get(api, MobileApiEndpoints.GETAUTORECHARGESETTINGS, user => Results.Ok(user.AutoRecharge));
            Put<SetAutoRechargeSettingsRequest>(api, MobileApiEndpoints.SETAUTORECHARGESETTINGS, (user, request) =>
            {
                if (request.AutoRechargeEnabled && !user.StoredCards.Any(c => c.cardID == request.CardID))
                    return Refuse("No such card.");
                user.AutoRecharge = new GetAutoRechargeSettingsResponse
                {
                    AutoRechargeEnabled = request.AutoRechargeEnabled,
                    CardID = request.CardID,
                    ReloadAmount = request.ReloadAmount,
                    ReloadThreshold = request.ReloadThreshold
                };
                foreach (var card in user.StoredCards)
                    card.isAutoChargeCard = request.AutoRechargeEnabled && card.cardID == request.CardID;
                return Results.Ok(new SetAutoRechargeSettingsResponse
                {
                    AutoRechargeEnabled = user.AutoRecharge.AutoRechargeEnabled,
                    CardID = user.AutoRecharge.CardID,
                    ReloadAmount = user.AutoRecharge.ReloadAmount,
                    ReloadThreshold = user.AutoRecharge.ReloadThreshold
                });
            });

            Post<ValidateScancodeRequest>(api, MobileApiEndpoints.VALIDATESCANCODE, (user, request) =>
            {
                var card = State.PhysicalCards.FirstOrDefault(c => c.Scancode == request.Scancode);
                if (card == null)
                    return Results.Ok(new ValidateScancodeResponse { ErrorMessage = "That scancode was not found." });
                if (card.Owner != null)
                    return Results.Ok(new ValidateScancodeResponse { IsWebAccessExists = true, ErrorMessage = "That scancode already belongs to an account." });
                return Results.Ok(new ValidateScancodeResponse
                {
                    IsMatched = true,
                    LocationId = card.LocationId,
                    LocationName = State.Locations.FirstOrDefault(l => l.Id == card.LocationId)?.Name,
                    CustomerMarketCardId = card.CustomerMarketCardId,
                    MarketUserId = card.MarketUserId
                });
            });
            Post<AddScancodeRequest>(api, MobileApiEndpoints.MERGESCANCODE, (user, request) =>
            {
                var card = State.PhysicalCards.FirstOrDefault(c => c.Scancode == request.PhysicalScancode && c.CustomerMarketCardId == request.PhysicalCustomerMarketCardId
                    && c.MarketUserId == request.PhysicalMarketUserId && c.LocationId == request.LocationId);
                if (card == null || card.Owner != null || user.Scancode != request.VirtualScancode)
                    return Results.Ok(new MergeVirtualCardResponse { IsSuccess = false, ErrorMessage = "That scancode cannot be merged into this account." });
                card.Owner = user.Email;
                user.Balance += card.Balance;
                user.Scancode = card.Scancode;
                user.NeedsActivation = false;
                AddHistory(user, "adjustment", card.Balance, $"Card {card.Scancode} merged");
                card.Balance = 0;
                return Results.Ok(new MergeVirtualCardResponse { IsSuccess = true, PrimaryScancode = user.Scancode, Balance = user.Balance });
            });
        }

        private IResult CreateProfile(CreateProfileRequest request)
        {
            if (string.IsNullOrWhiteSpace(request.email) || string.IsNullOrWhiteSpace(request.password))
                return Refuse("Email and password are required.");
            if (State.FindUser(request.email) != null)
                return Refuse("An account with this email address already exists.");
            var user = new User
            {
                Email = request.email,
                Password = request.password,
                FirstName = request.firstName,
                LastName = request.lastName,
                Phone = request.phoneNumber,
                Scancode = NewScancode(),
                NeedsActivation = true
            };
            State.Users.Add(user);
            State.SendEmail(user.Email, $"Welcome to {State.OperatorName}. Your virtual card is {user.Scancode}.");
            return Results.Ok(new AdvantageNewUserResponse { ScancodeNew = user.Scancode });
        }

        private string NewScancode()
        {
            string scancode;
            do
                scancode = $"9{++_nextScancode:D11}";
            while (State.Users.Any(u => u.Scancode == scancode) || State.PhysicalCards.Any(c => c.Scancode == scancode));
            return scancode;
        }

        /// <summary>
        /// The amount plus the bonus of its denomination, when the payment is approved.
        /// </summary>
        private ChargeStoredCardResponse Charge(User user, string reloadAmount, string paidWith)
        {
            if (!decimal.TryParse(reloadAmount, NumberStyles.Number, CultureInfo.InvariantCulture, out var amount) || amount <= 0)
                return new ChargeStoredCardResponse { Approved = false, Message = "Invalid reload amount." };
            // No card, wallet or gateway is contacted: approval comes only from ApproveCharges,
            // and an approved charge just raises the stored balance and adds a history line.
            if (!State.ApproveCharges)
                return new ChargeStoredCardResponse { Approved = false, Message = "Payment declined." };
            var bonus = (State.ReloadDenominations.FirstOrDefault(d => d.denomination == amount)?.bonusAmount ?? 0) / 100;
            user.Balance += amount + bonus;
            AddHistory(user, "recharge", amount + bonus, $"Paid with {paidWith}");
            return new ChargeStoredCardResponse { Approved = true, Message = $"Reload of ${amount:0.00} successful." };
        }

        private void AddHistory(User user, string type, decimal amount, string details)
        {
            user.History.Add(new GetHistoryResponse
            {
                transactionID = (++_nextTransaction).ToString(CultureInfo.InvariantCulture),
                transactionType = type,
                transactionAmount = amount.ToString("0.00", CultureInfo.InvariantCulture),
                transactionDate = DateTime.Now,
                locationName = State.OperatorName,
                details = details,
                balance = user.Balance
            });
        }

        /// <summary>
        /// The gateway's hosted form fields, signed with the stand-in's gateway key.
        /// </summary>
        private GetGGE4ParametersResponse GatewayParameters(HttpContext http, User user, int denomination)
        {
            var sequence = (++_nextTransaction).ToString(CultureInfo.InvariantCulture);
            var timestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString(CultureInfo.InvariantCulture);
            var amount = denomination.ToString("0.00", CultureInfo.InvariantCulture);
            using var hmac = new HMACMD5(Encoding.UTF8.GetBytes(GatewayKey));
            var hash = Convert.ToHexString(hmac.ComputeHash(Encoding.UTF8.GetBytes($"gallevan^{sequence}^{timestamp}^{amount}^USD"))).ToLowerInvariant();
            return new GetGGE4ParametersResponse
            {
                x_url = $"{http.Request.Scheme}://{http.Request.Host}/gateway/payment",
                x_login = "gallevan",
                x_show_form = "PAYMENT_FORM",
                x_fp_sequence = sequence,
                x_fp_hash = hash,
                x_amount = amount,
                x_currency_code = "USD",
                x_test_request = true,
                x_relay_response = "TRUE",
                donation_prompt = "FALSE",
                button_code = "BUY",
                mmc_operatorid = 1,
                mmc_marketuserid = State.Users.IndexOf(user) + 1,
                mmc_transactionid = sequence,
                mmc_requesthost = http.Request.Host.ToString(),
                mmc_save_card_info = "TRUE",
                mmc_is_mobile_recharge = "TRUE",
                x_fp_timestamp = timestamp
            };
        }

        private static IResult Refuse(string message) => Results.Text(message, "text/plain", statusCode: 400);

        private User Authenticated(HttpContext http)
        {
            var header = http.Request.Headers.Authorization.ToString();
            if (!header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
                return null;
            string decoded;
            try
            {
                decoded = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim()));
            }
            catch (FormatException)
            {
                return null;
            }
            var colon = decoded.IndexOf(':');
            if (colon < 0)
                return null;
            var user = State.FindUser(decoded.Substring(0, colon));
            return user != null && user.Password == decoded.Substring(colon + 1) ? user : null;
        }

        private IResult WithUser(HttpContext http, Func<User, IResult> handle)
        {
            lock (_lock)
            {
                var user = Authenticated(http);
                return user == null ? Results.Unauthorized() : handle(user);
            }
        }

        private void Get(RouteGroupBuilder api, string route, Func<User, IResult> handle)
        {
            api.MapGet(route, (HttpContext http) => WithUser(http, handle));
        }

        private void Post<TRequest>(RouteGroupBuilder api, string route, Func<User, TRequest, IResult> handle)
        {
            WithBody<TRequest>(api, "POST", route, (http, request) => WithUser(http, user => handle(user, request)));
        }

        private void Put<TRequest>(RouteGroupBuilder api, string route, Func<User, TRequest, IResult> handle)
        {
            WithBody<TRequest>(api, "PUT", route, (http, request) => WithUser(http, user => handle(user, request)));
        }

        private void PostAnonymous<TRequest>(RouteGroupBuilder api, string route, Func<HttpContext, TRequest, IResult> handle)
        {
            WithBody<TRequest>(api, "POST", route, (http, request) => Anonymous(http, handle, request));
        }

        private void PutAnonymous<TRequest>(RouteGroupBuilder api, string route, Func<HttpContext, TRequest, IResult> handle)
        {
            WithBody<TRequest>(api, "PUT", route, (http, request) => Anonymous(http, handle, request));
        }

        /// <summary>
        /// A route whose JSON body is read into TRequest before it is handled.
        /// </summary>
        private static void WithBody<TRequest>(RouteGroupBuilder api, string method, string route, Func<HttpContext, TRequest, IResult> handle)
        {
            api.MapMethods(route, new[] { method }, async (HttpContext http) =>
            {
                var request = await http.Request.ReadFromJsonAsync<TRequest>();
                return handle(http, request);
            });
        }

        private IResult Anonymous<TRequest>(HttpContext http, Func<HttpContext, TRequest, IResult> handle, TRequest request)
        {
            lock (_lock)
                return handle(http, request);
        }
    }
}
