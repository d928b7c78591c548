// Stand-in for the phone platform under Xamarin.Forms (not served here): one UI thread, alerts, and a text
// screen driven by typed touch commands (see README). Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Maps;

namespace Xamarin.Forms
{
    // The one UI thread: awaits in page code come back to its queue, timers run on it.
    public sealed class UiThread : SynchronizationContext
    {
        readonly Queue<(SendOrPostCallback, object)> queue = new Queue<(SendOrPostCallback, object)>();
        readonly List<(DateTime Due, TimeSpan Interval, Func<bool> Callback)> timers = new List<(DateTime, TimeSpan, Func<bool>)>();
        readonly AutoResetEvent signal = new AutoResetEvent(false);
        int operations;

        public static UiThread Current { get; private set; }

        public static void Install()
        {
            Current = new UiThread();
            SetSynchronizationContext(Current);
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (queue) queue.Enqueue((d, state));
            signal.Set();
        }

        public override void Send(SendOrPostCallback d, object state) => d(state);
        public override SynchronizationContext CreateCopy() => this;
        public override void OperationStarted() => Interlocked.Increment(ref operations);

        public override void OperationCompleted()
        {
            Interlocked.Decrement(ref operations);
            signal.Set();
        }

        internal void AddTimer(TimeSpan interval, Func<bool> callback)
        {
            lock (timers) timers.Add((DateTime.UtcNow + interval, interval, callback));
        }

        bool RunReady()
        {
            var ran = false;
            while (true)
            {
                (SendOrPostCallback, object) work;
                lock (queue)
                {
                    if (queue.Count == 0) break;
                    work = queue.Dequeue();
                }
                work.Item1(work.Item2);
                ran = true;
            }
            List<(DateTime Due, TimeSpan Interval, Func<bool> Callback)> due;
            lock (timers)
            {
                due = timers.Where(t => t.Due <= DateTime.UtcNow).ToList();
                timers.RemoveAll(due.Contains);
            }
            foreach (var timer in due)
            {
                if (timer.Callback()) AddTimer(timer.Interval, timer.Callback);
                ran = true;
            }
            return ran;
        }

        // Busy while work is queued, a timer waits, or an async method runs that is not just waiting on an alert.
        bool Busy
        {
            get
            {
                lock (queue) lock (timers)
                    return queue.Count > 0 || timers.Count > 0 || operations > Platform.PendingAlerts;
            }
        }

        public bool PumpUntil(Func<bool> condition, TimeSpan timeout)
        {
            var end = DateTime.UtcNow + timeout;
            while (true)
            {
                RunReady();
                if (condition()) return true;
                if (DateTime.UtcNow > end) return false;
                signal.WaitOne(10);
            }
        }

        public void RunUntilIdle()
        {
            var end = DateTime.UtcNow.AddSeconds(60);
            var quietSince = DateTime.UtcNow;
            while (DateTime.UtcNow < end)
            {
                if (RunReady()) quietSince = DateTime.UtcNow;
                else if (!Busy && DateTime.UtcNow - quietSince > TimeSpan.FromMilliseconds(50)) return;
                else signal.WaitOne(10);
            }
        }
    }

    public class Platform
    {
        class Alert
        {
            public string Title, Message, Accept, Cancel;
            public TaskCompletionSource<bool> Answer = new TaskCompletionSource<bool>();
        }

        readonly List<Alert> alerts = new List<Alert>();
        System.IO.TextWriter output;
        Application app;

        public static Platform Current { get; private set; }

        // Lines the platform handed out (OPEN, DIAL), in order.
        public List<string> Events { get; } = new List<string>();

        internal static int PendingAlerts => Current?.alerts.Count ?? 0;

        public static void Init()
        {
            UiThread.Install();
            Current = new Platform();
        }

        public static void Report(string line)
        {
            Current.Events.Add(line);
            Current.output?.WriteLine(line);
        }

        internal static Task<bool> ShowAlert(string title, string message, string accept, string cancel)
        {
            var alert = new Alert { Title = title, Message = message, Accept = accept, Cancel = cancel };
            Current.alerts.Add(alert);
            return alert.Answer.Task;
        }

        public static void Run(Application app, System.IO.TextReader input, System.IO.TextWriter output)
        {
            Current.output = output;
            output.Write(Current.Start(app));
            string line;
            while ((line = input.ReadLine()) != null)
                if (line.Trim().Length > 0) output.Write(Current.Do(line));
        }

