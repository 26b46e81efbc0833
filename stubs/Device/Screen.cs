// Part of the Device stand-in: the phone's screen as text. Every view one can act on gets a number,
// and typed commands (tap N, type N text, back, show) act on the pages as a finger or a scanner would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using NavWMS;
using Xamarin.Forms;

namespace DeviceStandIn
{
    public class Screen
    {
        readonly MainLoop loop = new MainLoop();
        readonly List<Action<string>> actions = new List<Action<string>>();
        StringBuilder text;
        Page shown;
        public App App { get; private set; }

        public Screen()
        {
            loop.AfterEach = EnablePages;
            loop.Run(() => App = new App());
        }

        NavigationPage Navigation => (NavigationPage)App.MainPage;

        public Page CurrentPage => Navigation.Navigation.ModalStack.LastOrDefault() ?? Navigation.CurrentPage;

        /// <summary>A page sends its alerts once the platform shows it, as on the phone.</summary>
        void EnablePages()
        {
            if (App?.MainPage == null)
                return;
            foreach (Page page in Navigation.Navigation.NavigationStack.Concat(Navigation.Navigation.ModalStack).Append(Navigation))
                page.IsPlatformEnabled = true;
            if (CurrentPage != shown)
            {
                ((IPageController)shown)?.SendDisappearing();
                shown = CurrentPage;
                ((IPageController)shown).SendAppearing();
            }
        }

        /// <summary>Runs one command line; returns the alerts it raised, then the screen.</summary>
        public string Command(string line)
        {
            Host.Alerts.Clear();
            string[] words = (line ?? "").Trim().Split(' ', 3);
            int n = 0;
            bool numbered = words.Length > 1 && int.TryParse(words[1], out n) && n >= 1 && n <= actions.Count;
            switch (words[0])
            {
                case "tap" when numbered:
                    loop.Run(() => actions[n - 1](null));
                    break;
                case "type" when numbered:
                    loop.Run(() => actions[n - 1](words.Length > 2 ? words[2] : ""));
                    break;
                case "back":
                    loop.Run(() =>
                    {
                        // Back pops the page directly, so a page's OnBackButtonPressed override is
                        // never asked, unlike the Android back button, which goes through it and
                        // can cancel the pop.
                        if (Navigation.Navigation.ModalStack.Count > 0)
                            Navigation.Navigation.PopModalAsync();
                        else
                            Navigation.PopAsync();
                    });
                    break;
                case "show":
                case "":
                    break;
                default:
                    Host.Out.WriteLine("Commandes : tap N, type N texte, back, show, quit");
                    break;
            }
            string screen = Show();
            Host.Out.Write(screen);
            return Host.Alerts + screen;
        }

        public string Show()
        {
            loop.Run(() => { });
            actions.Clear();
            text = new StringBuilder();
            Page page = CurrentPage;
            text.AppendLine("=== " + page.Title + " ===");
            if (page is ContentPage content && content.Content != null)
                Write(content.Content, "");
            return text.ToString();
        }

        int Number(Action<string> action)
        {
            actions.Add(action);
            return actions.Count;
        }

        static string Shown(string s) => new string((s ?? "").Select(c => c >= '\uf000' && c <= '\uf8ff' ? '#' : c).ToArray());

        /// <summary>The texts a view shows, for a row or a tappable group.</summary>
        static IEnumerable<string> Texts(Element e)
        {
            if (e is VisualElement v && !v.IsVisible)
                yield break;
            if (e is Label l && !string.IsNullOrEmpty(l.Text))
                yield return Shown(l.Text) + (l.TextColor != Color.Default && l.TextColor != Color.Black ? " (" + l.TextColor.ToHex() + ")" : "");
            if (e is Image i && i.Source is FileImageSource f)
                yield return "image " + f.File;
            foreach (Element child in ((IElementController)e).LogicalChildren)
                foreach (string t in Texts(child))
                    yield return t;
        }

        static View Realize(DataTemplate template, object item, BindableObject container)
        {
            if (template is DataTemplateSelector selector)
                template = selector.SelectTemplate(item, container);
            object content = template.CreateContent();
            View view = content is ViewCell cell ? cell.View : (View)content;
            ((BindableObject)content).BindingContext = item;
            return view;
        }

        void Write(Element e, string indent)
        {
            if (e is VisualElement visual && !visual.IsVisible)
                return;
            if (e is Entry locked && !locked.IsEnabled)
            {
                text.AppendLine(indent + "saisie : " + locked.Text + " (verrouillée)");
                return;
            }
            var tap = (e as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
            if (tap != null)
            {
                text.AppendLine(indent + "[" + Number(_ => tap.SendTapped((View)e)) + "] " + string.Join(" ", Texts(e)));
                return;
            }
            switch (e)
            {
                case Button b:
                    IButtonController controller = b;
                    text.AppendLine(indent + "[" + Number(_ => { controller.SendPressed(); controller.SendReleased(); controller.SendClicked(); })
                                    + "] bouton " + Shown(b.Text));
                    return;
                case Entry entry:
                    // The whole text is set in one assignment, so TextChanged fires once and
                    // Completed follows at once; on a phone TextChanged fires at each keystroke
                    // and Completed only when the user presses return.
                    text.AppendLine(indent + "[" + Number(t => { if (t == null) return; entry.Text = t; ((IEntryController)entry).SendCompleted(); })
                                    + "] saisie : " + (entry.IsPassword ? new string('*', (entry.Text ?? "").Length) : entry.Text));
                    return;
                case SearchBar search:
                    text.AppendLine(indent + "[" + Number(t => { if (t == null) return; search.Text = t; ((ISearchBarController)search).OnSearchButtonPressed(); })
                                    + "] recherche : " + search.Text);
                    return;
                case Label _:
                case Image _:
                    foreach (string t in Texts(e))
                        text.AppendLine(indent + t);
                    return;
                case ListView list:
                    if (list.Header is View header)
                        text.AppendLine(indent + "  " + string.Join(" | ", Texts(header)));
                    // A row tap only sets SelectedItem: ItemTapped is never raised, and tapping
                    // the row already selected raises nothing, whereas a tap on a device ListView
                    // raises ItemTapped each time.
                    foreach (object item in list.ItemsSource ?? new object[0])
                        text.AppendLine(indent + "  [" + Number(_ => list.SelectedItem = item) + "] "
                                        + string.Join(" | ", Texts(Realize(list.ItemTemplate, item, list))));
                    return;
                case CollectionView collection:
                    foreach (object group in collection.ItemsSource ?? new object[0])
                    {
                        IEnumerable items = new[] { group };
                        if (collection.IsGrouped)
                        {
                            text.AppendLine(indent + "  " + string.Join(" | ", Texts(Realize(collection.GroupHeaderTemplate, group, collection))));
                            items = (IEnumerable)group;
                        }
                        // SelectedItem is set whatever SelectionMode is; on a device a tap selects
                        // nothing when SelectionMode is None.
                        foreach (object item in items)
                            text.AppendLine(indent + "    [" + Number(_ => collection.SelectedItem = item) + "] "
                                            + string.Join(" | ", Texts(Realize(collection.ItemTemplate, item, collection))));
                    }
                    return;
            }
            foreach (Element child in ((IElementController)e).LogicalChildren)
                Write(child, indent);
        }
    }
}
