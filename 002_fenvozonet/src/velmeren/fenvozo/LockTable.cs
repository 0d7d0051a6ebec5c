/*
 * Hands out one shared object per key from a Hashtable, so every caller asking for the same key
 * gets the same instance until unlock drops the entry. Both methods synchronize on the LockTable
 * instance, so the lookup and insert in lock happen as one step.
 */
using System;
namespace velmeren.fenvozo
{
    public sealed class LockTable
    {
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized), 
        com.ms.vjsharp.cor.JavaFlags(49)]
        public Object @lock(System.Object key)
        {
            // The first caller for a key stores the key as its own value and gets it back. Later
            // callers receive that stored instance, not their own argument, until unlock removes
            // it; the next call then starts over with its own key.
            Object o = locks.get(key);
            if (o == null)
            {
                locks.put(key, key);
                return key;
            }
            else
            {
                return o;
            }
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized), 
        com.ms.vjsharp.cor.JavaFlags(49)]
        public void unlock(System.Object key)
        {
            locks.remove(key);
        }
        public LockTable()
        {
            locks = new java.util.Hashtable();
        }
        private java.util.Hashtable locks;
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
