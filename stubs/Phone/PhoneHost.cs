// Phone stand-in: sets the app up as a platform head does, then shows the page on top as text and
// carries out a user's typed commands (see the README).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Acr.UserDialogs;
using Gallevan.Mobile.Core;
using Gallevan.Mobile.Core.Services;
using MvvmCross;
using MvvmCross.Forms.Presenters;
using MvvmCross.IoC;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using ZXing.Net.Mobile.Forms;

namespace Gallevan.Phone
{
    public class PhoneHost
    {
        private readonly TextWriter _out;

        public PhoneHost(TextWriter output)
        {
            _out = output;
            MainThread = new MainThread();
            Dialogs = new PhoneDialogs(Print);
            MainThread.IsWaitingForUser = () => Dialogs.HasPending;
        }

        public MainThread MainThread { get; }

        public PhoneDialogs Dialogs { get; }

        public Application FormsApplication { get; private set; }

        public void Print(string line)
        {
            lock (_out)
                _out.WriteLine(line);
        }

        /// <summary>
        /// What a phone head does at launch: platform and device services, the log provider and
        /// dialogs, MvvmCross with the app, the Forms application, then the registered app start.
        /// </summary>
        public void Start()
        {
            SynchronizationContext.SetSynchronizationContext(MainThread);
            Device.PlatformServices = new PhonePlatformServices(MainThread, Print);
            Device.Info = new PhoneDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, PhoneSystemResources>();

            Mvx.IoCProvider = new MvxIoCProvider();
            Mvx.IoCProvider.RegisterSingleton<IMvxLogProvider>(new PhoneLogProvider());
            Mvx.IoCProvider.RegisterSingleton<IBrightnessService>(new PhoneBrightness(Print));
            Mvx.IoCProvider.RegisterSingleton<ILocalizeService>(new PhoneLocalize());
            UserDialogs.Instance = Dialogs;
            Xamarin.Essentials.Launcher.OpenHandler = uri => Print($"[open] {uri}");

            MvxFormsSetup.InitializeFramework(new MvxApp());
            FormsApplication = new FormsApp();
            var start = MvxFormsSetup.Start(FormsApplication);
            MainThread.RunUntilIdle();
            if (start.IsFaulted)
                Print($"[error] {start.Exception.GetBaseException().Message}");
        }

        /// <summary>
        /// Carries out one typed command, then lets the app's queued work run.
        /// </summary>
        public void Execute(string line)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
                return;
            var space = line.IndexOf(' ');
            var command = space < 0 ? line : line.Substring(0, space);
            var rest = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
            // As a phone's runtime would in time: what no screen holds any more is collected.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            try
            {
                Run(command.ToLowerInvariant(), rest);
            }
            catch (Exception ex)
            {
                Print($"[error] {ex.GetBaseException().GetType().Name}: {ex.GetBaseException().Message}");
            }
            MainThread.RunUntilIdle();
        }

