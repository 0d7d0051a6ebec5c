/*
 * Keeps a bounded set of database connections: idle wrappers wait on a stack, and currentSize
 * counts every connection opened and not yet killed, idle or handed out. Construction loads the
 * driver class and opens the initial connections. getConnection reuses the most recently returned
 * idle wrapper or opens a new one while under maxSize, and a wrapper's close calls putConnection
 * to push it back. checkConnections kills idle connections past their expiry, and destroy kills
 * every idle one and sets the stack to null, after which getConnection returns null and returned
 * wrappers are killed. Each public method except the constructors takes the lock on the pool.
 */
namespace velmeren.sql;

using System.Runtime;
using System.Runtime.CompilerServices;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using java.sql;
using java.util;
using java.lang;


public sealed partial class ConnectionPool
{
    /// <summary>
    /// Idle wrappers ready for reuse. It is null once destroy has run, which the other methods
    /// treat as a shut pool.
    /// </summary>
    [JavaFlags(4)]
    public java.util.Stack connections;

    [JavaFlags(4)]
    public string databaseUrl;

    [JavaFlags(4)]
    public java.util.Properties info;

    [JavaFlags(4)]
    public int initSize;

    /// <summary>
    /// Connections opened and not yet killed, both idle and in use; getConnection never raises it
    /// above maxSize.
    /// </summary>
    [JavaFlags(4)]
    public int currentSize;

    [JavaFlags(4)]
    public int maxSize;

    [JavaFlags(4)]
    public string driver;

    /// <summary>
    /// Idle lifetime in milliseconds; 0 or less turns expiry off.
    /// </summary>
    [JavaFlags(4)]
    public long timeout;

    [JavaThrownExceptions("1;java/sql/SQLException;")]
    [JavaFlags(4)]
    public ConnectionPool(string driver, string url, java.util.Properties info, int initSize, int maxSize, long timeout)
    {
        this.createConnectionPool(driver, url, info, initSize, maxSize, timeout);
    }

    [JavaThrownExceptions("1;java/sql/SQLException;")]
    [JavaFlags(4)]
    public ConnectionPool(string driver, string url, int initSize, int maxSize, long timeout)
    {
        java.util.Properties info = new java.util.Properties();
        this.createConnectionPool(driver, url, info, initSize, maxSize, timeout);
    }

    /// <summary>
    /// Passes user and password as connection properties, leaving out any that are null.
    /// </summary>
    [JavaThrownExceptions("1;java/sql/SQLException;")]
    [JavaFlags(4)]
    public ConnectionPool(string driver, string url, string user, string password, int initSize, int maxSize, long timeout)
    {
        java.util.Properties info = new java.util.Properties();
        if (user != null)
        {
            info.put("user", user);
        }
        if (password != null)
        {
            info.put("password", password);
        }
        this.createConnectionPool(driver, url, info, initSize, maxSize, timeout);
    }

    /// <summary>
    /// How many more connections can be handed out: the room left to open new ones plus the idle
    /// ones. With maxSize 10, currentSize 4 and 1 idle, it gives 7.
    /// </summary>
    [JavaFlags(49)]
    public int available()
    {
        lock (this)
        {
            return this.maxSize - this.currentSize + this.connections.size();
        }
    }

    /// <summary>
    /// Connections handed out and not yet returned, i.e. all open ones minus the idle ones.
    /// </summary>
    [JavaFlags(49)]
    public int inUse()
    {
        lock (this)
        {
            return this.currentSize - this.connections.size();
        }
    }

    [JavaFlags(49)]
    public int capacity()
    {
        lock (this)
        {
            return this.maxSize;
        }
    }

    [JavaFlags(49)]
    public int size()
    {
        lock (this)
        {
            return this.currentSize;
        }
    }

    [JavaFlags(49)]
    public string url()
    {
        lock (this)
        {
            return this.databaseUrl;
        }
    }

