/*
 * Shows one reward chosen on the previous screen and lets the user claim it. Prepare stores the
 * reward. Initialize then loads the loyalty level list on a pool thread, but only for Advantage
 * profiles. From that list it picks the level whose point range contains the user's points and
 * derives the image name, label and caption for display. The claim command sends the claim, works
 * out the new points balance locally, shows a summary built from the service response, and closes
 * the screen once the alert is dismissed.
 */
using System;
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using System.Threading.Tasks;
using Gallevan.Mobile.Common.MobileApiModels;
using System.Collections.Generic;
using Acr.UserDialogs;
using Gallevan.Mobile.Core.Services;
using System.Linq;

namespace Gallevan.Mobile.Core.ViewModels
{
    public class ConfirmRewardRedemptionViewModel : ViewModelBase<AwardDetail>
    {
        private IAccountService _accountService;
        AwardDetail _selectedReward; 
        private string _levelImagePath, _levelName, _levelPoints;
        private RewardStatus _currentLevel;
        private List<RewardStatus> _rewardStatus; 

        public ConfirmRewardRedemptionViewModel(IMvxNavigationService navigation, IMvxLogProvider mvxLogProvider, IAppSettings settings, 
            IUserDialogs userDialogs, IAccountService accountService) : base(navigation, mvxLogProvider, settings, userDialogs)
        {
            _accountService = accountService;
        }

        public AwardDetail SelectedReward
        {
            get => _selectedReward;
            set
            {
                // RedeemPointsText and CreditPointsText are derived from the reward, so both are
                // re-raised whenever it changes.
                if (Equals(_selectedReward, value)) return;
                _selectedReward = value;

                RaisePropertyChanged(() => RedeemPointsText);
                RaisePropertyChanged(() => CreditPointsText);
                RaisePropertyChanged(() => SelectedReward);
            }
        }
        /// <summary>
        /// In MvvmCross, Prepare runs before Initialize, so SelectedReward is set before the text
        /// properties or ClaimCommand read it.
        /// </summary>
        public override void Prepare(AwardDetail reward)
        {
            base.Prepare();
            SelectedReward = reward;
        }

        public override async Task Initialize()
        {
            // base.Initialize is not called here; the only work is loading the reward status.
            await LoadRewardStatus();
        }

        public string RedeemPointsText
        {
            get
            {
                // The n0 format adds group separators and no decimals, so 12500 becomes "Redeem
                // 12,500" in a culture that groups with commas.
                var points = $"{SelectedReward.pointsNeeded:n0}";
                return $"Redeem {points}";
            }
        }

        public string CreditPointsText => SelectedReward.awardDescription;

        public string LevelImagePath
        {
            get => _levelImagePath;
            set
            {
                if (string.Equals(_levelImagePath, value, StringComparison.Ordinal)) return;
                _levelImagePath = value;
                RaisePropertyChanged(() => LevelImagePath);
            }
        }

        public string LevelName
        {
            get => _levelName;
            set
            {
                if (string.Equals(_levelName, value, StringComparison.Ordinal)) return;
                _levelName = value;
                RaisePropertyChanged(() => LevelName);
            }
        }
        public string LevelPoints
        {
            get => _levelPoints;
            set
            {
                if (string.Equals(_levelPoints, value, StringComparison.Ordinal)) return;
                _levelPoints = value;
                RaisePropertyChanged(() => LevelPoints);
            }
        }

        public RewardStatus CurrentLevel
        {
            get => _currentLevel;
            set
            {
                if (Equals(_currentLevel, value)) return;
                _currentLevel = value;
                RaisePropertyChanged(() => CurrentLevel);
            }
        }

