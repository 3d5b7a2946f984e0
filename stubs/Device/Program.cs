// Stands in for the Android phone the app runs on: starts the app's launcher activity as a phone
// does, prints what its screen shows as text and takes the user's taps and typing from standard
// input.
//
// Usage: dotnet Device.dll [options]
//   --data DIR               the app's data folder (created if missing). HOME and XDG_DOCUMENTS_DIR
//                            are set to it, so Environment.SpecialFolder.Personal is DIR; a fresh
//                            temporary folder, removed at the end, when not given.
//   --backend URL            sets the environment variable TAXIAPP_BASE_URL, which the app reads.
//   --gps LAT,LON            the simulated GPS position (invariant culture, e.g. 56.15,10.2);
//                            none means Geolocation gives no location.
//   --dark                   the phone is in dark mode (Application.RequestedTheme is Dark).
//   --activity-assembly PATH start the launcher activity of this assembly instead of looking for
//                            the app's Android head among the device's own assemblies.
//   --idle-timeout SECONDS   the longest wait for the UI to settle before a screen (default 15).
//
// Protocol. Once the UI is idle (see Idle.cs) the device prints a screen and then the prompt line,
// which is exactly "> " (greater-than, space) followed by a newline. Then it reads one command
// line. Every command is answered the same way: optional "Error: ..." / "Note: ..." lines, the
// screen, the prompt. `quit` and the end of standard input end the device (exit code 0). Output is
// UTF-8 and flushed at every line. Anything the app itself writes to the console goes to standard
// error, as do Xamarin.Forms warnings and crash reports, so standard output holds only screens.
//
// Screen, one line each, top to bottom (only what is visible: IsVisible with all its parents, no
// zero WidthRequest/HeightRequest, not in a Grid row or column of size 0; multi-line text is put on
// one line joined by " / "):
//   == Title ==                      first line: the title of the page the user sees
//                                    ("== (no title) ==", "== (no page) ==")
//   Background: #RRGGBB              the page's background colour, when it has one
//   [Toolbar: Text]                  a toolbar item
//   Label: text                      a label
//   [Label: text]                    a tappable label (it or a parent has a TapGestureRecognizer)
//   Image: file.png                  an image
//   [Image: file.png]                a tappable image (or ImageButton)
//   [Text]                           a button
//   Entry "placeholder": text        an entry (no placeholder: "Entry: text"; password as ***)
//   Editor "placeholder": text       an editor
//   Switch "caption": on|off         a switch; caption = the nearest label beside it, if any
//   CheckBox "caption": on|off       a check box
//   Picker "title": selected item    a picker
//   DatePicker "caption": yyyy-MM-dd
//   TimePicker "caption": HH:mm
//   List: N rows[, pull to refresh][, refreshing]
//   N. text | text                   list rows, numbered from 1 across the screen; a row shows its
//                                    ItemTemplate's visible label texts (check boxes as [x] / [ ],
//                                    buttons as [Text]) joined by " | ", then " (background
//                                    #RRGGBB)" when the row's view has a background colour
//   Group: text                      a group header in a grouped list
// Any of the controls may end in " (focused)", " (read-only)", " (disabled)", a row in
// " (selected)" or " (disabled)". After the page come the overlays, oldest first:
//   Loading: title                   a loading dialog ("Loading" without a title)
//   Dialog "title": message [Ok] [Cancel]   an alert, confirmation or picker list ("Dialog: message
//                                    [Ok]" without a title); it waits for one of its buttons
//   Toast: text                      a toast (shown at least once, then gone after its time)
//   Phone: calling NUMBER [Hang up]  the dialler, opened by PhoneDialer.Open
//   Browser: URL [Close]             a web page opened by the app
//
// Commands (X is a thing's shown text: a button's text, an image's file name with or without its
// extension, a label's text, an entry's placeholder or text, a control's caption or kind such as
// "Switch" or "DatePicker", a row's text, a dialog's button; matched exactly, then ignoring case,
// then as part of the text, the first in screen order, tappable things before plain labels):
//   tap X | tap N      taps it: a button (Command, Clicked), a tappable image or label (its
//                      TapGestureRecognizer), row N or a row by text (ListView.NotifyRowTapped), an
//                      entry/editor (focuses it), a switch or check box (toggles it), a picker
//                      (opens its list as a dialog), a toolbar item, a dialog's button. A plain label
//                      taps the tappable thing under it in the same Grid cell. While a dialog, the
//                      dialler or a loading dialog is in front, only their buttons can be tapped.
//   type X = TEXT      types TEXT into an entry or editor (focus, text, done: an entry then loses
//                      focus and gets Completed); picks the item TEXT of a picker; sets a DatePicker
//                      (yyyy-MM-dd) or TimePicker (HH:mm).
//   type TEXT          the same for the focused entry or editor.
//   refresh            pulls the first pull-to-refresh list (IsRefreshing true and RefreshCommand).
//   back               the back key: closes the front dialog (its cancel or OK button), else goes to
//                      the app (top page's OnBackButtonPressed, NavigationPage pop, modal pop); on
//                      the first page it closes the app and so ends the device.
//   gps LAT LON        sets the simulated GPS position ("gps LAT,LON" too; "gps off" removes it).
//   theme dark|light   switches the phone's dark mode; the app gets RequestedThemeChanged.
//   wait SECONDS       lets that much time pass (timers run), then prints the screen.
//   look               prints the screen again.
//   help               lists the commands.
//   quit               closes the app and ends the device.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Android.App;
using Android.Headless;
using Xamarin.Forms;

