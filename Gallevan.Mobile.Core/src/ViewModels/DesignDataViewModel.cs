/*
 * Supplies fixed sample data for screen layouts at design time. A static property hands out one
 * DataViewModel, created on first read, whose offer and reload lists are filled in by field
 * initializers when it is built. OffersData adds nothing to the API's discount response type, so
 * the sample offers carry the same fields the real ones do.
 */
using System;
using System.Collections.ObjectModel;
using MvvmCross.Commands;
using Gallevan.Mobile.Common.MobileApiModels;

namespace Gallevan.Mobile.Core.ViewModels
{
    public class DesignDataViewModel
    {
        /// <summary>
        /// Lazily built single instance shared by all design-time bindings; the null check does not
        /// lock.
        /// </summary>
        private static DataViewModel dataViewModel;

        /// <summary>
        /// Every read after the first returns the same instance, so changes made to its lists stay
        /// visible to later bindings.
        /// </summary>
        public static DataViewModel ViewModel
        {
            get { return dataViewModel ?? (dataViewModel = new DataViewModel()); }
        }

        /// <summary>
        /// Sample offers and reload amounts for laying out screens; EndDate is one day after the
        /// moment the list is built.
        /// </summary>
        public class DataViewModel
        {
            /// <summary>
            /// Ten offers: the last five repeat the first five exactly, so names appear twice;
            /// every amount is 20, with tests 1 and 2 as AMOUNT and tests 3 to 5 as PERCENTAGE, and
            /// test 5 carries a much longer description.
            /// </summary>
            public ObservableCollection<OffersData> Offers { get; set; } = new ObservableCollection<OffersData>()
            {
                new OffersData {Name = "test 1", DiscountTypeId = (int)DiscountType.AMOUNT, Amount = 20, Description = "some long text for description", EndDate = DateTime.Now.AddDays(1)},
                new OffersData {Name = "test 2", DiscountTypeId = (int)DiscountType.AMOUNT, Amount = 20, Description = "some long text for description", EndDate = DateTime.Now.AddDays(1)},
                new OffersData {Name = "test 3", DiscountTypeId = (int)DiscountType.PERCENTAGE, Amount = 20, Description = "some long text for description", EndDate = DateTime.Now.AddDays(1)},
                new OffersData {Name = "test 4", DiscountTypeId = (int)DiscountType.PERCENTAGE, Amount = 20, Description = "some long text for description", EndDate = DateTime.Now.AddDays(1)},
                new OffersData {Name = "test 5", DiscountTypeId = (int)DiscountType.PERCENTAGE, Amount = 20, Description = "some long text for description ome long text for description ome long text for description ome long text for description", EndDate = DateTime.Now.AddDays(1)},
                new OffersData {Name = "test 1", DiscountTypeId = (int)DiscountType.AMOUNT, Amount = 20, Description = "some long text for description", EndDate = DateTime.Now.AddDays(1)},
                new OffersData {Name = "test 2", DiscountTypeId = (int)DiscountType.AMOUNT, Amount = 20, Description = "some long text for description", EndDate = DateTime.Now.AddDays(1)},
                new OffersData {Name = "test 3", DiscountTypeId = (int)DiscountType.PERCENTAGE, Amount = 20, Description = "some long text for description", EndDate = DateTime.Now.AddDays(1)},
                new OffersData {Name = "test 4", DiscountTypeId = (int)DiscountType.PERCENTAGE, Amount = 20, Description = "some long text for description", EndDate = DateTime.Now.AddDays(1)},
                new OffersData {Name = "test 5", DiscountTypeId = (int)DiscountType.PERCENTAGE, Amount = 20, Description = "some long text for description ome long text for description ome long text for description ome long text for description", EndDate = DateTime.Now.AddDays(1)}
            };

            /// <summary>
            /// Three reload options whose amount and bonus are both plain display text, so nothing
            /// here computes a bonus from an amount.
            /// </summary>
            public ObservableCollection<ReloadData> Reloads { get; set; } = new ObservableCollection<ReloadData>
            {
                new ReloadData
                {
                    // The currency symbol is part of the string, so the value is shown as given
                    // rather than formatted from a number.
                    Amount = "$10",
                    Description = "$0.50 Bonus"
                },
                new ReloadData
                {
                    Amount = "$20",
                    Description = "$1.00 Bonus"
                },
                new ReloadData
                {
                    Amount = "$50",
                    Description = "$2.00 Bonus"
                }
            };
        }
    }

    /// <summary>
    /// A design-time offer: the API's offer with its amount text.
    /// </summary>
    public class OffersData : GetDiscountsResponse
    {
    }
}
