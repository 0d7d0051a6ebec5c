using System;
using java.lang;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
namespace velmeren.fenvozo {
    /// <summary>
    /// This class is an <code>Event</code> log entry container. Each instance contains all the 
    /// information that can be logged in a log entry.
    /// </summary>
    public sealed class EventLogEntry {
        
        public long timestamp;
        
        public System.String message;

        /// <summary>
        /// MemberwiseClone makes a shallow copy: the clone gets the same timestamp and refers to
        /// the same message string.
        /// </summary>
        [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        [JavaFlags(4227076)]
        public System.Object MemberwiseClone() {
            ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }

        [JavaFlags(4227073)]
        public override System.String ToString() {
            return ObjectImpl.jloToString(this);
        }
    }
}
