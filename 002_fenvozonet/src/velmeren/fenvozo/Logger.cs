/*
 * Base class for loggers that turn access records, event messages and errors into entries and
 * either write them at once or queue them for a background thread. The interval set by init picks
 * the mode: zero sends each entry straight to _output, and any other value adds it to the inner
 * Log queue, which run drains. Subclasses supply the three output overloads. Global flags on
 * fenvozo decide which kinds are logged and when run stops. destroy drains whatever is still
 * queued.
 */
using System;
namespace velmeren.fenvozo
{
    [com.ms.vjsharp.cor.JavaInterfaces("1;java/lang/Runnable;")]
    public abstract partial class Logger : java.lang.Runnable
    {
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/Exception;")]
        public abstract void output(AccessLogEntry entry);
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/Exception;")]
        public abstract void output(EventLogEntry entry);
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/Exception;")]
        public abstract void output(ErrorLogEntry entry);
        public virtual void  run()
        {
            // With interval zero nothing is ever queued, so the thread has no work and ends at
            // once.
            if (interval == 0)
                return ;
            while (!fenvozo.termination_flag)
            {
                // This loop polls rather than waits. It checks the queue every interval
                // milliseconds and rechecks the termination flag after each sleep, so shutdown is
                // noticed within about one interval even while the queue stays empty.
                while (queue.size() == 0)
                {
                    try
                    {
                        java.lang.Thread.sleep(interval);
                    }
                    catch (java.lang.InterruptedException)
                    {
                    }
                    if (fenvozo.termination_flag)
                        return ;
                }
                // Drains everything queued, including entries added during the drain, then goes
                // back to polling.
                outputAll();
            }
        }
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/Exception;")]
        public virtual void  init(java.util.Hashtable _parameters)
        {
            parameters = _parameters;
            // Parameter values arrive as String arrays, and only the first element is read;
            // without an "interval" key the default constant stays.
            interval = Constants.DEFAULT_LOGGER_INTERVAL;
            System.Object value = _parameters.get("interval");
            if (value != null)
            {
                interval = java.lang.Integer.parseInt(((System.String[]) value)[0]);
                // Positive values below the minimum are raised to it: with a minimum of 1000, a
                // setting of 200 becomes 1000. Zero is kept as is and selects synchronous output.
                if (interval > 0 && interval < Constants.MINIMUM_LOGGER_INTERVAL)
                    interval = Constants.MINIMUM_LOGGER_INTERVAL;
            }
        }
        private void  _output(System.Object entry)
        {
            try
            {
                // Dispatches on the runtime type. Anything that is neither an access nor an event
                // entry is cast to ErrorLogEntry; the only code that queues or passes entries here
                // is the three log overloads below.
                if (entry is AccessLogEntry)
                    output((AccessLogEntry) entry);
                else if (entry is EventLogEntry)
                    output((EventLogEntry) entry);
                else
                    output((ErrorLogEntry) entry);
            }
            catch (System.Exception x)
            {
                // A failing write is printed to standard error and swallowed, so one bad entry
                // does not stop outputAll from draining the rest.
                java.lang.System.err.println(x.ToString());
            }
        }
        public virtual void  outputAll()
        {
            System.Object entry;
            // next returns null once the queue is empty, which ends the drain.
            while ((entry = queue.next()) != null)
                _output(entry);
        }
        public virtual void  destroy()
        {
            outputAll();
        }
        public virtual void  log(AccessLogEntry entry)
        {
            // Access entries are dropped entirely, not queued, while access logging is switched
            // off.
            if (!fenvozo.logAccess)
                return ;
            if (interval == 0)
            {
                _output(entry);
            }
            else
            {
                queue.add(entry);
            }
        }
        public virtual void  log(System.String msg)
        {
            if (!fenvozo.logEvents)
                return ;
            // The timestamp is taken when the message is logged, not when it is written, so queued
            // entries keep their real time.
            EventLogEntry e = new EventLogEntry();
            e.timestamp = java.lang.System.currentTimeMillis();
            e.message = msg;
            if (interval == 0)
            {
                _output(e);
            }
            else
            {
                queue.add(e);
            }
        }
        public virtual void  log(java.lang.Throwable ex, System.String msg)
        {
            if (!fenvozo.logErrors)
                return ;
            // Unwraps reflection wrappers, including nested ones, so the entry records the
            // exception that the invoked code actually threw.
            while (ex is java.lang.reflect.InvocationTargetException)
                ex = ((java.lang.reflect.InvocationTargetException) ex).getTargetException();
            ErrorLogEntry e = new ErrorLogEntry();
            e.timestamp = java.lang.System.currentTimeMillis();
            e.error = ex;
            e.message = msg;
            if (interval == 0)
            {
                _output(e);
            }
            else
            {
                queue.add(e);
            }
        }
        public virtual void  log(java.lang.Throwable ex)
        {
            // Logs the error with an empty message.
            log(ex, "");
        }
        public Logger()
        {
            queue = new Logger.Log(this);
        }
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;"), 
        com.ms.vjsharp.cor.JavaFlags(4227076)]
        public virtual Object MemberwiseClone()
        {
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }
        [com.ms.vjsharp.cor.JavaFlags(4227073)]
        public override String ToString()
        {
            return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
        }
        private Log queue;
        private java.util.Hashtable parameters;
        [com.ms.vjsharp.cor.JavaFlags(4)]
        public int interval;
        [com.ms.vjsharp.cor.InnerAttribute]
        [com.ms.vjsharp.cor.JavaFlags(48)]
        public sealed class Log
        {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized), 
            com.ms.vjsharp.cor.JavaFlags(48)]
            public Object next()
            {
                // Removes and returns the oldest entry, or returns null when the queue is empty.
                // The size check and the removal run under one lock, so two drainers can never
                // take the same item.
                if (items.size() > 0)
                {
                    Object curr_item = items.elementAt(0);
                    items.removeElementAt(0);
                    return curr_item;
                }
                else
                {
                    return null;
                }
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized), 
            com.ms.vjsharp.cor.JavaFlags(48)]
            public void add(System.Object obj)
            {
                items.addElement(obj);
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized), 
            com.ms.vjsharp.cor.JavaFlags(48)]
            public int size()
            {
                return items.size();
            }
            [com.ms.vjsharp.cor.JavaFlags(0)]
            public Log(Logger owner)
            {
                outer = owner;
                com.ms.vjsharp.lang.ObjectImpl.getClass(owner);
                items = new java.util.Vector();
            }
            private java.util.Vector items;
            private Logger outer;
            [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;"), 
            com.ms.vjsharp.cor.JavaFlags(4227076)]
            public Object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }
            [com.ms.vjsharp.cor.JavaFlags(4227073)]
            public override String ToString()
            {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }
        }
    }
}
