// Stand-in for J#'s com.ms.vjsharp.lang.ObjectImpl: the java.lang.Object methods (clone, getClass, toString, wait/notify) for any .NET object.
using System;
using System.Reflection;
using System.Threading;

namespace com.ms.vjsharp.lang
{
    public sealed class ObjectImpl
    {
        private ObjectImpl() { }

        private static readonly MethodInfo memberwiseClone =
            typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>Java's Object.clone: a shallow copy, for objects that are Cloneable (System.ICloneable in J#).</summary>
        public static object clone(object obj)
        {
            checkNull(obj);
            if (!(obj is ICloneable))
                throw new java.lang.CloneNotSupportedException(java.lang.Class.javaName(obj.GetType()));
            return memberwiseClone.Invoke(obj, null);
        }

        public static java.lang.Class getClass(object obj) => java.lang.Class.FromType(checkNull(obj).GetType());

        /// <summary>Java's Object.toString: "ClassName@hexhash".</summary>
        public static string jloToString(object obj) =>
            java.lang.Class.javaName(checkNull(obj).GetType()) + "@" + ((uint)obj.GetHashCode()).ToString("x");

        /// <summary>obj.toString() on any object, with Java's text for booleans and numbers.</summary>
        public static string toString(object obj) => StringImpl.valueOf(checkNull(obj));

        /// <summary>Java's Object.wait(): the caller must hold obj's monitor (lock / MethodImplOptions.Synchronized).</summary>
        public static void wait(object obj)
        {
            try
            {
                Monitor.Wait(checkNull(obj));
            }
            catch (ThreadInterruptedException)
            {
                throw new java.lang.InterruptedException();
            }
        }

        public static void notify(object obj) => Monitor.Pulse(checkNull(obj));

        public static void notifyAll(object obj) => Monitor.PulseAll(checkNull(obj));

        private static object checkNull(object obj)
        {
            if (obj == null)
                throw new java.lang.NullPointerException();
            return obj;
        }
    }
}
