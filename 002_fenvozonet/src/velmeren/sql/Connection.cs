/*
 * Wraps a driver connection handed out by the pool. Nearly every java.sql.Connection call is
 * passed straight to the wrapped connection, but close hands the wrapper back to its pool for
 * reuse, and kill is what really closes the driver connection. The pool reads and renews the
 * timeout field and flips the closed flag as the wrapper moves between idle and in use.
 */
namespace velmeren.sql;

using System.Runtime;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using System.Runtime.CompilerServices;
using java.sql;
using java.lang;


[JavaInterfaces("1;java/sql/Connection;")]
public sealed class Connection : java.sql.Connection
{
    /// <summary>
    /// The driver connection every call is forwarded to.
    /// </summary>
    [JavaFlags(4)]
    public java.sql.Connection connection;

    /// <summary>
    /// Owning pool. close returns this wrapper to it and the constructor reads its timeout, so it
    /// must not be null.
    /// </summary>
    private ConnectionPool pool;

    /// <summary>
    /// Time in milliseconds since the epoch after which an idle wrapper may be dropped by the
    /// pool's sweep. It stays 0 when the pool has no timeout, and the pool renews it each time the
    /// wrapper is returned.
    /// </summary>
    [JavaFlags(4)]
    public long timeout;

    /// <summary>Set when the connection is given back to its pool, so that a second close does not give it back twice.</summary>
    internal bool closed;

    /// <summary>
    /// Isolation levels with the same values as the standard JDBC constants, passed unchanged by
    /// setTransactionIsolation.
    /// </summary>
    public const int TRANSACTION_NONE = 0;
    public const int TRANSACTION_READ_COMMITTED = 2;
    public const int TRANSACTION_READ_UNCOMMITTED = 1;
    public const int TRANSACTION_REPEATABLE_READ = 4;
    public const int TRANSACTION_SERIALIZABLE = 8;

    /// <summary>
    /// Sets the first expiry to now plus the pool's timeout; for example, a 60000 ms timeout at
    /// time T gives T + 60000.
    /// </summary>
    [JavaFlags(4)]
    public Connection(ConnectionPool _pool, java.sql.Connection _connection)
    {
        this.pool = _pool;
        this.connection = _connection;
        if (this.pool.timeout > 0L)
        {
            this.timeout = java.lang.System.currentTimeMillis() + this.pool.timeout;
        }
    }

    [JavaThrownExceptions("1;java/sql/SQLException;")]
    [JavaFlags(17)]
    public void clearWarnings()
    {
        this.connection.clearWarnings();
    }

    /// <summary>
    /// Does not close the driver connection. The pool either keeps it idle for the next
    /// getConnection or, if the pool has been destroyed, kills it. The pool ignores repeat calls
    /// through the closed flag.
    /// </summary>
    [JavaThrownExceptions("1;java/sql/SQLException;")]
    [JavaFlags(17)]
    public void close()
    {
        this.pool.putConnection(this);
    }

    [JavaThrownExceptions("1;java/sql/SQLException;")]
    [JavaFlags(17)]
    public void commit()
    {
        this.connection.commit();
    }

    [JavaThrownExceptions("1;java/sql/SQLException;")]
    [JavaFlags(17)]
    public java.sql.Statement createStatement()
    {
        return this.connection.createStatement();
    }

    [JavaThrownExceptions("1;java/sql/SQLException;")]
    [JavaFlags(17)]
    public bool getAutoCommit()
    {
        return this.connection.getAutoCommit();
    }

    [JavaThrownExceptions("1;java/sql/SQLException;")]
    [JavaFlags(17)]
    public string getCatalog()
    {
        return this.connection.getCatalog();
    }

    [JavaThrownExceptions("1;java/sql/SQLException;")]
    [JavaFlags(17)]
    public java.sql.DatabaseMetaData getMetaData()
    {
        return this.connection.getMetaData();
    }

    [JavaThrownExceptions("1;java/sql/SQLException;")]
    [JavaFlags(17)]
    public int getTransactionIsolation()
    {
        return this.connection.getTransactionIsolation();
    }

    [JavaThrownExceptions("1;java/sql/SQLException;")]
    [JavaFlags(17)]
    public java.sql.SQLWarning getWarnings()
    {
        return this.connection.getWarnings();
    }

    /// <summary>
    /// Reports the driver connection's state, so a wrapper already returned with close still
    /// reports false here.
    /// </summary>
    [JavaThrownExceptions("1;java/sql/SQLException;")]
    [JavaFlags(17)]
    public bool isClosed()
    {
        return this.connection.isClosed();
    }

    [JavaThrownExceptions("1;java/sql/SQLException;")]
    [JavaFlags(17)]
    public bool isReadOnly()
    {
        return this.connection.isReadOnly();
    }

    [JavaThrownExceptions("1;java/sql/SQLException;")]
    [JavaFlags(17)]
    public string nativeSQL(string sql)
    {
        return this.connection.nativeSQL(sql);
    }

    [JavaThrownExceptions("1;java/sql/SQLException;")]
    [JavaFlags(17)]
    public java.sql.CallableStatement prepareCall(string sql)
    {
        return this.connection.prepareCall(sql);
    }

    [JavaThrownExceptions("1;java/sql/SQLException;")]
    [JavaFlags(17)]
    public java.sql.PreparedStatement prepareStatement(string sql)
    {
        return this.connection.prepareStatement(sql);
    }

    [JavaThrownExceptions("1;java/sql/SQLException;")]
    [JavaFlags(17)]
    public void rollback()
    {
        this.connection.rollback();
    }

    [JavaThrownExceptions("1;java/sql/SQLException;")]
    [JavaFlags(17)]
    public void setAutoCommit(bool autoCommit)
    {
        this.connection.setAutoCommit(autoCommit);
    }

    [JavaThrownExceptions("1;java/sql/SQLException;")]
    [JavaFlags(17)]
    public void setCatalog(string catalog)
    {
        this.connection.setCatalog(catalog);
    }

    [JavaThrownExceptions("1;java/sql/SQLException;")]
    [JavaFlags(17)]
    public void setReadOnly(bool readOnly)
    {
        this.connection.setReadOnly(readOnly);
    }

    [JavaThrownExceptions("1;java/sql/SQLException;")]
    [JavaFlags(17)]
    public void setTransactionIsolation(int level)
    {
        this.connection.setTransactionIsolation(level);
    }

    /// <summary>
    /// Really closes the driver connection. The pool calls this when a connection expires, when the
    /// pool is destroyed, or when a wrapper comes back to a destroyed pool.
    /// </summary>
    [JavaThrownExceptions("1;java/sql/SQLException;")]
    [JavaFlags(20)]
    public void kill()
    {
        this.connection.close();
    }
}
