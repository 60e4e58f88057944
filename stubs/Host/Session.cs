// Part of the stand-in for the Android head: runs App on the Xamarin.Forms stand-in, does what a user does on the
// screen (typed commands) and shows the screen as text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using JalneVia.Authentication.Facebook.Interfaces;
using JalneVia.Authentication.Google.Interfaces;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace JalneVia.Host
{
    public class Session : IDisposable
    {
        public readonly UiThread Ui = new UiThread();
        int _browserShown = Browser.Opened.Count;

        public Session()
        {
            AlertArguments.Open.Clear();
            DependencyService.Register<IGoogleAuthService, GoogleAuthService>();
            DependencyService.Register<IFacebookAuthService, FacebookAuthService>();
            Ui.Invoke(() => App = new App());
            Ui.Idle();
        }

        public App App { get; private set; }

        public void Dispose() => Ui.Dispose();

        MasterDetailPage Root => (MasterDetailPage)App.MainPage;

        // The page on screen: the top modal, else the menu while it is presented, else the detail's page.
        public Page Shown
        {
            get
            {
                Page page = App.MainPage.Navigation.ModalStack.LastOrDefault() ?? App.MainPage;
                while (true)
                {
                    if (page is MasterDetailPage master)
                        page = master.IsPresented ? master.Master : master.Detail;
                    else if (page is NavigationPage navigation)
                        page = navigation.CurrentPage;
                    else
                        return page;
                }
            }
        }

        public string Run(string line)
        {
            var words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return Screen();
            string Arg(int i) => words.Length > i ? words[i] : throw new ArgumentException("usage: " + words[0] + " needs more");
            string rest = string.Join(" ", words.Skip(1));
            try
            {
                switch (words[0])
                {
                    case "tap": Ui.Invoke(() => Tap(Find(rest))); break;
                    case "type": Ui.Invoke(() => ((Entry)Find(Arg(1))).Text = words.Length > 2 ? words[2] : ""); break;
                    case "pick": Ui.Invoke(() => ((Picker)Find(Arg(1))).SelectedIndex = int.Parse(Arg(2))); break;
                    case "answer": Ui.Invoke(() => Answer(rest)); break;
                    case "menu": Ui.Invoke(() => Root.IsPresented = true); break;
                    case "back": Ui.Invoke(Back); break;
                    case "wait": Thread.Sleep(TimeSpan.FromSeconds(double.Parse(Arg(1), CultureInfo.InvariantCulture))); break;
                    case "show": break;
                    default: return "unknown command: " + words[0] + " (tap, type, pick, answer, menu, back, wait, show, quit)";
                }
            }
            catch (Exception e)
            {
                lock (Ui.Errors) Ui.Errors.Add(e);
            }
            Ui.Idle();
            return Screen();
        }

        void Back()
        {
            if (Root.IsPresented && !App.MainPage.Navigation.ModalStack.Any())
                Root.IsPresented = false;
            else if (!Shown.SendBackButtonPressed() && App.MainPage.Navigation.ModalStack.Any())
                App.MainPage.Navigation.PopModalAsync();
        }

        void Answer(string button)
        {
            var alert = AlertArguments.Open.LastOrDefault(a => a.Accept == button || a.Cancel == button) ?? throw new ArgumentException("no alert with " + button);
            alert.SetResult(alert.Accept == button);
        }

        static IEnumerable<Element> Tree(Element element)
        {
            yield return element;
            if (element.AttachedProperties.TryGetValue("NavigationPage.TitleView", out var title) && title is Element titleView)
                foreach (var e in Tree(titleView))
                    yield return e;
            foreach (var child in element.LogicalChildren)
                if (!(child is VisualElement visual) || visual.IsVisible)
                    foreach (var e in Tree(child))
                        yield return e;
        }

        // The element with that x:Name or shown text.
        public Element Find(string nameOrText) =>
            Tree(Shown).FirstOrDefault(e => e.StyleId == nameOrText || Text(e) == nameOrText) ?? throw new ArgumentException("not on screen: " + nameOrText);

        static string Text(Element element) => (element as Label)?.Text ?? (element as Button)?.Text;

        // A tap reaches the element's nearest parent that takes one.
        static void Tap(Element element)
        {
            for (; element != null; element = element.Parent)
            {
                // A button takes the tap even when it is disabled, because IsEnabled is never
                // checked. On a device, a disabled Xamarin.Forms button ignores touches.
                if (element is Button button)
                {
                    button.SendClicked();
                    return;
                }
                var tap = (element as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
                if (tap != null && tap.Any())
                {
                    tap.ForEach(t => t.SendTapped((View)element));
                    return;
                }
            }
            throw new ArgumentException("nothing takes a tap there");
        }

        public string Screen()
        {
            var screen = new StringBuilder();
            Ui.Invoke(() =>
            {
                var page = Shown;
                screen.AppendLine("== " + page.GetType().FullName.Replace("JalneVia.Views.", "") + " ==");
                foreach (var element in Tree(page))
                {
                    var name = element.StyleId == null ? "" : " #" + element.StyleId;
                    var dim = Dimmed(element) ? " (dim)" : "";
                    switch (element)
                    {
                        case Label label: screen.AppendLine($"label \"{label.Text?.Replace("\r", "").Replace("\n", "\\n")}\"{name}{dim}"); break;
                        case Button button: screen.AppendLine($"button [{button.Text}]{name}{dim}"); break;
                        case Entry entry: screen.AppendLine($"entry{name} \"{entry.Text}\" ({entry.Placeholder}){dim}"); break;
                        case Picker picker: screen.AppendLine($"picker{name} \"{picker.Title}\": {string.Join(" | ", picker.Items)}{dim}"); break;
                        case Image image: screen.AppendLine($"image \"{image.Source}\"{name}{dim}"); break;
                        case CheckBox box: screen.AppendLine($"checkbox{name} {box.ClassId} [{(box.IsChecked ? "x" : " ")}]{dim}"); break;
                    }
                }
                foreach (var alert in AlertArguments.Open)
                    screen.AppendLine($"alert \"{alert.Title}\": {alert.Message} [{alert.Accept ?? alert.Cancel}]" + (alert.Accept == null ? "" : $" [{alert.Cancel}]"));
                foreach (var uri in Browser.Opened.Skip(_browserShown))
                    screen.AppendLine("browser: " + uri);
                _browserShown = Browser.Opened.Count;
                lock (Ui.Errors)
                {
                    Ui.Errors.ForEach(e => screen.AppendLine("error: " + e.GetBaseException().Message));
                    Ui.Errors.Clear();
                }
            });
            return screen.ToString();
        }

        static bool Dimmed(Element element)
        {
            for (; element != null; element = element.Parent)
                if (element is VisualElement visual && visual.Opacity < 1)
                    return true;
            return false;
        }
    }
}
