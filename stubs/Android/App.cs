// Stands in for Android's API (Xamarin.Android) as the game calls it: Activity and Context, shared preferences,
// intents, dialogs, the UI thread's Handler, the vibrator, and the namespaces the code names.
// What a device would show a person is written on the console: each intent started, each vibration, each dialog
// (its answer is read from the console in the background; nothing answers by itself).
// Preferences are really stored: one file per activity in the folder named by MUADV_PREFS_DIR
// (default: the user's local application data folder, MUAdv).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.App
{
    public class Activity : Context
    {
        /// <summary>
        /// Empty here, and nothing in this stub calls it; Android calls it when the activity is
        /// created.
        /// </summary>
        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        // Android keeps an activity's preferences in a file named after the activity.
        public ISharedPreferences GetPreferences(FileCreationMode mode)
        {
            // Each call builds a new object that reads the file at that moment, so a commit made
            // through one is not seen by another made earlier; Android hands out one shared object
            // per file. The mode argument is ignored here.
            return new SharedPreferences(GetType().Name);
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public bool MainLauncher { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool AlwaysRetainTaskState { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    public class AlertDialog
    {
        string title, message;
        List<KeyValuePair<string, EventHandler<DialogClickEventArgs>>> buttons = new List<KeyValuePair<string, EventHandler<DialogClickEventArgs>>>();

        // The dialog on screen, and the thread that reads the person's answers from the console.
        static AlertDialog shown;
        static Thread reader;

        public class Builder
        {
            AlertDialog dialog = new AlertDialog();

            public Builder(Context context)
            {
            }

            public Builder SetTitle(string title)
            {
                dialog.title = title;
                return this;
            }

            public Builder SetMessage(string message)
            {
                dialog.message = message;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.buttons.Add(new KeyValuePair<string, EventHandler<DialogClickEventArgs>>(text, handler));
                return this;
            }

            /// <summary>
            /// Each call adds another button, so setting the same kind twice gives two buttons;
            /// Android's builder keeps one button per kind and a later call replaces the earlier
            /// one.
            /// </summary>
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.buttons.Add(new KeyValuePair<string, EventHandler<DialogClickEventArgs>>(text, handler));
                return this;
            }

            public AlertDialog Create()
            {
                return dialog;
            }
        }

        public void Show()
        {
            Console.WriteLine("[Dialog] " + title);
            Console.WriteLine("[Dialog] " + message);
            Console.WriteLine("[Dialog] type one of: " + string.Join(" | ", buttons.Select(b => b.Key)));
            lock (typeof(AlertDialog))
            {
                shown = this;
                if (reader == null)
                {
                    reader = new Thread(ReadAnswers) { IsBackground = true, Name = "dialog answers" };
                    reader.Start();
                }
            }
        }

        static void ReadAnswers()
        {
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                lock (typeof(AlertDialog))
                {
                    if (shown == null)
                        continue;
                    int which = shown.buttons.FindIndex(b => string.Equals(b.Key, line.Trim(), StringComparison.OrdinalIgnoreCase));
                    if (which < 0)
                        continue;
                    AlertDialog dialog = shown;
                    shown = null;
                    Console.WriteLine("[Dialog] answered: " + dialog.buttons[which].Key);
                    // Android runs the button's handler on the UI thread; -1 is the positive button, -2 the negative.
                    Looper.Post(() => dialog.buttons[which].Value(dialog, new DialogClickEventArgs(-1 - which)), 0);
                }
            }
            lock (typeof(AlertDialog))
                reader = null;
        }
    }
}

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string WindowService = "window";
        public const string VibratorService = "vibrator";

        /// <summary>
        /// Only the window and vibrator services exist here; any other name gives null, though
        /// Android has many more services.
        /// </summary>
        public Java.Lang.Object GetSystemService(string name)
        {
            if (name == WindowService)
                return WindowManagerService.Instance;
            if (name == VibratorService)
                return Vibrator.Instance;
            return null;
        }

        /// <summary>
        /// Only prints the intent; Android starts a matching activity or throws
        /// ActivityNotFoundException when none can handle it.
        /// </summary>
        public void StartActivity(Intent intent)
        {
            Console.WriteLine("[StartActivity] " + intent);
        }
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";

        Dictionary<string, object> extras = new Dictionary<string, object>();

        public string Action { get; set; }
        public Android.Net.Uri Data { get; private set; }
        public string Type { get; private set; }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public Intent PutExtra(string name, string value)
        {
            extras[name] = value;
            return this;
        }

        public Intent PutExtra(string name, string[] value)
        {
            extras[name] = value;
            return this;
        }

        public Intent SetType(string type)
        {
            Type = type;
            return this;
        }

        /// <summary>
        /// The extras are listed in full here, while Android's Intent text shows only that it has
        /// extras.
        /// </summary>
        public override string ToString()
        {
            return "Intent { act=" + Action + (Data != null ? " dat=" + Data : "") + (Type != null ? " typ=" + Type : "")
                + (extras.Count > 0 ? " extras={" + string.Join(", ", extras.Select(e => e.Key + "=" + (e.Value is string[] list ? "[" + string.Join(", ", list) + "]" : e.Value))) + "}" : "") + " }";
        }
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; private set; }
    }

    public enum FileCreationMode
    {
        Private = 0
    }

    public interface ISharedPreferences
    {
        bool Contains(string key);
        string GetString(string key, string defValue);
        bool GetBoolean(string key, bool defValue);
        int GetInt(string key, int defValue);
        long GetLong(string key, long defValue);
        float GetFloat(string key, float defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutLong(string key, long value);
        ISharedPreferencesEditor PutFloat(string key, float value);
        ISharedPreferencesEditor Remove(string key);
        bool Commit();
    }

    // One file per activity, one line per key: type, key and value, tab-separated, escaped.
    // Reading a key as another type than it was stored with throws, as Android's ClassCastException.
    class SharedPreferences : ISharedPreferences
    {
        static object fileLock = new object();
        string path;
        Dictionary<string, object> values;

        internal SharedPreferences(string name)
        {
            string folder = Environment.GetEnvironmentVariable("MUADV_PREFS_DIR");
            if (string.IsNullOrEmpty(folder))
                folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MUAdv");
            path = Path.Combine(folder, name + ".prefs");
            lock (fileLock)
                values = Load();
        }

        Dictionary<string, object> Load()
        {
            Dictionary<string, object> loaded = new Dictionary<string, object>();
            if (!File.Exists(path))
                return loaded;
            foreach (string line in File.ReadAllLines(path))
            {
                string[] parts = line.Split('\t');
                string text = Regex.Unescape(parts[2]);
                loaded[Regex.Unescape(parts[1])] = parts[0] switch
                {
                    "bool" => bool.Parse(text),
                    "int" => int.Parse(text, CultureInfo.InvariantCulture),
                    "long" => long.Parse(text, CultureInfo.InvariantCulture),
                    "float" => float.Parse(text, CultureInfo.InvariantCulture),
                    _ => (object)text
                };
            }
            return loaded;
        }

        static string Escape(string text)
        {
            return text.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        internal bool Commit(List<string> removals, Dictionary<string, object> changes)
        {
            lock (fileLock)
            {
                values = Load();
                foreach (string key in removals)
                    values.Remove(key);
                foreach (var change in changes)
                    values[change.Key] = change.Value;
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllLines(path + ".tmp", values.Select(v => (v.Value is bool ? "bool" : v.Value is int ? "int" : v.Value is long ? "long" : v.Value is float ? "float" : "string")
                    + "\t" + Escape(v.Key) + "\t" + Escape(Convert.ToString(v.Value, CultureInfo.InvariantCulture))));
                File.Move(path + ".tmp", path, true);
            }
            // Gives true or throws when the file cannot be written; Android's commit returns false
            // when the write fails.
            return true;
        }

        T Get<T>(string key, T defValue)
        {
            object value;
            return values.TryGetValue(key, out value) ? (T)value : defValue;
        }

        public bool Contains(string key) { return values.ContainsKey(key); }
        public string GetString(string key, string defValue) { return Get(key, defValue); }
        public bool GetBoolean(string key, bool defValue) { return Get(key, defValue); }
        public int GetInt(string key, int defValue) { return Get(key, defValue); }
        public long GetLong(string key, long defValue) { return Get(key, defValue); }
        public float GetFloat(string key, float defValue) { return Get(key, defValue); }

        public ISharedPreferencesEditor Edit()
        {
            return new Editor(this);
        }

        class Editor : ISharedPreferencesEditor
        {
            SharedPreferences prefs;
            List<string> removals = new List<string>();
            Dictionary<string, object> changes = new Dictionary<string, object>();

            public Editor(SharedPreferences prefs)
            {
                this.prefs = prefs;
            }

            ISharedPreferencesEditor Put(string key, object value)
            {
                // A null string is kept as a value and comes back from the file as an empty string
                // after a reload; Android treats putting a null string as removing the key.
                changes[key] = value;
                return this;
            }

            public ISharedPreferencesEditor PutString(string key, string value) { return Put(key, value); }
            public ISharedPreferencesEditor PutBoolean(string key, bool value) { return Put(key, value); }
            public ISharedPreferencesEditor PutInt(string key, int value) { return Put(key, value); }
            public ISharedPreferencesEditor PutLong(string key, long value) { return Put(key, value); }
            public ISharedPreferencesEditor PutFloat(string key, float value) { return Put(key, value); }

            public ISharedPreferencesEditor Remove(string key)
            {
                removals.Add(key);
                return this;
            }

            public bool Commit()
            {
                return prefs.Commit(removals, changes);
            }
        }
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1,
        Sensor = 4
    }

    [Flags]
    public enum ConfigChanges
    {
        Keyboard = 16,
        KeyboardHidden = 32,
        Orientation = 128,
        ScreenSize = 1024
    }

    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1,
        SingleTask = 2,
        SingleInstance = 3
    }
}