        public string Start(Application app)
        {
            this.app = app;
            app.MainPage.SendAppearing();
            UiThread.Current.RunUntilIdle();
            return Screen();
        }

        public bool PumpUntil(Func<bool> condition) => UiThread.Current.PumpUntil(condition, TimeSpan.FromSeconds(20));

        // Runs one typed command, then the UI thread until idle, and answers the screen.
        public string Do(string command)
        {
            var words = command.Trim().Split(' ');
            var rest = string.Join(" ", words.Skip(1));
            try
            {
                Touch(words, rest);
            }
            catch (Exception e) when (e is NotOnScreenException || e is ArgumentOutOfRangeException || e is InvalidCastException || e is FormatException)
            {
                return "?? " + e.Message + Environment.NewLine;
            }
            UiThread.Current.RunUntilIdle();
            return Screen();
        }

        void Touch(string[] words, string rest)
        {
            switch (words[0])
            {
                case "show": break;
                case "tap":
                    if (words.Length > 3 && FindIn(ShownPage, words[1]) is ListView list && int.TryParse(words[2], out var row))
                        Tap(FindIn(list.Rows[row], string.Join(" ", words.Skip(3))));
                    else
                        Tap(Find(rest));
                    break;
                case "type":
                    ((InputView)Find(words[1])).Text = string.Join(" ", words.Skip(2));
                    break;
                case "search": ((SearchBar)Find(rest)).OnSearchButtonPressed(); break;
                case "pick": ((Picker)Find(words[1])).SelectedIndex = int.Parse(words[2]); break;
                case "select":
                    var selectList = (ListView)Find(words[1]);
                    Select(selectList, selectList.Rows[int.Parse(words[2])]);
                    break;
                case "scroll":
                    var scrolled = (ListView)Find(rest);
                    // Only the last row's ItemAppearing is raised, once per scroll command,
                    // whereas a real Xamarin.Forms ListView raises ItemAppearing for each row as
                    // it comes into view.
                    if (scrolled.Rows.Count > 0) scrolled.SendItemAppearing(scrolled.Rows.Last().BindingContext);
                    break;
                case "pinch":
                    var pinched = Find(words[1]);
                    for (Element e = pinched; e != null; e = e.Parent)
                        if (e is View v && v.GestureRecognizers.OfType<PinchGestureRecognizer>().FirstOrDefault() is PinchGestureRecognizer pinch)
                        {
                            pinch.SendPinch(v, double.Parse(words[2], CultureInfo.InvariantCulture));
                            break;
                        }
                    break;
                case "menu":
                    var master = Path().OfType<MasterDetailPage>().FirstOrDefault() ?? throw new NotOnScreenException("no menu on this page");
                    master.IsPresented = !master.IsPresented;
                    break;
                case "answer":
                    var alert = alerts.FirstOrDefault(a => string.Equals(rest, a.Accept, StringComparison.OrdinalIgnoreCase) || string.Equals(rest, a.Cancel, StringComparison.OrdinalIgnoreCase))
                        ?? throw new NotOnScreenException("no alert has " + rest);
                    alerts.Remove(alert);
                    alert.Answer.SetResult(string.Equals(rest, alert.Accept, StringComparison.OrdinalIgnoreCase));
                    break;
                case "back":
                    var presented = Path().OfType<MasterDetailPage>().FirstOrDefault(m => m.IsPresented);
                    if (presented != null) { presented.IsPresented = false; break; }
                    var nav = Path().OfType<NavigationPage>().Last();
                    if (!nav.CurrentPage.SendBackButtonPressed()) nav.PopAsync();
                    break;
                default:
                    throw new NotOnScreenException("unknown command: " + words[0]);
            }
        }

        class NotOnScreenException : Exception
        {
            public NotOnScreenException(string message) : base(message) { }
        }

        // The pages from MainPage down to the one on screen.
        List<Page> Path()
        {
            var path = new List<Page>();
            for (var page = app.MainPage; page != null;)
            {
                path.Add(page);
                page = page is MasterDetailPage m && m.IsPresented ? m.Master : page.Shown;
            }
            return path;
        }

        public Page ShownPage => Path().Last();

