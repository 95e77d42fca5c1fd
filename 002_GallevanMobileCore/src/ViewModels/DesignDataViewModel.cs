using System;
using System.Collections.ObjectModel;
using MvvmCross.Commands;

namespace Gallevan.Mobile.Core.ViewModels
{
    public class DesignDataViewModel
    {
        /// <summary>
        /// Lazily built single instance shared by all design-time bindings; the null check does not
        /// lock.
        /// </summary>
        private static DataViewModel dataViewModel;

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
            public ObservableCollection<OffersData> Offers { get; set; } = new ObservableCollection<OffersData>()
            {
                new OffersData {Name = "test 1", DiscountTypeId = 2, Amount = 20, Description = "some long text for description", EndDate = DateTime.Now.AddDays(1)},
                new OffersData {Name = "test 2", DiscountTypeId = 2, Amount = 20, Description = "some long text for description", EndDate = DateTime.Now.AddDays(1)},
                new OffersData {Name = "test 3", DiscountTypeId = 3, Amount = 20, Description = "some long text for description", EndDate = DateTime.Now.AddDays(1)},
                new OffersData {Name = "test 4", DiscountTypeId = 3, Amount = 20, Description = "some long text for description", EndDate = DateTime.Now.AddDays(1)},
                new OffersData {Name = "test 5", DiscountTypeId = 3, Amount = 20, Description = "some long text for description ome long text for description ome long text for description ome long text for description", EndDate = DateTime.Now.AddDays(1)},
                new OffersData {Name = "test 1", DiscountTypeId = 2, Amount = 20, Description = "some long text for description", EndDate = DateTime.Now.AddDays(1)},
                new OffersData {Name = "test 2", DiscountTypeId = 2, Amount = 20, Description = "some long text for description", EndDate = DateTime.Now.AddDays(1)},
                new OffersData {Name = "test 3", DiscountTypeId = 3, Amount = 20, Description = "some long text for description", EndDate = DateTime.Now.AddDays(1)},
                new OffersData {Name = "test 4", DiscountTypeId = 3, Amount = 20, Description = "some long text for description", EndDate = DateTime.Now.AddDays(1)},
                new OffersData {Name = "test 5", DiscountTypeId = 3, Amount = 20, Description = "some long text for description ome long text for description ome long text for description ome long text for description", EndDate = DateTime.Now.AddDays(1)}
            };

            public ObservableCollection<ReloadData> Reloads { get; set; } = new ObservableCollection<ReloadData>
            {
                new ReloadData
                {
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

    public class OffersData
    {
        public string Name { get; set; }
        public decimal Amount { get; set; }
        public string Description { get; set; }
        public DateTime EndDate { get; set; }
        public int DiscountTypeId { get; set; }

        /// <summary>
        /// Discount types 2 and 4 show currency and 3 shows a percentage; with en-US formatting, 20
        /// shows as "$20.00 Off " or "20.0 % Off ".
        /// </summary>
        public string AmountUI
        {
            get
            {
                switch (DiscountTypeId)
                {
                    case 2:
                        return $"{Amount:C} Off ";
                    case 3:
                        return $"{Amount:N1} % Off ";
                    case 4:
                        return $"{Amount:C} Off ";
                    default:
                        // Any other type shows the bare amount with no suffix.
                        return $"{Amount}";
                }
            }
        }
    }
}
