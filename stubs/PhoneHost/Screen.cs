// The phone's screen and touch as text: what is on top (the top popup, else the current page of
// the selected tab, through the navigation and modal stacks), listed line by line, and what a
// tap, typing, a switch or a picker does there, as the Android renderers (DeviceApp.Droid) do it. A data-field
// cell shows the text its canvases draw, a tappable image its file; a page carousel lists its pages
// ("NAME: 1 *2 3", picked by number as a swipe selects one; "page" picks the first carousel).
// A long-pressed row shows its context actions; pickers of one name are numbered (NAME#N); a check
// image shows [x] or [ ]; DeviceApp.Droid's CustomListViewRenderer's part: a CustomListView lists ListItem's
// rows, a drag reorders them and reports the order to its Listener.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using DeviceApp.View;
using DeviceApp.View.Controls;
using DeviceApp.View.DataFieldLayouts;
using DeviceApp.View.MenuItems;
using DeviceApp.Resource;
using Refractored.XamForms.PullToRefresh;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using ActionSheetArguments = Xamarin.Forms.Internals.ActionSheetArguments;
using AlertArguments = Xamarin.Forms.Internals.AlertArguments;
using CheckBox = DeviceApp.View.Controls.CheckBox;
using PromptArguments = Xamarin.Forms.Internals.PromptArguments;

namespace PhoneHost
{
    public static class Screen
    {
        public static readonly Rectangle Bounds = new Rectangle(0, 0, 360, 640);
        static readonly HashSet<Page> Shown = new HashSet<Page>();
        static readonly Dictionary<Element, string> Names = new Dictionary<Element, string>();
        /// <summary>The renderer's copy of each CustomListView's ListItem, which a drag reorders.</summary>
        static readonly ConditionalWeakTable<CustomListView, List<string>> Rows = new ConditionalWeakTable<CustomListView, List<string>>();

        /// <summary>The row long-pressed last: its context actions show until the next command.</summary>
        public static Cell Held;

        static Page Main => Application.Current?.MainPage;

        /// <summary>The pages shown, outermost first (popups aside): the modal or main page down to the current page.</summary>
        static List<Page> Chain()
        {
            var chain = new List<Page>();
            var modal = Main?.Navigation.ModalStack;
            for (var page = modal?.Count > 0 ? modal[modal.Count - 1] : Main; page != null;)
            {
                chain.Add(page);
                page = page is IPageContainer<Page> container ? container.CurrentPage : (page as FlyoutPage)?.Detail;
            }
            return chain;
        }

        public static Page Top()
        {
            var popups = PopupNavigation.Instance.PopupStack;
            return popups.Count > 0 ? popups[popups.Count - 1] : Chain().LastOrDefault();
        }

        /// <summary>What the platform does as pages come and go: layout, then OnDisappearing and OnAppearing.</summary>
        public static void Sync()
        {
            var chain = Chain();
            if (chain.Count > 0 && chain[0].Bounds != Bounds)
                chain[0].Layout(Bounds);
            foreach (var gone in Shown.Where(page => !chain.Contains(page)).Reverse().ToList())
            {
                gone.SendDisappearing();
                Shown.Remove(gone);
            }
            foreach (var page in chain.Where(Shown.Add))
                page.SendAppearing();
        }