    /// <summary>
    /// Returns an idle wrapper if there is one, or else opens a new one while below maxSize. It
    /// returns null when the pool is destroyed or full, so callers must check for null. Idle
    /// wrappers are handed out without checking their expiry.
    /// </summary>
    [JavaThrownExceptions("1;java/sql/SQLException;")]
    [JavaFlags(52)]
    public Connection getConnection()
    {
        lock (this)
        {
            if (this.connections == null)
            {
                return null;
            }
            if (this.connections.size() == 0)
            {
                if (this.currentSize >= this.maxSize)
                {
                    return null;
                }
                java.sql.Connection connection = null;
                try
                {
                    connection = java.sql.DriverManager.getConnection(this.databaseUrl, this.info);
                    Connection pooled = new Connection(this, connection);
                    // The count rises only after the driver connection and wrapper exist, so a
                    // failed open leaves currentSize unchanged.
                    this.currentSize++;
                    return pooled;
                }
                catch (java.sql.SQLException)
                {
                    // Closes a driver connection obtained before the failure, then rethrows to the
                    // caller.
                    if (connection != null)
                    {
                        connection.close();
                    }
                    throw;
                }
            }
            Connection pooledConnection = (Connection)this.connections.pop();
            // Clears the flag so the next close returns the wrapper to the pool again.
            pooledConnection.closed = false;
            return pooledConnection;
        }
    }

    /// <summary>
    /// Loading the driver class lets it register with DriverManager, and a missing class is turned
    /// into a SQLException carrying its message. It then opens min(initSize, maxSize) connections
    /// up front, so initSize 5 with maxSize 3 opens 3.
    /// </summary>
    [JavaThrownExceptions("1;java/sql/SQLException;")]
    [JavaFlags(18)]
    private void createConnectionPool(string driver, string url, java.util.Properties info, int initSize, int maxSize, long timeout)
    {
        try
        {
            java.lang.Class.forName(driver);
        }
        catch (java.lang.ClassNotFoundException e)
        {
            throw new java.sql.SQLException(e.getMessage());
        }
        this.driver = driver;
        this.databaseUrl = url;
        this.info = info;
        this.initSize = initSize;
        this.maxSize = maxSize;
        this.timeout = timeout;
        this.currentSize = 0;
        this.connections = new java.util.Stack();
        try
        {
            while (this.currentSize < this.initSize && this.currentSize < this.maxSize)
            {
                this.connections.push(new Connection(this, java.sql.DriverManager.getConnection(this.databaseUrl, this.info)));
                this.currentSize++;
            }
        }
        catch (java.sql.SQLException)
        {
            // If any initial open fails, the ones already opened are killed and the stack is
            // nulled before the error escapes the constructor.
            this.destroy();
            throw;
        }
    }

    /// <summary>
    /// Called by the wrapper's close. A second return of the same wrapper is ignored, and after
    /// destroy the connection is killed and uncounted instead of kept. Otherwise its expiry is
    /// pushed forward from now and it goes on top of the stack.
    /// </summary>
    [JavaThrownExceptions("1;java/sql/SQLException;")]
    [JavaFlags(49)]
    public void putConnection(Connection connection)
    {
        lock (this)
        {
            if (connection.closed)
            {
                return;
            }
            connection.closed = true;
            if (this.connections == null)
            {
                this.currentSize--;
                connection.kill();
                return;
            }
            if (this.timeout > 0L)
            {
                connection.timeout = java.lang.System.currentTimeMillis() + this.timeout;
            }
            this.connections.push(connection);
        }
    }

    [JavaFlags(49)]
    public void checkConnections()
    {
        lock (this)
        {
            if (this.connections == null)
            {
                return;
            }
            long now = java.lang.System.currentTimeMillis();
            // Walks from the top of the stack down, so removing an element does not shift the ones
            // still to be visited. Only idle wrappers are checked; handed-out ones are not touched
            // until they are returned.
            for (int i = this.connections.size() - 1; i >= 0; i--)
            {
                Connection connection = (Connection)this.connections.elementAt(i);
                if (this.timeout > 0L && now > connection.timeout)
                {
                    this.connections.removeElementAt(i);
                    this.currentSize--;
                    // Errors while closing are swallowed so one bad connection does not stop the
                    // sweep; it has already been removed and uncounted.
                    try
                    {
                        connection.kill();
                    }
                    catch (java.sql.SQLException)
                    {
                    }
                }
            }
        }
    }

    /// <summary>
    /// Kills every idle connection and marks the pool shut. Connections still handed out are killed
    /// later, when they are returned through putConnection.
    /// </summary>
    [JavaFlags(49)]
    public void destroy()
    {
        lock (this)
        {
            while (this.connections.size() > 0)
            {
                Connection connection = (Connection)this.connections.pop();
                this.currentSize--;
                try
                {
                    connection.kill();
                }
                catch (java.sql.SQLException)
                {
                }
            }
            this.connections = null;
        }
    }
}