        /// <summary>
        /// Chooses CurrentLevel from RewardStatus and UserPoints, then sets the three display
        /// strings. It is only reached from LoadRewardStatus, so any exception thrown here is
        /// logged there.
        /// </summary>
        private void SetImageLevels()
        {
            if (RewardStatus == null) return;

            // The highest Points value across all levels marks the top threshold. For example, if
            // it is 5000 and the user holds 6000, the last entry in list order is chosen.
            var maxLevel = RewardStatus.Max(x => x.Points);
            if (UserPoints >= maxLevel)
            {
                // user has maxed out on their levels.
                CurrentLevel = RewardStatus.Last();
            }
            else
            {
                // Single needs exactly one level whose StartPoints..Points range, both ends
                // inclusive, contains UserPoints. If ranges share a boundary or leave a gap at the
                // user's total, it throws.
                CurrentLevel =
                    RewardStatus.Single(x => UserPoints <= x.Points && UserPoints >= x.StartPoints);
            }

            // The identifier is lower-cased into an image name, so an identifier "Tier1" yields
            // "ic_tier1slice".
            LevelImagePath = $"ic_{CurrentLevel.RuleIdentifier.ToLower()}slice";
            LevelName = $"{CurrentLevel.Name} Level";
            LevelPoints = "points";
            RaisePropertyChanged("LevelName");
        }

        public List<RewardStatus> RewardStatus
        {
            get => _rewardStatus;
            set
            {
                if (Equals(_rewardStatus, value)) return;
                _rewardStatus = value;
                RaisePropertyChanged(() => RewardStatus);
            }
        }

        private async Task LoadRewardStatus()
        {
            // For non-Advantage profiles nothing is loaded, and the level properties stay null.
            if (UserProfile.IsAdvantage == false)
            {
                return;
            }

            // The service call and level selection run on a pool thread. Any exception is caught
            // and logged inside, so Initialize still completes.
            await Task.Run(() =>
            {
                try
                {
                    RewardStatus = _accountService.GetRewardStatus();
                    SetImageLevels();
                }
                catch (Exception e)
                {
                    Log.ErrorException("Error when trying to retrieve reward status ", e);
                }          
            });
        }

        public IMvxAsyncCommand ClaimCommand
        {
            get
            {
                return new MvxAsyncCommand(async () => {
                    SetBusy(true, "Claiming Award");

                    await Task.Run(() => {
                        try
                        {
                            // The new balance is computed from UserPoints before the claim is
                            // sent. With 3000 held and 1000 needed, it is 2000.
                            var newPointsBalance = UserPoints - SelectedReward.pointsNeeded;
                        
                            var response = _accountService.ClaimLoyalty(UserProfile.MobileScancode, SelectedReward.awardDefinitionID);

                            // fetch balance points
                            LoadBalancePoints(_accountService);
                            
                            // UserPoints takes the locally computed balance after the
                            // LoadBalancePoints call.
                            UserPoints = newPointsBalance;

                            AlertConfig alertConfig = new AlertConfig();
                            alertConfig.Title = "Redemption Success";
                            // Amounts use "0.##", so 5.5 shows as "$5.5" and 5 as "$5". Points use
                            // N0 grouping.
                            alertConfig.Message =
                                $"Redeemed: {SelectedReward.pointsNeeded} Points {Environment.NewLine}" +
                                $"Date: {response.TransactionDate.ToLongDateString()}{Environment.NewLine}" +
                                $"Amount: ${response.AmountEarned:0.##}{Environment.NewLine}" +
                                $"New Balance: ${string.Format("{0:0.##}", response.NewBalance)}{Environment.NewLine}" +
                                $"New Points Balance: {newPointsBalance:N0}";
                        
                            // The screen closes only when the user dismisses the success alert.
                            // The Close task is not awaited.
                            alertConfig.OnAction = () =>
                            {
                                NavigationService.Close(this);
                            };
                        
                            UserDialogs.Alert(alertConfig);
                            SetBusy(false, "Claiming Award"); 

                        }
                        catch (Exception e)
                        {
                            // On failure, the raw exception message is shown. Busy is cleared
                            // separately in each branch, since there is no finally block.
                            Log.ErrorException("Error when trying to claim Award", e);
                            UserDialogs.Alert(e.Message, "Error");
                            SetBusy(false, "Claiming Award"); 
                        }
                    });
                });
            }
        }

    }
}