        public static string Show()
        {
            var text = new StringBuilder();
            Names.Clear();
            if (Main is TabbedPage tabs && Main.Navigation.ModalStack.Count == 0)
                text.AppendLine("tabs: " + string.Join(" | ", tabs.Children.Select((tab, i) => (tab == tabs.CurrentPage ? "*" : "") + (i + 1) + " " + tab.Title)));
            var top = Top();
            if (top == null)
                return text.Append("(no page)").ToString();
            text.AppendLine($"# {top.Title} ({top.GetType().Name})" + string.Concat(top.ToolbarItems.Select(item => " [" + TextOf(item) + "]")));
            List(top, text);
            if (Held != null && Visible(top).Contains(Held))
                text.AppendLine("actions: " + Buttons(Held.ContextActions.Select(TextOf).ToArray()));
            lock (Platform.Dialogs)
                foreach (var dialog in Platform.Dialogs)
                    text.AppendLine(dialog switch
                    {
                        AlertArguments a => "alert: " + Heading(a.Title, a.Message) + Buttons(a.Accept, a.Cancel),
                        ActionSheetArguments s => "action sheet: " + Heading(s.Title) + Buttons(s.Buttons.Prepend(s.Destruction).Append(s.Cancel).ToArray()),
                        PromptArguments p => "prompt: " + Heading(p.Title, p.Message, $"\"{p.InitialValue}\"") + Buttons(p.Accept, p.Cancel),
                        _ => "",
                    });
            return text.ToString().TrimEnd();
        }

        static string Heading(params string[] parts) => string.Concat(parts.Where(p => !string.IsNullOrEmpty(p)).Select(p => p + " "));

        static string Buttons(params string[] buttons) => string.Concat(buttons.Where(b => b != null).Select(b => "[" + b + "]"));

        static void List(Element element, StringBuilder text)
        {
            var line = element switch
            {
                VisualElement v when Unseen(v) => "",
                ViewCell { View: var view } when Unseen(view) => "",
                Label label => TextOf(label),
                Button button => "[" + TextOf(button) + "]",
                InputView input => $"{NameOf(input)}: \"{input.Text}\"",
                Switch s => $"{NameOf(s)}: {(s.IsToggled ? "on" : "off")}",
                CheckBox box => $"{NameOf(box)}: {(box.Checked ? "[x]" : "[ ]")}",
                Picker picker => $"{NumberedName(picker)}: {(picker.SelectedIndex >= 0 ? picker.Items[picker.SelectedIndex] : "")} v",
                Slider slider => $"{NameOf(slider)}: {slider.Value} ({slider.Minimum}-{slider.Maximum})",
                CustomListView list => string.Join("\n", RowsOf(list).Select((row, i) => $"- {AppResources.Priority}{i + 1}  {row}")),
                DatePicker date => $"{NameOf(date)}: {date.Date:yyyy-MM-dd} v",
                Cell cell => "- " + TextOf(cell),
                DataFieldLayoutCell cell => "[" + TextOf(cell) + "]",
                TapEffectImageView image => "[" + TextOf(image) + "]",
                Image image when image.GestureRecognizers.Count > 0 => "[" + TextOf(image) + "]",
                Image image => CheckOf(image) ?? "",
                DataFieldPagesViewBase pages => NameOf(pages) + ": " + string.Join(" ", pages.Items.Select((p, i) => (i == pages.SelectedIndex ? "*" : "") + (i + 1))),
                WebView web => "web: " + (web.Source as UrlWebViewSource)?.Url,
                ProgressBar bar => $"progress: {Math.Round(bar.Progress * 100)}%",
                _ => null,
            };
            if (!string.IsNullOrWhiteSpace(line))
                text.AppendLine(line);
            if (line == null)
                foreach (var child in Children(element))
                    List(child, text);
        }

