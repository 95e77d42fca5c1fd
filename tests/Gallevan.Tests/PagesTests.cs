using System.Reflection;
using Gallevan.Mobile.Core;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xunit;

namespace Gallevan.Tests
{
    public class PagesTests
    {
        /// <summary>
        /// Each page is built as the navigation builds it, inside FormsApp and its merged
        /// resources: a missing style, resource or control throws while its XAML loads.
        /// </summary>
        [Fact]
        public void EveryPageWithAViewModelOpens()
        {
            using var app = new TestApp();
            var pages = typeof(FormsApp).Assembly.GetTypes()
                .Where(t => t.Namespace == "Gallevan.Mobile.Core.Pages" && typeof(IMvxPage).IsAssignableFrom(t) && !t.IsAbstract)
                .ToList();
            Assert.True(pages.Count >= 25);

            foreach (var pageType in pages)
            {
                var page = (Page)Activator.CreateInstance(pageType);
                Assert.NotNull(page);
            }
        }
    }
}
