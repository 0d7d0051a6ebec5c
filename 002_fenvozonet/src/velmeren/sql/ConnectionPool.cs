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
    [JavaFlags(4)]
    public java.util.Stack connections;

    [JavaFlags(4)]
    public string databaseUrl;

    [JavaFlags(4)]
    public java.util.Properties info;

    [JavaFlags(4)]
    public int initSize;

    [JavaFlags(4)]
    public int currentSize;

    [JavaFlags(4)]
    public int maxSize;

    [JavaFlags(4)]
    public string driver;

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

    [JavaFlags(49)]
    public int available()
    {
        lock (this)
        {
            return this.maxSize - this.currentSize + ((java.util.Vector)this.connections).size();
        }
    }

    [JavaFlags(49)]
    public int inUse()
    {
        lock (this)
        {
            return this.currentSize - ((java.util.Vector)this.connections).size();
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
            if (((java.util.Vector)this.connections).size() == 0)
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
                    this.currentSize++;
                    return pooled;
                }
                catch (java.sql.SQLException)
                {
                    if (connection != null)
                    {
                        connection.close();
                    }
                    throw;
                }
            }
            return (Connection)this.connections.pop();
        }
    }
}
