// Stand-in for J#'s java.lang.Thread, over a background System.Threading.Thread; non-daemon threads are awaited by Utilities.cleanupAfterMainReturns.
using System.Collections.Generic;
using System.Threading;

namespace java.lang
{
    public class Thread : Runnable
    {
        private static int threadNumber;
        private static readonly object liveLock = new object();
        private static readonly HashSet<Thread> liveNonDaemons = new HashSet<Thread>();

        [global::System.ThreadStatic]
        private static Thread current;

        private readonly Runnable target;
        private readonly string name;
        private readonly object stateLock = new object();
        private global::System.Threading.Thread thread;
        private bool daemon;

        public Thread() : this(null) { }

        public Thread(Runnable target)
        {
            this.target = target;
            name = "Thread-" + (Interlocked.Increment(ref threadNumber) - 1);
            Thread creator = current;
            daemon = creator != null ? creator.daemon : global::System.Threading.Thread.CurrentThread.IsBackground;
        }

        /// <summary>Runs run() on a new background .NET thread. An exception that escapes run() is printed to System.err.</summary>
        public void start()
        {
            lock (stateLock)
            {
                if (thread != null)
                    throw new IllegalThreadStateException();
                // The .NET thread is always a background thread, so unlike Java the process does
                // not wait for non-daemon threads by itself. Only joinNonDaemonThreads waits for
                // them.
                thread = new global::System.Threading.Thread(body) { IsBackground = true, Name = name };
                if (!daemon)
                {
                    lock (liveLock)
                        liveNonDaemons.Add(this);
                }
                thread.Start();
            }
        }

        private void body()
        {
            current = this;
            try
            {
                run();
            }
            catch (global::System.Exception e)
            {
                System.err.print("Exception in thread \"" + name + "\" ");
                Throwable.wrap(e).printStackTrace(System.err);
            }
            finally
            {
                lock (liveLock)
                {
                    liveNonDaemons.Remove(this);
                    global::System.Threading.Monitor.PulseAll(liveLock);
                }
            }
        }

        /// <summary>Calls the Runnable given to the constructor, if any; subclasses override it.</summary>
        public virtual void run()
        {
            if (target != null)
                target.run();
        }

        /// <summary>Sleeps that many milliseconds; throws InterruptedException when interrupted.</summary>
        public static void sleep(long millis)
        {
            if (millis < 0)
                throw new IllegalArgumentException("timeout value is negative");
            try
            {
                do
                {
                    int step = (int)global::System.Math.Min(millis, int.MaxValue);
                    global::System.Threading.Thread.Sleep(step);
                    millis -= step;
                }
                while (millis > 0);
            }
            catch (ThreadInterruptedException)
            {
                throw new InterruptedException("sleep interrupted");
            }
        }

        /// <summary>Marks the thread daemon (not awaited when main returns) or not; only before start().</summary>
        public void setDaemon(bool on)
        {
            lock (stateLock)
            {
                if (thread != null && thread.IsAlive)
                    throw new IllegalThreadStateException();
                daemon = on;
            }
        }

        /// <summary>Blocks until no started non-daemon thread is running (used when main returns).</summary>
        internal static void joinNonDaemonThreads()
        {
            Thread self = current;
            lock (liveLock)
            {
                while (liveNonDaemons.Count > (self != null && liveNonDaemons.Contains(self) ? 1 : 0))
                    global::System.Threading.Monitor.Wait(liveLock);
            }
        }
    }
}