namespace DeviceStandIn
{
    static class Program
    {
        const string Prompt = "> ";
        const string Usage = "usage: Device [--data DIR] [--backend URL] [--gps LAT,LON] [--dark] [--activity-assembly PATH]"
            + " [--idle-timeout SECONDS]; commands and screen format: see the top of stubs/Device/Program.cs";
        static readonly TimeSpan UiResponseLimit = TimeSpan.FromSeconds(10);
        static readonly ConcurrentQueue<string> errors = new ConcurrentQueue<string>();
        static TextWriter screenOut;
        static PageTracker tracker;
        static Touch touch;
        static ScreenReader reader;
        static Activity activity;
        static string temporaryData;

        static int Main(string[] args)
        {
            screenOut = new StreamWriter(Console.OpenStandardOutput(), new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
            var errorOut = new StreamWriter(Console.OpenStandardError(), new UTF8Encoding(false)) { AutoFlush = true };
            Console.SetOut(errorOut);
            Console.SetError(errorOut);
            var input = new StreamReader(Console.OpenStandardInput(), new UTF8Encoding(false));

            if (args.Contains("--help") || args.Contains("-h"))
            {
                screenOut.WriteLine(Usage);
                return 0;
            }
            string activityAssembly;
            try
            {
                activityAssembly = ApplyOptions(args);
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException)
            {
                Console.Error.WriteLine("Device: " + e.Message + Environment.NewLine + Usage);
                return 2;
            }

            Idle.WatchHttp();
            UiThread.Main.UnhandledException += e =>
            {
                errors.Enqueue("Error: the app threw " + e.GetType().FullName + ": " + ScreenReader.Clean(e.Message));
                Console.Error.WriteLine("Unhandled exception on the main thread: " + e);
            };
            tracker = new PageTracker();
            touch = new Touch(tracker);
            reader = new ScreenReader(tracker, touch);

            Start(activityAssembly);
            PrintScreen();
            while (true)
            {
                var line = input.ReadLine();
                if (line == null)
                    break;
                line = line.Trim();
                if (line.Length == 0)
                {
                    PrintScreen();
                    continue;
                }
                bool goOn;
                try
                {
                    goOn = Execute(line);
                }
                catch (CommandException e)
                {
                    screenOut.WriteLine("Error: " + e.Message);
                    goOn = true;
                }
                if (!goOn)
                    break;
                PrintScreen();
            }
            Shutdown();
            return 0;
        }

        // Returns the --activity-assembly path, if any.
        static string ApplyOptions(string[] args)
        {
            string data = null, activityAssembly = null;
            for (int i = 0; i < args.Length; i++)
            {
                var name = args[i];
                string value = null;
                int equals = name.IndexOf('=');
                if (name.StartsWith("--") && equals > 0)
                {
                    value = name.Substring(equals + 1);
                    name = name.Substring(0, equals);
                }
                string Value()
                {
                    if (value != null)
                        return value;
                    if (i + 1 >= args.Length)
                        throw new ArgumentException(name + " needs a value");
                    return args[++i];
                }
                switch (name)
                {
                    case "--data":
                        data = Value();
                        break;
                    case "--backend":
                        Environment.SetEnvironmentVariable("TAXIAPP_BASE_URL", Value());
                        break;
                    case "--gps":
                        Phone.GpsPosition = ParsePosition(Value().Split(','));
                        break;
                    case "--dark":
                        Phone.DarkMode = true;
                        break;
                    case "--activity-assembly":
                        activityAssembly = Value();
                        break;
                    case "--idle-timeout":
                        Idle.UpperBound = TimeSpan.FromSeconds(double.Parse(Value(), CultureInfo.InvariantCulture));
                        break;
                    default:
                        throw new ArgumentException("unknown option " + name);
                }
            }
            if (data == null)
            {
                // A new phone: its data folder goes when the device ends.
                data = Path.Combine(Path.GetTempPath(), "device-" + Guid.NewGuid().ToString("N"));
                temporaryData = data;
            }
            data = Path.GetFullPath(data);
            Directory.CreateDirectory(data);
            Environment.SetEnvironmentVariable("HOME", data);
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", data);
            Console.Error.WriteLine("Device: data folder " + data);
            return activityAssembly;
        }

        static (double, double) ParsePosition(string[] parts)
        {
            parts = parts.Select(p => p.Trim()).Where(p => p.Length > 0).ToArray();
            if (parts.Length != 2)
                throw new FormatException("a position is LAT LON or LAT,LON");
            return (double.Parse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture),
                double.Parse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture));
        }

