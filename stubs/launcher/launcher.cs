// Stands in for Android starting the app: the program's Main plays the device's part. It turns the mouse into the
// touch screen and starts the activity marked [Activity(MainLauncher = true)] (creates it and calls its OnCreate).
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.OS;
using Microsoft.Xna.Framework.Input.Touch;

namespace Android.App
{
    public static class Launcher
    {
        static void Main()
        {
            // MonoGame keeps these on the game's window, which the activity's OnCreate makes before it runs the game:
            // set them as soon as that window exists.
            new Thread(() =>
            {
                while (true)
                {
                    try
                    {
                        TouchPanel.EnableMouseTouchPoint = true;
                        TouchPanel.EnableMouseGestures = true;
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
    }
}
