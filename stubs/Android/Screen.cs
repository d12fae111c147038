// Stand-in for what Android's renderers do for the app, headless: page lifecycle (Appearing and
// Disappearing on tab change, push, pop and modal push/pop), layout of what is shown to the screen size,
// a CarouselView's current item following its position, alerts written out and answered with their accept
// button, a text screen of what is shown, and touch by name or text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Android.OS;
using FFImageLoading.Forms;
using Rg.Plugins.Popup.Services;
using SkiaSharp.Views.Forms;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public sealed class Screen : IDisposable
    {
        readonly Application app;
        readonly HashSet<Element> roots = new HashSet<Element>();
        readonly List<CarouselView> carousels = new List<CarouselView>();
        List<Page> shownChain = new List<Page>();
        VisualElement focused;

        public static Screen Current { get; private set; }

        internal Screen(Application app)
        {
            this.app = app;
            Current = this;
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) =>
            {
                Console.WriteLine($"[alert] {alert.Title}: {alert.Message}");
                // Each alert is answered at once: true whenever it has an accept button, otherwise
                // false. Android instead shows a dialog and waits for the user to press a button.
                alert.SetResult(alert.Accept != null);
            });
            Looper.MainLooper.AddIdleHandler(Sync);
        }

        public void Dispose()
        {
            foreach (var page in Enumerable.Reverse(shownChain))
                page.SendDisappearing();
            shownChain.Clear();
            PopupNavigation.Instance.PopAllAsync();
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            Looper.MainLooper.RemoveIdleHandler(Sync);
            if (Current == this)
                Current = null;
        }

        #region What is shown

        static Rectangle ScreenBounds => new Rectangle(Point.Zero, Device.Info.ScaledScreenSize);

        Page Root => app.NavigationProxy.ModalStack.LastOrDefault() ?? app.MainPage;

        List<Page> Chain()
        {
            var chain = new List<Page>();
            for (var page = Root; page != null; page = (page as IPageContainer<Page>)?.CurrentPage)
                chain.Add(page);
            return chain;
        }

        /// <summary>The page the user sees and touches: the top popup, else the innermost shown page.</summary>
        public Page TopPage => (Page)PopupNavigation.Instance.PopupStack.LastOrDefault() ?? Chain().Last();

        /// <summary>Runs each time the main thread has nothing else to do, as a frame of the renderers.</summary>
        void Sync()
        {
            var chain = Chain();
            foreach (var page in Enumerable.Reverse(shownChain).Where(p => !chain.Contains(p)).ToList())
                page.SendDisappearing();
            var old = shownChain;
            shownChain = chain;
            foreach (var page in chain.Where(p => !old.Contains(p)))
                page.SendAppearing();

            foreach (var root in new[] { app.MainPage }.Concat(app.NavigationProxy.ModalStack).Concat(PopupNavigation.Instance.PopupStack))
            {
                if (root == null)
                    continue;
                if (roots.Add(root))
                {
                    root.DescendantAdded += (sender, e) => Enable(e.Element);
                    Enable(root);
                }
                if (root.Bounds != ScreenBounds)
                    root.Layout(ScreenBounds);
            }

            foreach (var carousel in carousels.Where(c => c.Parent != null))
            {
                var items = carousel.ItemsSource?.Cast<object>().ToList();
                if (items == null || items.Count == 0)
                    continue;
                if (carousel.Position >= items.Count)
                    carousel.Position = 0;
                if (!Equals(carousel.CurrentItem, items[carousel.Position]))
                    carousel.CurrentItem = items[carousel.Position];
            }
        }

        void Enable(Element element)
        {
            if (element is VisualElement visual && !visual.IsPlatformEnabled)
            {
                visual.IsPlatformEnabled = true;
                if (visual is CarouselView carousel)
                    carousels.Add(carousel);
                if (visual is ScrollView scroll)
                {
                    var controller = (IScrollViewController)scroll;
                    controller.ScrollToRequested += (sender, e) =>
                    {
                        // The scroll jumps to its end and finishes at once, even when an animated
                        // scroll was asked for, whereas Android's ScrollView renderer can animate
                        // it over time.
                        controller.SetScrolledPosition(e.ScrollX, e.ScrollY);
                        controller.SendScrollFinished();
                    };
                }
                if (visual is Entry || visual is Editor)
                    visual.FocusChangeRequested += (sender, e) =>
                    {
                        Focus(e.Focus ? visual : null);
                        e.Result = true;
                    };
            }
            if (element is Page page && NavigationPage.GetTitleView(page) is View titleView)
                Enable(titleView);
            foreach (var child in ((IElementController)element).LogicalChildren)
                Enable(child);
        }

        void Focus(VisualElement element)
        {
            if (focused == element)
                return;
            var previous = focused;
            focused = element;
            ((IVisualElementController)previous)?.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
            ((IVisualElementController)element)?.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
        }

        #endregion

        #region Text screen

        /// <summary>The shown page (or the top popup above it) as lines of text.</summary>
        public string Render() => Looper.MainLooper.Invoke(() =>
        {
            var lines = new List<string>();
            if (app.NavigationProxy.ModalStack.Count == 0 && app.MainPage is TabbedPage tabs)
                lines.Add("Tabs: " + string.Join(" | ", tabs.Children.Select(t => t == tabs.CurrentPage ? $"[{t.Title}]" : t.Title)));
            var leaf = Chain().Last();
            lines.Add($"== {leaf.GetType().Name}{(app.NavigationProxy.ModalStack.Count > 0 ? " (modal)" : "")} ==");
            if (NavigationPage.GetTitleView(leaf) is View titleView)
                RenderElement(titleView, lines);
            RenderElement(leaf, lines);
            foreach (var popup in PopupNavigation.Instance.PopupStack)
            {
                lines.Add($"-- popup {popup.GetType().Name} --");
                RenderElement(popup, lines);
            }
            lines.AddRange(global::Android.Widget.Toast.Showing.Select(t => "(toast) " + t));
            return string.Join(Environment.NewLine, lines);
        });

        void RenderElement(Element element, List<string> lines)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            switch (element)
            {
                case Button button:
                    lines.Add($"[{button.Text}]" + (button.IsEnabled ? "" : " (disabled)"));
                    return;
                case Label label:
                    var text = label.FormattedText?.ToString() ?? label.Text;
                    if (!string.IsNullOrWhiteSpace(text))
                        lines.Add(text);
                    return;
                case Entry entry:
                    lines.Add($"{EntryName(entry)}: [{entry.Text}]");
                    return;
                case Stepper stepper:
                    lines.Add($"{NameOf(stepper) ?? "stepper"}: (-) {stepper.Value} (+)");
                    return;
                case CarouselView carousel:
                    var count = carousel.ItemsSource?.Cast<object>().Count() ?? 0;
                    lines.Add($"< {ItemText(carousel.CurrentItem)} > ({(count == 0 ? 0 : carousel.Position + 1)}/{count})");
                    return;
                case ListView list:
                    foreach (var row in Rows(list))
                        lines.Add("- " + row.Text);
                    return;
                case WebView web:
                    var html = (web.Source as HtmlWebViewSource)?.Html ?? "";
                    lines.Add(Regex.Replace(Regex.Replace(html, @"<(script|style)[\s\S]*?</\1>|<[^>]+>", " "), @"\s+", " ").Trim());
                    lines.AddRange(Links(web).Select(l => $"[link {l.Text}]"));
                    return;
                case CachedImage image:
                    if (TappableAncestor(image) != null)
                        lines.Add($"({ImageName(image.Source)})");
                    return;
                case ActivityIndicator indicator:
                    if (indicator.IsRunning)
                        lines.Add("(...)");
                    return;
                case SKCanvasView canvas:
                    lines.Add($"(chart {canvas.Width:0}x{canvas.Height:0})");
                    return;
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
                RenderElement(child, lines);
        }

        static string ItemText(object item) =>
            item == null ? "" : item.GetType().GetProperty("Name")?.GetValue(item)?.ToString() ?? item.ToString();

        static string ImageName(ImageSource source)
        {
            var name = source is FileImageSource file ? file.File : (source as UriImageSource)?.Uri.ToString() ?? "";
            var parts = name.TrimEnd('/').Split('.', '/');
            return parts.Length >= 2 ? parts[parts.Length - 2] + "." + parts[parts.Length - 1] : name;
        }

        class Row
        {
            public ListView List;
            public int Index;
            public Cell Cell;
            public string Text;
        }

        static IEnumerable<Row> Rows(ListView list)
        {
            var items = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            for (var i = 0; i < items.Count; i++)
            {
                var cell = items[i];
                var texts = cell is ViewCell viewCell ? Texts(viewCell.View) : new[] { (cell as TextCell)?.Text };
                yield return new Row { List = list, Index = i, Cell = cell, Text = string.Join(" | ", texts.Where(t => !string.IsNullOrEmpty(t))) };
            }
        }

        static IEnumerable<string> Texts(Element element)
        {
            if (element is Label label)
                yield return label.Text;
            foreach (var child in ((IElementController)element).LogicalChildren)
                foreach (var text in Texts(child))
                    yield return text;
        }

        static IEnumerable<(string Text, string Url)> Links(WebView web) =>
            Regex.Matches((web.Source as HtmlWebViewSource)?.Html ?? "", @"<a\s[^>]*href=""([^""]*)""[^>]*>([\s\S]*?)</a>", RegexOptions.IgnoreCase)
                .Cast<Match>().Select(m => (Regex.Replace(m.Groups[2].Value, "<[^>]+>", "").Trim(), m.Groups[1].Value));

        #endregion

        #region Finding by name or text

        static readonly Dictionary<Type, FieldInfo[]> namedFields = new Dictionary<Type, FieldInfo[]>();

        static FieldInfo[] NamedFields(Type type)
        {
            if (!namedFields.TryGetValue(type, out var fields))
            {
                var list = new List<FieldInfo>();
                for (var t = type; t != null && t.Assembly != typeof(Element).Assembly; t = t.BaseType)
                    list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly).Where(f => typeof(Element).IsAssignableFrom(f.FieldType)));
                namedFields[type] = fields = list.ToArray();
            }
            return fields;
        }

        /// <summary>The x:Name of an element: the field that its XAML root keeps it in.</summary>
        static string NameOf(Element element)
        {
            for (var root = element; root != null; root = root.Parent)
                foreach (var field in NamedFields(root.GetType()))
                    if (field.GetValue(root) == element)
                        return field.Name;
            return null;
        }

        static string EntryName(Entry entry)
        {
            if (entry.Parent is Layout<View> layout)
            {
                var index = layout.Children.IndexOf(entry);
                if (index > 0 && layout.Children[index - 1] is Label label)
                    return label.Text;
            }
            return NameOf(entry) ?? entry.Placeholder;
        }

        static bool Matches(Element element, string target)
        {
            bool Same(string s) => string.Equals(s?.Trim(), target, StringComparison.OrdinalIgnoreCase);
            switch (element)
            {
                case Button button when Same(button.Text): return true;
                case Label label when Same(label.Text): return true;
                case Entry entry when Same(EntryName(entry)) || Same(entry.Placeholder): return true;
                case CachedImage image when Same(ImageName(image.Source)): return true;
            }
            return Same(NameOf(element));
        }

        /// <summary>The element and its shown descendants.</summary>
        static IEnumerable<Element> Walk(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                yield break;
            yield return element;
            foreach (var child in ((IElementController)element).LogicalChildren)
                foreach (var descendant in Walk(child))
                    yield return descendant;
        }

        IEnumerable<Element> Touchable()
        {
            var top = TopPage;
            var elements = Walk(top);
            if (NavigationPage.GetTitleView(top) is View titleView)
                elements = Walk(titleView).Concat(elements);
            return elements;
        }

        Element Find(string target) => Touchable().FirstOrDefault(e => Matches(e, target));

        static View TappableAncestor(Element element)
        {
            for (var e = element; e != null; e = e.Parent)
                if (e is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
                    return view;
            return null;
        }

        /// <summary>The first T in the found element, else in its nearest ancestor that holds one.</summary>
        T FindNear<T>(string target) where T : Element
        {
            var element = target == null ? TopPage : Find(target);
            for (var e = element; e != null; e = e.Parent)
            {
                var found = Walk(e).OfType<T>().FirstOrDefault();
                if (found != null)
                    return found;
            }
            return null;
        }

        #endregion

        #region Touch

        /// <summary>Taps a button, a view with a tap gesture, a list row or a web link, found by name or text.</summary>
        public string Tap(string target) => Looper.MainLooper.Invoke(() =>
        {
            var element = Find(target);
            if (element is Button button)
            {
                if (!button.IsEnabled)
                    return $"'{target}' is disabled";
                ((IButtonController)button).SendClicked();
                return null;
            }
            if (element != null && TappableAncestor(element) is View tappable)
            {
                foreach (var gesture in tappable.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                    gesture.SendTapped(tappable);
                return null;
            }
            var row = Touchable().OfType<ListView>().SelectMany(Rows).FirstOrDefault(r => r.Text.IndexOf(target, StringComparison.OrdinalIgnoreCase) >= 0);
            if (row != null)
            {
                row.List.NotifyRowTapped(row.Index, row.Cell);
                return null;
            }
            foreach (var web in Touchable().OfType<WebView>())
            {
                var link = Links(web).FirstOrDefault(l => string.Equals(l.Text, target, StringComparison.OrdinalIgnoreCase));
                if (link.Url != null)
                {
                    // As a web view does, the link is taken relative to the page's base URL.
                    var url = web.Source is HtmlWebViewSource { BaseUrl: string baseUrl } ? new Uri(new Uri(baseUrl), link.Url).AbsoluteUri : link.Url;
                    var controller = (IWebViewController)web;
                    var navigating = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, web.Source, url);
                    controller.SendNavigating(navigating);
                    if (!navigating.Cancel)
                        controller.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, web.Source, url, WebNavigationResult.Success));
                    return null;
                }
            }
            return $"nothing to tap: '{target}'";
        });

        /// <summary>Long-presses a list row and taps an item of its context menu.</summary>
        public string Menu(string rowText, string item) => Looper.MainLooper.Invoke(() =>
        {
            var row = Touchable().OfType<ListView>().SelectMany(Rows).FirstOrDefault(r => r.Text.Contains(rowText));
            var menuItem = row?.Cell.ContextActions.FirstOrDefault(m => m.Text == item);
            if (menuItem == null)
                return $"no menu item '{item}' on '{rowText}'";
            ((IMenuItemController)menuItem).Activate();
            return null;
        });

        /// <summary>Focuses an entry (the one focused before loses focus) and types its text.</summary>
        public string Type(string target, string text) => Looper.MainLooper.Invoke(() =>
        {
            var entry = Touchable().OfType<Entry>().FirstOrDefault(e => Matches(e, target));
            if (entry == null)
                return $"no entry '{target}'";
            Focus(entry);
            entry.Text = text;
            return null;
        });

        public string Step(string target, double value) => Looper.MainLooper.Invoke(() =>
        {
            var stepper = FindNear<Stepper>(target);
            if (stepper == null)
                return $"no stepper at '{target}'";
            stepper.Value = value;
            return null;
        });

        public string Swipe(string target, int position) => Looper.MainLooper.Invoke(() =>
        {
            var carousel = FindNear<CarouselView>(target);
            if (carousel == null)
                return "no carousel";
            carousel.Position = position;
            return null;
        });

        public string Tab(string target) => Looper.MainLooper.Invoke(() =>
        {
            var tabs = app.MainPage as TabbedPage;
            var page = int.TryParse(target, out var number)
                ? tabs?.Children.ElementAtOrDefault(number - 1)
                : tabs?.Children.FirstOrDefault(t => string.Equals(t.Title, target, StringComparison.OrdinalIgnoreCase));
            if (page == null)
                return $"no tab '{target}'";
            tabs.CurrentPage = page;
            return null;
        });

        /// <summary>The back button: closes the top popup, else pops the shown navigation stack, else the modal page.</summary>
        public string Back() => Looper.MainLooper.Invoke(() =>
        {
            if (PopupNavigation.Instance.PopupStack.Count > 0)
                PopupNavigation.Instance.PopAsync();
            else if (Chain().OfType<NavigationPage>().LastOrDefault() is NavigationPage navigation && navigation.StackDepth > 1)
                navigation.PopAsync();
            else if (app.NavigationProxy.ModalStack.Count > 0)
                app.NavigationProxy.PopModalAsync();
            else
                return "nothing to go back to";
            return null;
        });

        /// <summary>One touch command, as the Launcher reads them: "tap X", "type X = text", "step X = 5",
        /// "swipe X = 2" (or "swipe 2"), "menu row = item", "tab X", "back". Returns an error, or null.</summary>
        public string Execute(string command)
        {
            var space = command.IndexOf(' ');
            var verb = space < 0 ? command : command.Substring(0, space);
            var rest = space < 0 ? null : command.Substring(space + 1).Trim();
            var equals = rest?.IndexOf(" =") ?? -1;
            var target = equals < 0 ? rest : rest.Substring(0, equals).Trim();
            var value = equals < 0 ? null : rest.Substring(equals + 2);
            if (value != null && value.StartsWith(" "))
                value = value.Substring(1);
            switch (verb)
            {
                case "tap": return Tap(target);
                case "type": return Type(target, value ?? "");
                case "step": return Step(target, double.Parse(value, System.Globalization.CultureInfo.InvariantCulture));
                case "swipe": return value == null ? Swipe(null, int.Parse(target)) : Swipe(target, int.Parse(value));
                case "menu": return Menu(target, value);
                case "tab": return Tab(target);
                case "back": return Back();
                default: return $"unknown command '{command}'";
            }
        }

        #endregion
    }
}