        private void Run(string command, string rest)
        {
            switch (command)
            {
                case "screen":
                    foreach (var text in Screen())
                        Print(text);
                    break;
                case "tap":
                    Tap(Unquote(rest));
                    break;
                case "type":
                    var (entryName, text2) = Split(rest);
                    var entry = Visible().OfType<Entry>().FirstOrDefault(e => Is(e.Placeholder, entryName) || Is(NameOf(e), entryName));
                    if (entry == null)
                        NotFound(entryName);
                    else
                        entry.Text = text2;
                    break;
                case "toggle":
                    var name = Unquote(rest);
                    var toggle = Visible().OfType<Switch>().FirstOrDefault(s => Is(NameOf(s), name) || NearbyTexts(s).Any(t => Is(t, name)));
                    if (toggle == null)
                        NotFound(name);
                    else
                        toggle.IsToggled = !toggle.IsToggled;
                    break;
                case "pick":
                    var (pickerName, item) = Split(rest);
                    var picker = Visible().OfType<Picker>().FirstOrDefault(p => Is(NameOf(p), pickerName) || Is(p.Title, pickerName) || NearbyTexts(p).Any(t => Is(t, pickerName)));
                    var choice = picker?.ItemsSource?.Cast<object>().FirstOrDefault(i => Is(i?.ToString(), item));
                    if (choice == null)
                        NotFound($"{pickerName} {item}");
                    else
                        picker.SelectedItem = choice;
                    break;
                case "tab":
                    var title = Unquote(rest);
                    var tabs = Top as TabbedPage;
                    var tab = tabs?.Children.FirstOrDefault(c => Is(c.Title, title));
                    if (tab == null)
                        NotFound(title);
                    else
                        tabs.CurrentPage = tab;
                    break;
                case "back":
                    ((MvxFormsNavigationService)Mvx.IoCProvider.Resolve<IMvxNavigationService>()).GoBack();
                    break;
                case "ok":
                case "yes":
                case "no":
                    if (!Dialogs.Answer(command != "no"))
                        Print("[no dialog]");
                    break;
                case "web":
                    var url = Unquote(rest);
                    var web = Visible().OfType<WebView>().FirstOrDefault();
                    if (web == null)
                        NotFound("web view");
                    else
                        web.SendNavigating(new WebNavigatingEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url));
                    break;
                case "wait":
                    MainThread.Wait(TimeSpan.FromSeconds(double.Parse(rest, System.Globalization.CultureInfo.InvariantCulture)));
                    break;
                default:
                    Print($"[unknown command] {command}");
                    break;
            }
        }

        private static NavigationPage Navigation => Application.Current?.MainPage as NavigationPage;

        public static Page Top => Navigation?.CurrentPage;

        /// <summary>
        /// The page on top, or the tab it shows.
        /// </summary>
        public static Page Shown => Top is TabbedPage tabbed ? tabbed.CurrentPage : Top;

        /// <summary>
        /// The page on top: its title, the tabs, then each visible element in visual-tree order.
        /// </summary>
        public List<string> Screen()
        {
            var lines = new List<string>();
            var page = Shown;
            if (page == null)
            {
                lines.Add("== (no page) ==");
                return lines;
            }
            var titleView = NavigationPage.GetTitleView(Top);
            var title = titleView != null ? string.Join(" ", Texts(titleView)) : null;
            lines.Add($"== {(string.IsNullOrWhiteSpace(title) ? page.Title ?? Top.Title ?? page.GetType().Name : title)} ==");
            if (Top is TabbedPage tabbed)
                lines.Add("[tabs] " + string.Join(" | ", tabbed.Children.Select(c => c == tabbed.CurrentPage ? $"*{c.Title}*" : c.Title)));
            Walk(page, lines, new List<Element>(), false);
            return lines;
        }

        private List<Element> Visible()
        {
            var elements = new List<Element>();
            if (Shown != null)
                Walk(Shown, new List<string>(), elements, false);
            return elements;
        }

        private readonly Dictionary<Element, (ListView List, int Index, Cell Cell)> _listItems = new Dictionary<Element, (ListView, int, Cell)>();

        private void Walk(Element element, List<string> lines, List<Element> elements, bool insideTap)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            elements.Add(element);

            switch (element)
            {
                case Label label:
                    if (!insideTap && !string.IsNullOrWhiteSpace(TextOf(label)))
                        lines.Add(TextOf(label));
                    return;
                case Entry entry:
                    var shown = entry.IsPassword ? new string('*', (entry.Text ?? "").Length) : entry.Text;
                    lines.Add($"[entry {entry.Placeholder ?? NameOf(entry)}] {shown}");
                    return;
                case Switch toggle:
                    lines.Add($"[switch {NameOf(toggle) ?? NearbyTexts(toggle).FirstOrDefault()}] {(toggle.IsToggled ? "on" : "off")}{(toggle.IsEnabled ? "" : " (disabled)")}");
                    return;
                case Picker picker:
                    lines.Add($"[picker {picker.Title ?? NameOf(picker)}] {picker.SelectedItem}");
                    return;
                case Button button:
                    lines.Add($"[button{(button.IsEnabled ? "" : " disabled")}] {ButtonName(button)}");
                    return;
                case ImageButton imageButton:
                    lines.Add($"[button] {NameOf(imageButton)}");
                    return;
                case ZXingBarcodeImageView barcode:
                    lines.Add($"[barcode] {barcode.BarcodeValue}");
                    return;
                case WebView web:
                    lines.Add($"[web] {(web as Gallevan.Mobile.Core.CustomRenderers.GallevanWebView)?.Url ?? (web.Source as UrlWebViewSource)?.Url}");
                    return;
                case ListView list:
                    WalkList(list, lines, elements);
                    return;
                case TableView table:
                    foreach (var section in table.Root)
                        foreach (var cell in section)
                            if (cell is ViewCell viewCell && viewCell.View != null)
                                Walk(viewCell.View, lines, elements, insideTap);
                    return;
            }

            if (!insideTap && element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
            {
                lines.Add("[tap] " + string.Join(" | ", Texts(view)));
                insideTap = true;
            }

            foreach (var child in element.LogicalChildren.ToList())
                Walk(child, lines, elements, insideTap);
        }

        private void WalkList(ListView list, List<string> lines, List<Element> elements)
        {
            if (list.ItemsSource == null || list.ItemTemplate == null)
                return;
            var index = 0;
            foreach (var item in list.ItemsSource)
            {
                var cell = (Cell)list.ItemTemplate.CreateContent();
                cell.BindingContext = item;
                cell.Parent = list;
                if (cell is ViewCell viewCell && viewCell.View != null)
                {
                    lines.Add("[item] " + string.Join(" | ", Texts(viewCell.View)));
                    elements.Add(viewCell.View);
                    _listItems[viewCell.View] = (list, index, cell);
                }
                index++;
            }
        }

        private void Tap(string text)
        {
            _listItems.Clear();
            var visible = Visible();

            var button = visible.OfType<Button>().FirstOrDefault(b => Is(ButtonName(b), text) || Is(NameOf(b), text));
            if (button != null)
            {
                if (!button.IsEnabled)
                    Print($"[disabled] {text}");
                else
                    button.SendClicked();
                return;
            }

            var imageButton = visible.OfType<ImageButton>().FirstOrDefault(b => Is(NameOf(b), text));
            if (imageButton != null)
            {
                imageButton.SendClicked();
                return;
            }

            var tappable = visible.OfType<View>()
                .Where(v => v.GestureRecognizers.OfType<TapGestureRecognizer>().Any() && (Is(NameOf(v), text) || Texts(v).Any(t => Is(t, text))))
                .ToList();
            var target = tappable.FirstOrDefault(v => !tappable.Any(other => other != v && IsInside(other, v)));
            if (target != null)
            {
                foreach (var gesture in target.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                    gesture.SendTapped(target);
                return;
            }

            var row = _listItems.FirstOrDefault(i => Texts((View)i.Key).Any(t => Is(t, text)));
            if (row.Key != null)
            {
                row.Value.List.NotifyRowTapped(row.Value.Index, row.Value.Cell);
                return;
            }

            var list = visible.OfType<ListView>().FirstOrDefault(l => Is(NameOf(l), text));
            if (list != null)
            {
                // A pull on the list: it refreshes.
                list.BeginRefresh();
                return;
            }
            NotFound(text);
        }

        private static bool IsInside(Element element, Element container)
        {
            for (var parent = element.Parent; parent != null; parent = parent.Parent)
                if (parent == container)
                    return true;
            return false;
        }

        /// <summary>
        /// The shown texts of the visible labels and buttons in the element.
        /// </summary>
        private static List<string> Texts(Element element)
        {
            var texts = new List<string>();
            void Collect(Element e)
            {
                if (e is VisualElement v && !v.IsVisible)
                    return;
                if (e is Label label && !string.IsNullOrWhiteSpace(TextOf(label)))
                    texts.Add(TextOf(label).Trim());
                else if (e is Image image && image.Source is FileImageSource file && e == element)
                    texts.Add(file.File);
                else if (e is Button button && !string.IsNullOrWhiteSpace(button.Text))
                    texts.Add(button.Text.Trim());
                foreach (var child in e.LogicalChildren)
                    Collect(child);
            }
            Collect(element);
            return texts;
        }

        private static string ButtonName(Button button)
        {
            return !string.IsNullOrEmpty(button.Text) ? button.Text : NameOf(button) ?? (button.ImageSource as FileImageSource)?.File;
        }

        private static IEnumerable<string> NearbyTexts(Element element) => element.Parent == null ? Enumerable.Empty<string>() : Texts(element.Parent);

        private static string TextOf(Label label)
        {
            if (label.FormattedText != null)
                return string.Concat(label.FormattedText.Spans.Select(s => s.Text));
            return label.Text;
        }

        private static string NameOf(Element element)
        {
            foreach (var page in new[] { Shown, Top }.Where(p => p != null).Distinct())
            {
                var field = page.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                    .FirstOrDefault(f => typeof(Element).IsAssignableFrom(f.FieldType) && f.GetValue(page) == element);
                if (field != null)
                    return field.Name;
            }
            return null;
        }

        private static bool Is(string shown, string wanted) => shown != null && string.Equals(shown.Trim(), wanted.Trim(), StringComparison.OrdinalIgnoreCase);

        private void NotFound(string what) => Print($"[not found] {what}");

        private static string Unquote(string text)
        {
            text = text.Trim();
            return text.Length >= 2 && text.StartsWith("\"") && text.EndsWith("\"") ? text.Substring(1, text.Length - 2) : text;
        }

        /// <summary>
        /// A name (in quotes when it has spaces) and the rest of the line.
        /// </summary>
        private static (string Name, string Remainder) Split(string text)
        {
            text = text.Trim();
            if (text.StartsWith("\""))
            {
                var end = text.IndexOf('"', 1);
                return (text.Substring(1, end - 1), Unquote(text.Substring(end + 1)));
            }
            var space = text.IndexOf(' ');
            return space < 0 ? (text, string.Empty) : (text.Substring(0, space), Unquote(text.Substring(space + 1)));
        }
    }
}
