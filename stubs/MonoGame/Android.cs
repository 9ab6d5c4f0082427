// Stands in for MonoGame's Android-only parts: AndroidGameActivity and Game.Activity, the accelerometer of
// Microsoft.Devices.Sensors, Guide.IsTrialMode of GamerServices, and the Net and Storage namespaces.
// The Left/Right arrow keys tilt the device: the accelerometer reports while started, Left as X = +0.3 (as a
// device tilted to the left reads it; the game turns that into the hero moving left), Right as X = -0.3.
using System;
using System.Threading;
using Android.App;
using Android.OS;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework
{
    public class AndroidGameActivity : Activity
    {
        internal static AndroidGameActivity current;

        // The newest activity is the game's (constructing one is how a test sets it).
        public AndroidGameActivity()
        {
            current = this;
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            current = this;
            base.OnCreate(savedInstanceState);
        }
    }

    public static class GameActivityExtensions
    {
        extension(Game)
        {
            public static AndroidGameActivity Activity => AndroidGameActivity.current;
        }
    }
}

namespace Microsoft.Devices.Sensors
{
    public struct AccelerometerReading
    {
        public Vector3 Acceleration { get; set; }
    }

    public class SensorReadingEventArgs<T> : EventArgs
    {
        public T SensorReading { get; set; }
    }

    public class AccelerometerFailedException : Exception
    {
    }

    public class Accelerometer
    {
        System.Threading.Timer timer;

        public event EventHandler<SensorReadingEventArgs<AccelerometerReading>> CurrentValueChanged;

        public TimeSpan TimeBetweenUpdates { get; set; }

        public void Start()
        {
            if (timer == null)
                timer = new System.Threading.Timer(report, null, 0, Math.Max(16, (long)TimeBetweenUpdates.TotalMilliseconds));
        }

        public void Stop()
        {
            if (timer != null)
                timer.Dispose();
            timer = null;
        }

        void report(object state)
        {
            KeyboardState keys;
            try
            {
                keys = Keyboard.GetState();
            }
            catch (InvalidOperationException)
            {
                // the game thread changed the pressed keys while they were read; the next report reads them again
                return;
            }
            float x = (keys.IsKeyDown(Keys.Left) ? 0.3f : 0f) - (keys.IsKeyDown(Keys.Right) ? 0.3f : 0f);
            EventHandler<SensorReadingEventArgs<AccelerometerReading>> handler = CurrentValueChanged;
            if (handler != null)
                handler(this, new SensorReadingEventArgs<AccelerometerReading> { SensorReading = new AccelerometerReading { Acceleration = new Vector3(x, 0f, -1f) } });
        }
    }
}

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        // XNA's switch to try the trial; no licence is bought here, so only a test turns it off.
        public static bool SimulateTrialMode { get; set; } = true;

        public static bool IsTrialMode
        {
            get { return SimulateTrialMode; }
        }
    }
}

namespace Microsoft.Xna.Framework.Net
{
    // Named by a using only.
    static class Placeholder
    {
    }
}

namespace Microsoft.Xna.Framework.Storage
{
    // Named by a using only.
    static class Placeholder
    {
    }
}
