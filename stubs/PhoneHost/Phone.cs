// The phone's part of starting the app, as DeviceApp.Droid's MainActivity and Xamarin.Forms' LoadApplication
// do it, and the commands that stand for the user's touch (see Program.cs for the list).
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace PhoneHost
{
    public static class Phone
    {
        public static Application App { get; private set; }

        /// <summary>Whether MainActivity passes the back key on (App.AllowBackButton).</summary>
        public static Func<bool> BackKeyAllowed = () => true;

        /// <summary>Creates the app on the UI thread, shows its main page and starts it.</summary>
        public static void Start(Func<Application> create, string dataFolder)
        {
            if (Platform.Ui == null)
            {
                Platform.Init(dataFolder);
                StandIns.Register();
            }
            Platform.Ui.Invoke(() =>
            {
                App = create();
                Platform.EnableAll(App);
                App.ModalPushing += (s, e) => Platform.EnableAll(e.Modal);
                App.SendStart();
            }).Wait();
            Settle();
        }

        /// <summary>Runs one command line; returns what the screen shows then, or null on quit.</summary>
        public static string Do(string line)
        {
            var words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            var command = words.Length > 0 ? words[0] : "show";
            var arg = words.Length > 1 ? words[1] : "";
            // NAME in double quotes may hold spaces (type, pick, slide).
            var quoted = arg.StartsWith('"') && arg.IndexOf('"', 1) > 0;
            var args = quoted ? new[] { arg[1..arg.IndexOf('"', 1)], arg[(arg.IndexOf('"', 1) + 1)..].Trim() }.Where(a => a != "").ToArray()
                : arg.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            var last = arg.LastIndexOf(' ');
            string note = null;
            int dialogs;
            lock (Platform.Dialogs)
                dialogs = Platform.Dialogs.Count;
            if (dialogs > 0 && new[] { "tab", "tap", "type", "toggle", "pick", "pull", "back", "hold", "slide", "drag" }.Contains(command))
                return "a dialog is open: answer it\n" + Show();
            if (!new[] { "show", "wait", "hold", "tap" }.Contains(command))
                Screen.Held = null;
            switch (command)
            {
                case "show": break;
                case "tab": note = OnUi(() => int.TryParse(arg, out var n) ? Screen.Tab(n) : "tab N"); break;
                case "tap": note = OnUi(() => Screen.Tap(arg)); break;
                case "type": note = OnUi(() => args.Length > 0 ? Screen.Type(args[0], args.Length == 2 ? args[1] : "") : "type NAME TEXT"); break;
                case "toggle": note = OnUi(() => Screen.Toggle(arg)); break;
                case "pick": note = OnUi(() => args.Length == 2 ? Screen.Pick(args[0], args[1]) : "pick NAME ITEM"); break;
                case "hold": note = OnUi(() => Screen.Hold(arg)); break;
                case "slide": note = OnUi(() => args.Length == 2 ? Screen.Slide(args[0], args[1]) : "slide NAME VALUE"); break;
                case "drag": note = OnUi(() => last > 0 ? Screen.Drag(arg[..last], arg[(last + 1)..]) : "drag ROW POSITION"); break;
                case "pull": note = OnUi(() => Screen.Pull()); break;
                case "answer": note = OnUi(() => Screen.Answer(arg)); break;
                case "back": note = OnUiAsync(() => Screen.Back(BackKeyAllowed())); break;
                case "wait": Thread.Sleep(int.TryParse(arg, out var ms) ? ms : 0); break;
                case "sleep": OnUi(() => { App.SendSleep(); return null; }); break;
                case "resume": OnUi(() => { App.SendResume(); return null; }); break;
                case "open": note = OnUiAsync(() => AndroidPart.Open(arg)); break;
                case "notify": note = OnUi(() => AndroidPart.Notify(arg)); break;
                case "bluetooth": note = World.Bluetooth(arg); break;
                case "bike": note = World.Bike(arg); break;
                case "quit": OnUi(() => { App.SendSleep(); return null; }); return null;
                default: note = "commands: show, tab N, tap TEXT, hold TEXT, type NAME TEXT, toggle NAME, pick NAME ITEM, slide NAME VALUE, drag ROW POSITION, pull, answer TEXT, back, wait MS, sleep, resume, open ARG, notify APP TITLE TEXT, bluetooth on|off, bike gps LAT LON, bike battery DEVICE PERCENT, bike ride MINUTES, quit"; break;
            }
            return (note == null ? "" : note + "\n") + Show();
        }

        /// <summary>Lets the app's work run out, brings the platform's page events up to date, and lists the screen.</summary>
        public static string Show()
        {
            for (int i = 0; i < 3; i++)
            {
                Platform.Ui.Invoke(Screen.Sync).Wait();
                Settle();
            }
            string screen = null;
            Platform.Ui.Invoke(() => screen = Screen.Show()).Wait();
            return screen;
        }

        static string OnUi(Func<string> work) => OnUiAsync(() => Task.FromResult(work()));

        static string OnUiAsync(Func<Task<string>> work)
        {
            string note = null;
            var done = Platform.Ui.Invoke(async () => note = await work());
            if (!done.Wait(TimeSpan.FromSeconds(10)))
                return "(still running)";
            Settle();
            return note;
        }

        /// <summary>Waits (at most 3 s) until the UI thread has had nothing to do for 100 ms and no
        /// thread-pool work (a Bluetooth answer, an await's continuation) waits to run.</summary>
        static void Settle()
        {
            var end = Environment.TickCount64 + 3000;
            do Thread.Sleep(20); while (!Platform.Ui.IsIdle(100) && Environment.TickCount64 < end);
        }
    }
}
