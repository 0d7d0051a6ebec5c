/*
 * Records a deadline a given number of seconds after construction and reports how many whole
 * seconds remain, with -1 meaning no deadline.
 */
using System;
using java.lang;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
namespace velmeren.fenvozo {
    /// <summary>
    /// This class implements a simple delay timeout class for use in fenvozo.
    /// </summary>
    public sealed class Delay {
        
        [JavaFlags(0)]
        public long start_time;
        
        [JavaFlags(0)]
        public int seconds;
        
        [JavaFlags(0)]
        public long end_time;
        
        public Delay(int _seconds) {
            seconds = _seconds;
            if (seconds != - 1) {
                start_time = java.lang.System.currentTimeMillis();
                // Casting SECOND to long keeps the product from overflowing int; Delay(30) created
                // at 10,000 ms ends at 40,000.
                end_time = start_time + seconds * (long) Constants.SECOND;
            }
        }

        [JavaFlags(17)]
        public int getSecondsRemaining() {
            if (seconds == - 1) {
                return - 1;
            }
            // Division truncates toward zero: 2,500 ms left gives 2, and a deadline already passed
            // gives 0.
            int seconds_remaining = (int) ((end_time - java.lang.System.currentTimeMillis()) / Constants.SECOND);
            if (seconds_remaining > 0) {
                return seconds_remaining;
            }
            return 0;
        }

        [JavaFlags(4227076)]
        [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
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