        // As a phone starts an app: creates the launcher activity on the main thread and takes it
        // through OnCreate(null), OnStart and OnResume; then the first page appears.
        static void Start(string activityAssembly)
        {
            Type type;
            try
            {
                type = Launcher.FindMainActivity(activityAssembly);
            }
            catch (Exception e)
            {
                errors.Enqueue("Error: " + e.Message);
                return;
            }
            RunOnUi(() =>
            {
                activity = (Activity)Activator.CreateInstance(type);
                activity.PerformCreate(null);
                activity.PerformStart();
                activity.PerformResume();
                if (Xamarin.Forms.Application.Current != null)
                    tracker.Attach(Xamarin.Forms.Application.Current);
                else
                    errors.Enqueue("Error: the activity loaded no application (LoadApplication)");
            });
        }

        static void Shutdown()
        {
            if (activity != null)
            {
                RunOnUi(() =>
                {
                    if (!activity.IsFinishing)
                        activity.Finish();
                    activity.PerformPause();
                    activity.PerformStop();
                    activity.PerformDestroy();
                });
            }
            screenOut.Flush();
            if (temporaryData != null)
            {
                try
                {
                    Directory.Delete(temporaryData, true);
                }
                catch (IOException)
                {
                }
            }
            Environment.Exit(0);
        }

        // Returns false when the device is to end.
        static bool Execute(string line)
        {
            int space = line.IndexOf(' ');
            var verb = (space < 0 ? line : line.Substring(0, space)).ToLowerInvariant();
            var rest = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
            switch (verb)
            {
                case "quit":
                case "exit":
                    return false;
                case "tap":
                    Require(rest, "tap X");
                    RunOnUi(() => Tap(rest));
                    break;
                case "type":
                    Require(rest, "type X = TEXT");
                    RunOnUi(() => TypeCommand(rest));
                    break;
                case "refresh":
                    RunOnUi(Refresh);
                    break;
                case "back":
                    RunOnUi(Back);
                    if (activity != null && activity.IsFinishing)
                    {
                        screenOut.WriteLine("Note: back on the first page closed the app");
                        return false;
                    }
                    break;
                case "gps":
                    if (rest.Equals("off", StringComparison.OrdinalIgnoreCase))
                        Phone.GpsPosition = null;
                    else
                        Report(() => Phone.GpsPosition = ParsePosition(rest.Split(' ', ',')));
                    break;
                case "theme":
                    Theme(rest);
                    break;
                case "wait":
                    Report(() => Thread.Sleep(TimeSpan.FromSeconds(double.Parse(rest.Length > 0 ? rest : "1", CultureInfo.InvariantCulture))));
                    break;
                case "look":
                    break;
                case "help":
                    screenOut.WriteLine("Commands: tap X | tap N | type X = TEXT | type TEXT | refresh | back | gps LAT LON | gps off | theme dark|light | wait SECONDS | look | quit");
                    break;
                default:
                    screenOut.WriteLine("Error: unknown command \"" + verb + "\" (try help)");
                    break;
            }
            if (Phone.QuitRequested)
                return false;
            return true;
        }