namespace Android.Content.Res
{
    // Named by a using only.
    static class Placeholder
    {
    }
}

namespace Android.Provider
{
    // Named by a using only.
    static class Placeholder
    {
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        string address;

        public static Uri Parse(string uriString)
        {
            return new Uri { address = uriString };
        }

        public override string ToString()
        {
            return address;
        }
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
    }

    public class Message : Java.Lang.Object
    {
    }

    // A Handler made on the UI thread runs its messages there.
    public class Handler : Java.Lang.Object
    {
        /// <summary>
        /// Every handler here runs its messages on the one looper thread, whatever thread made it;
        /// Android uses the looper of the thread that created the handler.
        /// </summary>
        public bool SendMessage(Message msg)
        {
            Looper.Post(() => HandleMessage(msg), 0);
            return true;
        }

        public virtual void HandleMessage(Message msg)
        {
        }
    }

    public class Vibrator : Java.Lang.Object
    {
        internal static Vibrator Instance = new Vibrator();

        public void Vibrate(long milliseconds)
        {
            Console.WriteLine("[Vibrator] " + milliseconds + " ms");
        }
    }

    // Android's UI thread: one thread that runs the posted work in order, each piece after the delay asked.
    static class Looper
    {
        static BlockingCollection<Action> queue = new BlockingCollection<Action>();

        static Looper()
        {
            new Thread(() =>
            {
                foreach (Action work in queue.GetConsumingEnumerable())
                    work();
            }) { IsBackground = true, Name = "UI looper" }.Start();
        }

        internal static void Post(Action work, long delayMillis)
        {
            if (delayMillis <= 0)
                queue.Add(work);
            else
                Task.Delay(TimeSpan.FromMilliseconds(delayMillis)).ContinueWith(t => queue.Add(work));
        }
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }

    public static class Extensions
    {
        public static T JavaCast<T>(this Java.Lang.Object instance) where T : class
        {
            return (T)(object)instance;
        }
    }
}
