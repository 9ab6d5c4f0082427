// Stands in for Android starting the app: the program's Main plays the device's part. It turns the mouse into the
// touch screen and starts the activity marked [Activity(MainLauncher = true)] (creates it and calls its OnCreate).
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using Android.OS;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace Android.App
{
    public static class Launcher
    {
        // SDL's event watch: int (*SDL_EventFilter)(void *userdata, SDL_Event *event)
        delegate int SdlEventFilter(IntPtr userdata, IntPtr sdlEvent);

        [DllImport("libSDL2-2.0.so.0")]
        static extern void SDL_AddEventWatch(SdlEventFilter filter, IntPtr userdata);

        static SdlEventFilter mouseWatch = mouseToTouch;
        // MonoGame's own entry for touches (its DesktopGL platform never calls it, so the switches alone do nothing).
        static MethodInfo addTouchEvent = typeof(TouchPanel).GetMethod("AddEvent", BindingFlags.Static | BindingFlags.NonPublic, new[] { typeof(int), typeof(TouchLocationState), typeof(Vector2), typeof(bool) });

        static void Main()
        {
            // MonoGame keeps the switches on the game's window, which the activity's OnCreate makes before it runs the
            // game: switch them on as soon as that window exists, then watch its mouse.
            new Thread(() =>
            {
                while (true)
                {
                    try
                    {
                        TouchPanel.EnableMouseTouchPoint = true;
                        TouchPanel.EnableMouseGestures = true;
                        SDL_AddEventWatch(mouseWatch, IntPtr.Zero);
                        return;
                    }
                    catch (NullReferenceException)
                    {
                        Thread.Sleep(1);
                    }
                }
            }) { IsBackground = true }.Start();

            Type main = Assembly.GetEntryAssembly().GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            Activity activity = (Activity)Activator.CreateInstance(main);
            main.GetMethod("OnCreate", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(Bundle) }, null)
                .Invoke(activity, BindingFlags.DoNotWrapExceptions, null, new object[] { null }, null);
        }

        // SDL calls this on the game's thread while it takes the window's events: the left button is the finger.
        // SDL_MOUSEMOTION (0x400) has the held buttons at offset 16, SDL_MOUSEBUTTONDOWN/UP (0x401/0x402) the button;
        // both have x and y at offsets 20 and 24.
        static int mouseToTouch(IntPtr userdata, IntPtr sdlEvent)
        {
            int type = Marshal.ReadInt32(sdlEvent);
            TouchLocationState state;
            if (type == 0x401 && Marshal.ReadByte(sdlEvent, 16) == 1)
                state = TouchLocationState.Pressed;
            else if (type == 0x402 && Marshal.ReadByte(sdlEvent, 16) == 1)
                state = TouchLocationState.Released;
            else if (type == 0x400 && (Marshal.ReadInt32(sdlEvent, 16) & 1) != 0)
                state = TouchLocationState.Moved;
            else
                return 1;
            addTouchEvent.Invoke(null, new object[] { 0, state, new Vector2(Marshal.ReadInt32(sdlEvent, 20), Marshal.ReadInt32(sdlEvent, 24)), true });
            return 1;
        }
    }
}