        static void Require(string argument, string usage)
        {
            if (argument.Length == 0)
                throw new CommandException("usage: " + usage);
        }

        static void Report(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e) when (e is FormatException || e is OverflowException || e is ArgumentException)
            {
                screenOut.WriteLine("Error: " + e.Message);
            }
        }

        static void Tap(string target)
        {
            var screen = reader.Read();
            var front = screen.Overlays.LastOrDefault(o => o.BlocksTouch);
            if (front != null)
            {
                var button = Match(front.Buttons, target);
                if (button == null)
                {
                    throw new CommandException(front.Kind == OverlayKind.Loading
                        ? "the app is busy (loading); nothing can be tapped"
                        : "\"" + target + "\" is not a button of the dialog in front: " + string.Join(" ", front.Buttons.Select(b => "[" + b + "]")));
                }
                front.Press(button);
                return;
            }
            ScreenItem item = null;
            if (int.TryParse(target, NumberStyles.None, CultureInfo.InvariantCulture, out int row))
                item = screen.Items.FirstOrDefault(i => i.Row == row);
            item = item ?? Find(screen.Items, target, i => i.Tap != null || i.IsPlainLabel, i => i.Tap != null)
                ?? throw new CommandException("nothing called \"" + target + "\" on the screen");
            if (item.Tap == null)
                item = UnderLabel(screen, item) ?? throw new CommandException("\"" + target + "\" is not tappable");
            item.Tap();
        }

        // The tappable thing in the same Grid cell as a plain label: a touch on the label's text
        // goes through to it, as on Android.
        static ScreenItem UnderLabel(Screen screen, ScreenItem label)
        {
            if (!(label.Element is View view) || !(view.Parent is Grid grid))
                return null;
            int row = Grid.GetRow(view), column = Grid.GetColumn(view);
            foreach (var item in screen.Items.Where(i => i.Tap != null && i.Row == null))
            {
                for (Element e = item.Element; e != null; e = e.Parent)
                {
                    if (e.Parent == grid)
                    {
                        if (e != view && Grid.GetRow(e) == row && Grid.GetColumn(e) == column)
                            return item;
                        break;
                    }
                }
            }
            return null;
        }

        static void TypeCommand(string argument)
        {
            int equals = argument.IndexOf(" = ", StringComparison.Ordinal);
            if (equals < 0 && argument.EndsWith(" =", StringComparison.Ordinal))
                equals = argument.Length - 2;
            var screen = reader.Read();
            if (screen.Overlays.Any(o => o.BlocksTouch))
                throw new CommandException("a dialog is in front of the app; tap one of its buttons first");
            if (equals < 0)
            {
                var focused = tracker.Focused;
                var target = screen.Items.FirstOrDefault(i => i.Element == focused && i.Type != null)
                    ?? throw new CommandException("nothing to type into is focused; use type X = TEXT");
                target.Type(argument);
                return;
            }
            var name = argument.Substring(0, equals).Trim();
            var text = equals + 3 <= argument.Length ? argument.Substring(equals + 3) : string.Empty;
            var item = Find(screen.Items, name, i => i.Type != null, i => true)
                ?? throw new CommandException("nothing to type into called \"" + name + "\" on the screen");
            item.Type(text);
        }

        static void Refresh()
        {
            var screen = reader.Read();
            if (screen.Overlays.Any(o => o.BlocksTouch))
                throw new CommandException("a dialog is in front of the app");
            var list = screen.Items.Select(i => i.Element).OfType<ListView>()
                .FirstOrDefault(l => l.IsPullToRefreshEnabled)
                ?? throw new CommandException("no list on the screen can be pulled to refresh");
            if (!list.IsEnabled)
                throw new CommandException("the list is disabled");
            if (list.IsRefreshing)
            {
                touch.Notes.Add("Note: the list is already refreshing");
                return;
            }
            ((IListViewController)list).SendRefreshing();
        }

        static void Back()
        {
            var front = Phone.Overlays.LastOrDefault(o => o.BlocksTouch);
            if (front != null)
            {
                if (front.BackButton != null)
                    front.Press(front.BackButton);
                else
                    touch.Notes.Add("Note: back does nothing while loading");
                return;
            }
            activity?.OnBackPressed();
        }

        static void Theme(string argument)
        {
            bool dark;
            if (argument.Equals("dark", StringComparison.OrdinalIgnoreCase))
                dark = true;
            else if (argument.Equals("light", StringComparison.OrdinalIgnoreCase))
                dark = false;
            else
            {
                screenOut.WriteLine("Error: usage: theme dark|light");
                return;
            }
            Phone.DarkMode = dark;
            // What Android's configuration change does in FormsAppCompatActivity.
            RunOnUi(() =>
            {
                var app = Xamarin.Forms.Application.Current;
                app?.TriggerThemeChanged(new AppThemeChangedEventArgs(app.RequestedTheme));
            });
        }

        // The first item named by target, in three passes (exact, ignoring case, contained),
        // preferring in each pass the items `preferred` picks.
        static ScreenItem Find(List<ScreenItem> items, string target, Func<ScreenItem, bool> usable, Func<ScreenItem, bool> preferred)
        {
            var candidates = items.Where(usable).ToList();
            var passes = new Func<string, bool>[]
            {
                key => key == target,
                key => string.Equals(key, target, StringComparison.OrdinalIgnoreCase),
                key => key.IndexOf(target, StringComparison.OrdinalIgnoreCase) >= 0,
            };
            foreach (var pass in passes)
            {
                var matching = candidates.Where(i => i.Keys.Any(pass)).ToList();
                var found = matching.FirstOrDefault(preferred) ?? matching.FirstOrDefault();
                if (found != null)
                    return found;
            }
            return null;
        }

        static string Match(IReadOnlyList<string> buttons, string target) =>
            buttons.FirstOrDefault(b => b == target)
            ?? buttons.FirstOrDefault(b => string.Equals(b, target, StringComparison.OrdinalIgnoreCase))
            ?? buttons.FirstOrDefault(b => b != null && b.IndexOf(target, StringComparison.OrdinalIgnoreCase) >= 0);

        // Runs a step on the main thread; a CommandException becomes an "Error:" line, anything else
        // is reported as the app's crash.
        static void RunOnUi(Action action)
        {
            Exception error = null;
            var done = new ManualResetEventSlim();
            UiThread.Main.Post(() =>
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    error = e;
                }
                finally
                {
                    done.Set();
                }
            });
            if (!done.Wait(UiResponseLimit))
            {
                errors.Enqueue("Error: the app is not responding");
                return;
            }
            if (error is CommandException)
                errors.Enqueue("Error: " + error.Message);
            else if (error != null)
            {
                errors.Enqueue("Error: the app threw " + error.GetType().FullName + ": " + ScreenReader.Clean(error.Message));
                Console.Error.WriteLine("Exception on the main thread: " + error);
            }
        }

        static void PrintScreen()
        {
            Idle.Wait();
            // Pages that came or went since the last Appearing/Disappearing were normally handled
            // already; if not, they are now, and the UI is given time to settle again.
            bool changed = false;
            RunOnUi(() => changed = tracker.Sync());
            if (changed)
                Idle.Wait();
            Screen screen = null;
            RunOnUi(() => screen = reader.Read());
            while (errors.TryDequeue(out var error))
                screenOut.WriteLine(error);
            List<string> notes = null;
            RunOnUi(() =>
            {
                notes = touch.Notes.ToList();
                touch.Notes.Clear();
            });
            foreach (var note in notes ?? new List<string>())
                screenOut.WriteLine(note);
            if (screen == null)
            {
                screenOut.WriteLine("== (not responding) ==");
            }
            else
            {
                foreach (var line in screen.Lines())
                    screenOut.WriteLine(line);
                foreach (var overlay in screen.Overlays)
                    overlay.Seen = true;
            }
            screenOut.WriteLine(Prompt);
        }
    }
}
