/*
 * Hands accepted sockets from producers to consumers in first-in, first-out order, with both
 * methods synchronized on the instance. add appends a socket and wakes all waiting threads. next
 * blocks until a socket is queued, then removes and returns it.
 */
namespace velmeren.fenvozo;
using System.Runtime.CompilerServices;
using java.io;
using javax.servlet;
using javax.servlet.http;

public sealed class RequestQueue {
    java.util.Vector queue;

    public RequestQueue() {
        queue = new java.util.Vector();
    }

    public RequestQueue(int size) {
        queue = new java.util.Vector(size);
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    public void add(java.net.Socket socket) {
        queue.addElement(socket);
        com.ms.vjsharp.lang.ObjectImpl.notifyAll(this);
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    public java.net.Socket next() {
        while (queue.size() == 0) {
            try {
                com.ms.vjsharp.lang.ObjectImpl.wait(this);
            }
            catch (java.lang.InterruptedException) {
                // An interrupt ends the wait with null only when stop_flag is set; otherwise the
                // thread keeps waiting.
                if (fenvozo.stop_flag) {
                    return null;
                }
            }
        }
        java.net.Socket socket = ((java.net.Socket)(queue.elementAt(0)));
        queue.removeElementAt(0);
        return socket;
    }
}