        static IEnumerable<Element> Visible(Element element)
        {
            if (element == null || element is VisualElement v && !v.IsVisible) yield break;
            yield return element;
            var kids = element is ListView list ? element.Kids.Concat(list.Rows) : element.Kids;
            foreach (var kid in kids)
                foreach (var e in Visible(kid))
                    yield return e;
        }

        static string Shown(Element e) => e switch
        {
            Label l => l.Text?.Trim(),
            Button b => b.Text,
            Image i => i.Source?.ToString(),
            _ => null,
        };

        static Element FindIn(Element scope, string target)
        {
            var all = Visible(scope).ToList();
            return all.FirstOrDefault(e => e.StyleId == target) ?? all.FirstOrDefault(e => Shown(e) == target);
        }

        Element Find(string target)
        {
            var tabs = Path().OfType<TabbedPage>().LastOrDefault();
            var tab = tabs?.Children.FirstOrDefault(c => c.Title == target);
            return FindIn(ShownPage, target) ?? tab ?? throw new NotOnScreenException("nothing on screen is " + target);
        }

        void Tap(Element target)
        {
            if (target is Page tab) { ((TabbedPage)tab.Parent).CurrentPage = tab; return; }
            if (target is Button button) { button.SendClicked(); return; }
            for (var e = target; e != null; e = e.Parent)
            {
                if (e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().ToList() is var taps && taps.Count > 0)
                {
                    taps.ForEach(t => t.SendTapped(v));
                    return;
                }
                if (e is Cell cell && cell.Parent is ListView list) { Select(list, cell); return; }
            }
        }

        static void Select(ListView list, Cell row)
        {
            // ItemTapped is raised here before SelectedItem is set. This is the reverse of
            // Xamarin.Forms, whose ListView sets SelectedItem first and then raises ItemTapped.
            list.SendItemTapped(row.BindingContext);
            list.SelectedItem = row.BindingContext;
        }

        public string Screen()
        {
            var sb = new StringBuilder();
            foreach (var alert in alerts)
                sb.AppendLine($"ALERT: {alert.Title} | {alert.Message.Replace("\n", " ")} | {string.Join(" / ", new[] { alert.Accept, alert.Cancel }.Where(b => b != null))}");
            var page = ShownPage;
            var tabs = Path().OfType<TabbedPage>().LastOrDefault();
            sb.Append("== ").Append(page.Title);
            if (tabs != null && tabs.CurrentPage == page)
                sb.Append("   [").Append(string.Join(" | ", tabs.Children.Select(c => c == page ? "*" + c.Title + "*" : c.Title))).Append(']');
            sb.AppendLine();
            foreach (var e in page.Kids) Write(e, sb, "  ");
            return sb.ToString();
        }

        static void Write(Element e, StringBuilder sb, string indent)
        {
            if (e == null || e is VisualElement v && !v.IsVisible) return;
            switch (e)
            {
                case Label l:
                    if (!string.IsNullOrWhiteSpace(l.Text)) sb.Append(indent).AppendLine(l.Text.Trim().Replace("\n", " "));
                    break;
                case InputView input: sb.Append(indent).AppendLine($"[{input.StyleId}: {input.Text}]"); break;
                case Button b: sb.Append(indent).AppendLine($"<{b.Text}>"); break;
                case Picker p: sb.Append(indent).AppendLine($"{p.Title}: {(p.SelectedIndex >= 0 ? p.Items[p.SelectedIndex] : "")}"); break;
                case Image i: sb.Append(indent).AppendLine("image: " + i.Source + (i.Scale != 1 ? $" (x{i.Scale:0.##})" : "")); break;
                case WebView w: sb.Append(indent).AppendLine("web: " + w.Source); break;
                case ActivityIndicator a: if (a.IsRunning) sb.Append(indent).AppendLine("(loading)"); break;
                case Map m:
                    foreach (var pin in m.Pins)
                        sb.Append(indent).AppendLine($"pin: {pin.Label.Trim()} @ {pin.Position.Latitude}, {pin.Position.Longitude}");
                    break;
                case ListView list:
                    Write(list.Header as Element, sb, indent);
                    for (var r = 0; r < list.Rows.Count; r++)
                    {
                        var cells = new StringBuilder();
                        Write(list.Rows[r], cells, "");
                        var texts = cells.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
                        sb.Append(indent).AppendLine($"{r}: {string.Join(" | ", texts)}");
                    }
                    break;
                default:
                    foreach (var kid in e.Kids) Write(kid, sb, indent);
                    break;
            }
        }
    }
}
