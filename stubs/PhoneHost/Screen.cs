// The phone's screen as text: the page on top (modal stack first) with its labels, buttons,
// entries, image buttons and tappable views, web views, charts and the barcode camera, and any
// open alert or action sheet. It takes the person's actions: tap, type, swipe, choose, pick,
// signin, scan, back, usb, wait, quit.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using CarouselView.FormsPlugin.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PhoneHost
{
    public class Screen
    {
        readonly Phone m_phone;

        public Screen(Phone phone) { m_phone = phone; }

        public Page Top()
        {
            var app = Application.Current;
            var modal = app.MainPage.Navigation.ModalStack;
            var page = modal.Count > 0 ? modal.Last() : app.MainPage;
            while (page is NavigationPage nav) page = nav.CurrentPage;
            return page;
        }

        /// <summary>The visible views under e, parents first.</summary>
        public static IEnumerable<Element> Walk(Element e)
        {
            if (e is VisualElement v && !v.IsVisible) yield break;
            yield return e;
            if (e is torvemex.src.main.views.parts.imageButtonParts) yield break;
            foreach (var c in ((IElementController)e).LogicalChildren.ToList())
                foreach (var d in Walk(c)) yield return d;
        }

        static Dictionary<object, string> Names(IEnumerable<Element> elements)
        {
            var names = new Dictionary<object, string>(ReferenceEqualityComparer.Instance);
            var values = typeof(NameScope).GetField("_values", BindingFlags.Instance | BindingFlags.NonPublic);
            foreach (var e in elements)
                if (NameScope.GetNameScope(e) is NameScope scope)
                    foreach (var pair in (Dictionary<object, string>)values.GetValue(scope)) names[pair.Key] = pair.Value;
            return names;
        }

        static string Short(string text, int max = 70)
        {
            text = (text ?? "").Replace("\r", "").Replace("\n", " ").Trim();
            return text.Length > max ? text.Substring(0, max) + "…" : text;
        }

        static bool Has<T>(Element e) where T : IGestureRecognizer => e is View v && v.GestureRecognizers.OfType<T>().Any();

        /// <summary>What a person can see on the top page, one control a line.</summary>
        public string Render()
        {
            return m_phone.Invoke(() =>
            {
                m_phone.EnablePages();
                var page = Top();
                var elements = Walk(page).ToList();
                var names = Names(elements);
                Func<Element, string> name = e => names.TryGetValue(e, out var n) ? " #" + n : "";
                var lines = new List<string> { "== " + page.GetType().Name + (string.IsNullOrEmpty(page.Title) ? "" : " \"" + page.Title + "\"") };
                foreach (var e in elements)
                {
                    string line = null;
                    if (e is Button b) line = "[" + Short(b.Text) + "]" + (s_signals.TryGetValue(b.BackgroundColor, out var signal) ? " (" + signal + ")" : "");
                    else if (e is torvemex.src.main.views.parts.imageButtonParts ib) line = "[" + (string.IsNullOrWhiteSpace(ib.Text) ? ib.BackGroundImage : ib.Text) + "]";
                    else if (e is Entry en) line = "<" + (string.IsNullOrEmpty(en.Text) ? en.Placeholder : en.Text) + ">";
                    else if (e is Label l && !string.IsNullOrWhiteSpace(l.Text)) line = Has<TapGestureRecognizer>(l) ? "[" + Short(l.Text) + "]" : Short(l.Text);
                    else if (e is CarouselViewControl c) line = "(carousel page " + c.Position + (c.IsSwipingEnabled ? ", swipe" : "") + ")";
                    else if (e is ActivityIndicator a && a.IsRunning) line = "(busy)";
                    else if (e is Image i && Has<TapGestureRecognizer>(i)) line = "[image " + (i.Source as FileImageSource)?.File + "]";
                    else if (e is Image ni && ni.Opacity > 0 && names.ContainsKey(ni) && ni.Source is FileImageSource file) line = "(image " + file.File + ")";
                    else if (e is WebView web) line = Web.Describe(web);
                    else if (e is OxyPlot.Xamarin.Forms.PlotView plot && plot.Model != null) line = Chart(plot.Model);
                    else if (e is torvemex.libs.view.exCameraView) line = "(barcode camera: scan <text>)";
                    else if (e is TableView table) line = string.Join(Environment.NewLine + "  ", table.Root.SelectMany(section => new[] { section.Title }.Concat(section.OfType<TextCell>().Select(c => c.Text))));
                    else if (Has<PanGestureRecognizer>(e)) line = "(swipe)";
                    else if (Has<TapGestureRecognizer>(e)) line = "[tap" + (names.ContainsKey(e) ? "" : " " + e.GetType().Name) + "]";
                    if (line != null) lines.Add("  " + line + name(e));
                }
                lock (m_phone.Dialogs)
                    foreach (var d in m_phone.Dialogs)
                    {
                        if (d is AlertArguments alert)
                            lines.Add("! " + alert.Title + ": " + Short(alert.Message, 300) + " " + string.Concat(new[] { alert.Accept, alert.Cancel }.Where(t => t != null).Select(t => " {" + t + "}")));
                        else if (d is ActionSheetArguments sheet)
                            lines.Add("! " + sheet.Title + "  " + string.Join(" ", sheet.Buttons.Concat(new[] { sheet.Destruction, sheet.Cancel }).Where(t => t != null).Select(t => "{" + t + "}")));
                    }
                if (m_phone.Picker != null) lines.Add("! pick a photo: pick <file> | pick cancel");
                return string.Join(Environment.NewLine, lines);
            });
        }

        // The factory page colours its steps: running, passed, failed.
        static readonly Dictionary<Color, string> s_signals = new Dictionary<Color, string>
        {
            { Color.Orange, "orange" }, { Color.DarkGray, "dark grey" }, { Color.Gray, "grey" }, { Color.Red, "red" },
        };

        /// <summary>A chart as a line: each series' title, point count and last value.</summary>
        static string Chart(OxyPlot.PlotModel model)
        {
            var series = model.Series.OfType<OxyPlot.Series.DataPointSeries>().Select((line, k) =>
            {
                var points = line.Points.ToArray();
                return (line.Title ?? "line " + (k + 1)) + ": " + points.Length + " points"
                    + (points.Length > 0 ? ", last " + points.Last().Y.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture) + " at " + points.Last().X : "");
            });
            return "(chart " + model.Title + ": " + string.Join("; ", series) + ")";
        }

        /// <summary>The visible control that has this x:Name or text (the one drawn last wins).</summary>
        Element Find(string target, Func<Element, bool> kind)
        {
            var all = Walk(Top()).ToList();
            var elements = all.Where(kind).ToList();
            var names = Names(all);
            Func<Element, string> text = e => (e as Button)?.Text ?? (e as Label)?.Text ?? (e as torvemex.src.main.views.parts.imageButtonParts)?.Text
                ?? (e as Entry)?.Placeholder ?? "";
            return elements.LastOrDefault(e => names.TryGetValue(e, out var n) && n == target)
                ?? elements.LastOrDefault(e => text(e).Trim() == target)
                ?? elements.LastOrDefault(e => (e as torvemex.src.main.views.parts.imageButtonParts)?.BackGroundImage == target)
                ?? elements.LastOrDefault(e => !names.ContainsKey(e) && e.GetType().Name == target)
                ?? elements.LastOrDefault(e => target.Length > 2 && text(e).Contains(target));
        }

        public bool Tap(string target)
        {
            return m_phone.Invoke(() =>
            {
                var e = Find(target, x => x is Button || Has<TapGestureRecognizer>(x));
                // The click or tap goes straight to the control's controller, with no touch or
                // renderer in between.
                if (e is Button b) ((IButtonController)b).SendClicked();
                else if (e is View v) v.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(v);
                return e != null;
            });
        }

        public bool Type(string target, string text)
        {
            return m_phone.Invoke(() =>
            {
                var entry = Find(target, x => x is Entry) as Entry;
                if (entry == null) return false;
                // The whole text is set at once and Completed is sent right after, as if the
                // person typed it and pressed return. A phone changes the text key by key.
                entry.Text = text;
                ((IEntryController)entry).SendCompleted();
                return true;
            });
        }

        /// <summary>Moves the carousel a page, or drags the top card (or the named view) 80 % of the screen.</summary>
        public bool Swipe(string direction, string target = null)
        {
            return m_phone.Invoke(() =>
            {
                int dx = direction == "left" ? -1 : direction == "right" ? 1 : 0, dy = direction == "up" ? -1 : direction == "down" ? 1 : 0;
                var carousel = Walk(Top()).OfType<CarouselViewControl>().LastOrDefault();
                if (target == null && carousel != null)
                {
                    if (!carousel.IsSwipingEnabled) return false;
                    // The carousel jumps a page with no animation. A left swipe (dx −1) from page
                    // 2 sets Position 3, and a right swipe from page 0 stays at 0.
                    carousel.Position = Math.Max(0, carousel.Position - dx);
                    return true;
                }
                var view = (target == null ? Walk(Top()).LastOrDefault(Has<PanGestureRecognizer>) : Find(target, Has<PanGestureRecognizer>)) as View;
                if (view == null) return false;
                var pan = (IPanGestureController)view.GestureRecognizers.OfType<PanGestureRecognizer>().First();
                // A finger sends many pan moves between start and completion; here there is a
                // single move, so a handler sees only the final offset.
                pan.SendPanStarted(view, 1);
                pan.SendPan(view, dx * 288, dy * 512, 1);
                pan.SendPanCompleted(view, 1);
                return true;
            });
        }

        /// <summary>Does one typed action; the answer says what went wrong, or null.</summary>
        public string Act(string line)
        {
            var words = line.Trim().Split(' ', 2);
            var rest = words.Length > 1 ? words[1].Trim() : "";
            switch (words[0])
            {
                case "tap": return Tap(rest) ? null : "nothing to tap: " + rest;
                case "type":
                    var parts = rest.Split(' ', 2);
                    return Type(parts[0], parts.Length > 1 ? parts[1] : "") ? null : "no entry: " + parts[0];
                case "swipe":
                    var how = rest.Split(' ', 2);
                    return Swipe(how[0], how.Length > 1 ? how[1] : null) ? null : "nothing to swipe";
                case "choose": return m_phone.Answer(rest) ? null : "no such button: " + rest;
                case "pick":
                    var picker = m_phone.Picker;
                    if (picker == null) return "no picker open";
                    m_phone.Picker = null;
                    if (rest == "cancel") m_phone.Post(picker.OnImageSelectCancel);
                    else if (!File.Exists(rest)) return "no file: " + rest;
                    else m_phone.Post(() => picker.OnImageSelect(File.ReadAllBytes(rest), rest.EndsWith(".png") ? torvemex.e_MediaType.PNG : torvemex.e_MediaType.JPG));
                    return null;
                case "usb": m_phone.Camera.UsbPlugged = rest == "on"; return null;
                case "signin": return m_phone.Invoke(() => Web.SignIn(Walk(Top()))) ? null : "no sign-in page open";
                case "scan":
                    var camera = m_phone.Invoke(() => Walk(Top()).OfType<torvemex.libs.view.exCameraView>().LastOrDefault());
                    if (camera == null) return "no barcode camera open";
                    // The renderer hands a barcode it reads to the view from its detector's thread.
                    System.Threading.Tasks.Task.Run(() => camera.OnCameraBarCode(rest));
                    return null;
                case "back":
                    var nav = m_phone.Invoke(() => Application.Current.MainPage.Navigation.ModalStack.LastOrDefault() as NavigationPage);
                    if (nav == null || nav.StackDepth < 2) return "nothing to go back to";
                    m_phone.Post(() => nav.PopAsync());
                    return null;
                case "wait": Thread.Sleep((int)(double.Parse(rest, System.Globalization.CultureInfo.InvariantCulture) * 1000)); return null;
                case "": return null;
                default: return "actions: tap <text|name>, type <name|placeholder> <text>, swipe left|right|up|down [name], choose <button>, pick <file>|cancel, signin, scan <text>, back, usb on|off, wait <seconds>, quit";
            }
        }

        public void Loop(TextReader input, TextWriter output)
        {
            Thread.Sleep(1500);
            output.WriteLine(Render());
            string line;
            while ((line = input.ReadLine()) != null && line.Trim() != "quit")
            {
                var error = Act(line);
                if (error != null) output.WriteLine(error);
                Thread.Sleep(700);
                output.WriteLine(Render());
            }
        }
    }
}
