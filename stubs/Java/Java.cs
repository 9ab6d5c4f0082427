// Stands in for Java's classes as Xamarin.Android binds them: Java.Lang.Object and IRunnable, Java.Util.Timer and
// TimerTask. A Timer runs its task for real, after the delay asked, on a background thread (as Java's Timer does).
using System;
using System.Threading.Tasks;

namespace Java.Lang
{
    public class Object
    {
    }

    public interface IRunnable
    {
        void Run();
    }
}

namespace Java.Util
{
    public abstract class TimerTask : Java.Lang.Object, Java.Lang.IRunnable
    {
        public abstract void Run();
    }

    public class Timer : Java.Lang.Object
    {
        bool cancelled;

        public void Schedule(TimerTask task, long delay)
        {
            Task.Delay(TimeSpan.FromMilliseconds(delay)).ContinueWith(t => { if (!cancelled) task.Run(); });
        }

        // Ends the timer: tasks it has not run yet never run.
        public void Cancel()
        {
            cancelled = true;
        }
    }
}