        /// <summary>The children in screen order; a list's rows are its cells, a cell's child its view.</summary>
        static IEnumerable<Element> Children(Element element)
        {
            foreach (var field in element.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
                if (field.DeclaringType.Assembly != typeof(Element).Assembly && field.GetValue(element) is Element named && !field.Name.Contains('<'))
                    Names.TryAdd(named, field.Name);
            return element switch
            {
                ListView list => new[] { ((IListViewController)list).HeaderElement }.Concat(list.TemplatedItems).Append(((IListViewController)list).FooterElement).Where(e => e != null),
                TableView table => table.Root.SelectMany(section => section),
                ViewCell cell => new[] { cell.View },
                _ => ((IElementController)element).LogicalChildren,
            };
        }

        /// <summary>Hidden, or shrunk to no height (C019, G008 and the search page's "Dummy" rows).</summary>
        static bool Unseen(Element element) => element is VisualElement v && (!v.IsVisible || v.HeightRequest == 0);

        static IEnumerable<Element> Visible(Element element) =>
            Unseen(element) || element is Label { TextColor: var c } && c == Color.Transparent // drawn unseen (G003's idle log rows)
                ? Enumerable.Empty<Element>() : Children(element).SelectMany(Visible).Prepend(element);

        /// <summary>The visible elements in screen order, each after its children: the innermost match comes first.</summary>
        static IEnumerable<Element> InnermostFirst(Element element) =>
            Unseen(element) ? Enumerable.Empty<Element>() : Children(element).SelectMany(InnermostFirst).Append(element);

        static string NameOf(Element element) =>
            Names.TryGetValue(element, out var name) ? name : (element as InputView)?.Placeholder ?? (element as Picker)?.Title ?? element.GetType().Name;

        static string TextOf(Element element) => string.Join(" | ", Visible(element).Select(e => e switch
        {
            Label label => label.FormattedText?.ToString() ?? label.Text,
            Button button => string.IsNullOrEmpty(button.Text) ? (button.ImageSource as FileImageSource)?.File : button.Text,
            TextCell cell => (cell.Text + " " + cell.Detail).Trim(),
            TapEffectImageView image => (image.Source as FileImageSource)?.File,
            Image image => CheckOf(image) ?? (image.GestureRecognizers.Count > 0 ? (image.Source as FileImageSource)?.File : null),
            MenuItem item => string.IsNullOrEmpty(item.Text) ? (item.IconImageSource as FileImageSource)?.File : item.Text,
            AbsoluteLayout drawn when drawn.GetType().GetProperty("Text")?.GetValue(drawn) is string text => text,
            _ => null,
        }).Where(t => !string.IsNullOrWhiteSpace(t)));

        /// <summary>A check image's state: the tick or box it shows, or its empty place (C008/C023's rows).</summary>
        static string CheckOf(Image image)
        {
            bool IsTick(object source) => source is "Check.png" || (source as FileImageSource)?.File == "Check.png";
            var file = (image.Source as FileImageSource)?.File;
            if (IsTick(image.Source) || file == "p0027_box.png")
                return "[x]";
            return file == "p0026_box.png" || image.Triggers.OfType<DataTrigger>().SelectMany(t => t.Setters).Any(s => IsTick(s.Value)) ? "[ ]" : null;
        }

        static List<Picker> Pickers(string name) => Visible(Top()).OfType<Picker>().Where(p => NameOf(p).Equals(name, StringComparison.OrdinalIgnoreCase)).ToList();

        /// <summary>The picker's name, with its number among the pickers of that name when there are more.</summary>
        static string NumberedName(Picker picker)
        {
            var same = Pickers(NameOf(picker));
            return NameOf(picker) + (same.Count > 1 ? "#" + (same.IndexOf(picker) + 1) : "");
        }

        static List<string> RowsOf(CustomListView list) => Rows.GetValue(list, l => new List<string>(l.ListItem));

        /// <summary>The item that is the key, else the first that holds it; -1 when none.</summary>
        static int IndexOf(IEnumerable<string> items, string key)
        {
            var list = items.ToList();
            var exact = list.FindIndex(i => i.Equals(key, StringComparison.OrdinalIgnoreCase));
            return exact >= 0 ? exact : list.FindIndex(i => i.Contains(key, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Whether the element's name, placeholder, title or text is the key (exact), or holds it.</summary>
        static bool Matches(Element element, string key, bool exact) =>
            new[] { Names.GetValueOrDefault(element), (element as InputView)?.Placeholder, (element as Picker)?.Title, TextOf(element), exact ? NameOf(element) : null }
                .Any(t => t != null && (exact ? t.Equals(key, StringComparison.OrdinalIgnoreCase) : t.Contains(key, StringComparison.OrdinalIgnoreCase)));

        /// <summary>The innermost visible element that is the key (else holds it) and holds a usable T, or is one.</summary>
        static T Find<T>(string key, Func<T, bool> usable = null) where T : class =>
            new[] { true, false }.SelectMany(exact => InnermostFirst(Top()).Where(e => Matches(e, key, exact)))
                .Select(e => Visible(e).OfType<T>().FirstOrDefault(usable ?? (_ => true))).FirstOrDefault(found => found != null);

        /// <summary>What a tap on the element does on the phone (the control's or renderer's part); null when nothing.</summary>
        static Action TapOf(Element element)
        {
            switch (element)
            {
                case VisualElement v when !v.IsEnabled: return null;
                case Button button: return button.SendClicked;
                case MenuItem item: return ((IMenuItemController)item).Activate;
                case AbsMenuItem menu when menu.canLineTap && !menu.IsGrayOut && !menu.IsDisableTapped: return menu.OnSingleTap;
                case MenuItemView menu: return menu.OnLongPress;
                case TapEffectImageView image: return image.OnClick;
                case DataFieldLayoutCell cell: return () => { cell.OnTouched(); cell.OnReleased(); };
                case Cell cell when cell.Parent is ListView list: return () => list.NotifyRowTapped(list.TemplatedItems.IndexOf(cell), cell);
                case Cell cell when cell.Parent is TableView table: return () => ((ITableViewController)table).Model.RowSelected(cell);
                case View view when view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer tap:
                    return () => tap.SendTapped(view);
            }
            return null;
        }

        public static string Tap(string text)
        {
            var top = Top();
            var actions = (IEnumerable<Element>)Held?.ContextActions ?? Enumerable.Empty<Element>();
            Held = null;
            var tap = new[] { true, false }.SelectMany(exact => actions.Concat(InnermostFirst(top)).Concat(top.ToolbarItems).Where(e => TapOf(e) != null && Matches(e, text, exact))).FirstOrDefault();
            if (tap == null)
                return $"nothing to tap holds \"{text}\"";
            TapOf(tap)();
            return null;
        }

        /// <summary>A long press on the row that holds the text: its context actions show.</summary>
        public static string Hold(string text)
        {
            Held = new[] { true, false }.SelectMany(exact => InnermostFirst(Top()).OfType<Cell>().Where(c => c.ContextActions.Count > 0 && Matches(c, text, exact))).FirstOrDefault();
            return Held == null ? $"no row with actions holds \"{text}\"" : null;
        }

        /// <summary>A drag of the slider's thumb to the value.</summary>
        public static string Slide(string name, string value)
        {
            var slider = Find<Slider>(name);
            if (slider == null || !double.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var to))
                return slider == null ? $"no slider \"{name}\"" : "slide NAME VALUE";
            ((ISliderController)slider).SendDragStarted();
            slider.Value = to;
            ((ISliderController)slider).SendDragCompleted();
            return null;
        }

        /// <summary>A drag of the reorderable list's row to the position (1-based); the new order goes to the list's Listener.</summary>
        public static string Drag(string row, string position)
        {
            var list = InnermostFirst(Top()).OfType<CustomListView>().FirstOrDefault();
            var rows = list == null ? null : RowsOf(list);
            var from = rows == null ? -1 : IndexOf(rows, row);
            if (from < 0 || !int.TryParse(position, out var to) || to < 1 || to > rows.Count)
                return $"no row \"{row}\" to drag to {position}";
            var moved = rows[from];
            rows.RemoveAt(from);
            rows.Insert(to - 1, moved);
            list.Listener.OnSort(rows);
            return null;
        }

        /// <summary>The pull-down gesture on the page's pull-to-refresh content.</summary>
        public static string Pull()
            => InnermostFirst(Top()).OfType<PullToRefreshLayout>().FirstOrDefault()?.Pull() == true ? null : "nothing to pull";

        public static string Tab(int number)
        {
            if (!(Main is TabbedPage tabs) || number < 1 || number > tabs.Children.Count)
                return "no tab " + number;
            if (PopupNavigation.Instance.PopupStack.Count > 0 || Main.Navigation.ModalStack.Count > 0)
                return "the tab bar is covered";
            tabs.CurrentPage = tabs.Children[number - 1];
            return null;
        }

        public static string Type(string name, string text)
        {
            var input = Find<InputView>(name);
            if (input == null)
                return $"no entry \"{name}\"";
            input.Text = text;
            (input as Entry)?.SendCompleted();
            return null;
        }

        public static string Toggle(string name)
        {
            var element = Find<Element>(name, e => e is Switch || e is CheckBox);
            switch (element)
            {
                case Switch s: s.IsToggled = !s.IsToggled; return null;
                case CheckBox box: TapOf(box)?.Invoke(); return null;
            }
            return $"no switch \"{name}\"";
        }

        public static string Pick(string name, string item)
        {
            if (Find<DatePicker>(name) is DatePicker date && DateTime.TryParse(item, out var day))
            {
                date.Date = day;
                return null;
            }
            var pages = Find<DataFieldPagesViewBase>(name) ?? (name == "page" ? InnermostFirst(Top()).OfType<DataFieldPagesViewBase>().FirstOrDefault() : null);
            if (pages != null && int.TryParse(item, out var number) && number >= 1 && number <= pages.Items.Count)
            {
                pages.SelectedIndex = number - 1;
                return null;
            }
            var numbered = System.Text.RegularExpressions.Regex.Match(name, @"^(.+)#(\d+)$");
            var picker = numbered.Success ? Pickers(numbered.Groups[1].Value).ElementAtOrDefault(int.Parse(numbered.Groups[2].Value) - 1) : Find<Picker>(name);
            var index = picker == null ? -1 : IndexOf(picker.Items, item);
            if (index < 0)
                return picker == null ? $"no picker \"{name}\"" : $"\"{item}\" is not in {NameOf(picker)}";
            picker.SelectedIndex = index;
            return null;
        }

        /// <summary>Presses a button of the dialog on top.</summary>
        public static string Answer(string text)
        {
            object dialog;
            lock (Platform.Dialogs)
                dialog = Platform.Dialogs.LastOrDefault();
            bool Is(string button) => button != null && button.Equals(text, StringComparison.OrdinalIgnoreCase);
            switch (dialog)
            {
                case AlertArguments a when Is(a.Accept) || Is(a.Cancel): a.SetResult(Is(a.Accept)); return null;
                case ActionSheetArguments s when s.Buttons.Append(s.Cancel).Append(s.Destruction).FirstOrDefault(Is) is string pressed: s.SetResult(pressed); return null;
                case PromptArguments p: p.SetResult(Is(p.Cancel) ? null : Is(p.Accept) ? p.InitialValue ?? "" : text); return null;
            }
            return dialog == null ? "no dialog is open" : $"the dialog has no button \"{text}\"";
        }

        /// <summary>
        /// The title bar's back arrow when it shows (it pops the page); else the phone's back key,
        /// which MainActivity passes on only while the app allows it.
        /// </summary>
        public static async Task<string> Back(bool backKeyAllowed)
        {
            var nav = Chain().OfType<NavigationPage>().LastOrDefault();
            var page = nav?.CurrentPage;
            if (PopupNavigation.Instance.PopupStack.Count == 0 && nav?.Navigation.NavigationStack.Count > 1
                && NavigationPage.GetHasNavigationBar(page) && NavigationPage.GetHasBackButton(page))
            {
                await nav.PopAsync();
                return null;
            }
            if (!backKeyAllowed)
                return "(the back key does nothing here: App.AllowBackButton is false)";
            var modal = Main.Navigation.ModalStack;
            return (modal.Count > 0 ? modal[modal.Count - 1] : Main).SendBackButtonPressed() ? null : "(the app goes to the background)";
        }
    }
}
