// Stand-in for the PostgreSQL JDBC driver's connection: java.sql.Connection over an open NpgsqlConnection.
// Auto-commit is on at first; after setAutoCommit(false) the statements run in a transaction that commit() or
// rollback() ends, and the next statement begins a new one.
using System;
using Npgsql;

namespace java.sql
{
    internal sealed class PgConnection : Connection
    {
        private readonly NpgsqlConnection connection;
        private NpgsqlTransaction transaction;
        private bool autoCommit = true;
        private bool readOnly;
        private int isolation = Connection.TRANSACTION_READ_COMMITTED;
        private SQLWarning warnings;
        private bool closed;

        internal PgConnection(NpgsqlConnection connection)
        {
            this.connection = connection;
            connection.Notice += (sender, e) =>
            {
                // Each notice is kept only when no warning is held yet, so after the first one
                // later notices are dropped until clearWarnings; the PostgreSQL JDBC driver chains
                // every warning instead.
                lock (this)
                    warnings ??= new SQLWarning(e.Notice.SqlState + ": " + e.Notice.MessageText);
            };
        }

        /// <summary>Runs work on a command for sql, inside the current transaction (begun here if auto-commit is off).
        /// One statement at a time per connection, as Npgsql requires.</summary>
        internal T Run<T>(string sql, NpgsqlParameter[] parameters, Func<NpgsqlCommand, T> work)
        {
            lock (this)
            {
                CheckOpen();
                try
                {
                    if (!autoCommit && transaction == null)
                        transaction = connection.BeginTransaction();
                    using NpgsqlCommand command = new NpgsqlCommand(sql, connection, transaction);
                    if (parameters != null)
                        command.Parameters.AddRange(parameters);
                    return work(command);
                }
                catch (Exception e)
                {
                    throw SQLException.From(e);
                }
            }
        }

        private void RunSetting(string sql)
        {
            lock (this)
            {
                CheckOpen();
                if (transaction != null)
                    throw new SQLException("Cannot change transaction characteristics in the middle of a transaction.");
                try
                {
                    using NpgsqlCommand command = new NpgsqlCommand(sql, connection);
                    command.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    throw SQLException.From(e);
                }
            }
        }

        public void clearWarnings()
        {
            lock (this)
                warnings = null;
        }

        public SQLWarning getWarnings()
        {
            lock (this)
                return warnings;
        }

        public Statement createStatement()
        {
            CheckOpen();
            return new PgStatement(this);
        }

        public PreparedStatement prepareStatement(string sql)
        {
            CheckOpen();
            return new PgPreparedStatement(this, sql);
        }

        /// <summary>"{call f(?, ...)}" runs as "select * from f(?, ...) as result", as the PostgreSQL JDBC driver does.</summary>
        public CallableStatement prepareCall(string sql)
        {
            CheckOpen();
            string text = sql.Trim();
            // Only the "{call ...}" form is rewritten here; "{? = call ...}", which the PostgreSQL
            // JDBC driver also rewrites into a select, is passed on as written.
            if (text.StartsWith("{") && text.EndsWith("}"))
            {
                string inner = text.Substring(1, text.Length - 2).Trim();
                if (inner.StartsWith("call ", StringComparison.OrdinalIgnoreCase))
                    sql = "select * from " + inner.Substring(5).Trim() + " as result";
            }
            return new PgPreparedStatement(this, sql);
        }

        /// <summary>Statements are sent as written (no JDBC escape processing), so this gives sql back.</summary>
        public string nativeSQL(string sql) => sql;

        public bool getAutoCommit() => autoCommit;

        public void setAutoCommit(bool autoCommit)
        {
            lock (this)
            {
                CheckOpen();
                if (autoCommit && transaction != null)
                    End(true);
                this.autoCommit = autoCommit;
            }
        }

        public void commit()
        {
            lock (this)
            {
                CheckOpen();
                if (autoCommit)
                    throw new SQLException("Cannot commit when autoCommit is enabled.");
                End(true);
            }
        }

        public void rollback()
        {
            lock (this)
            {
                CheckOpen();
                if (autoCommit)
                    throw new SQLException("Cannot rollback when autoCommit is enabled.");
                End(false);
            }
        }

        private void End(bool commit)
        {
            if (transaction == null)
                return;
            try
            {
                if (commit)
                    transaction.Commit();
                else
                    transaction.Rollback();
            }
            catch (Exception e)
            {
                throw SQLException.From(e);
            }
            finally
            {
                transaction.Dispose();
                transaction = null;
            }
        }

        public int getTransactionIsolation() => isolation;

        public void setTransactionIsolation(int level)
        {
            string name = level switch
            {
                Connection.TRANSACTION_READ_UNCOMMITTED => "READ UNCOMMITTED",
                Connection.TRANSACTION_READ_COMMITTED => "READ COMMITTED",
                Connection.TRANSACTION_REPEATABLE_READ => "REPEATABLE READ",
                Connection.TRANSACTION_SERIALIZABLE => "SERIALIZABLE",
                _ => throw new SQLException("Transaction isolation level " + level + " not supported."),
            };
            RunSetting("SET SESSION CHARACTERISTICS AS TRANSACTION ISOLATION LEVEL " + name);
            isolation = level;
        }

        public bool isReadOnly() => readOnly;

        public void setReadOnly(bool readOnly)
        {
            RunSetting("SET SESSION CHARACTERISTICS AS TRANSACTION " + (readOnly ? "READ ONLY" : "READ WRITE"));
            this.readOnly = readOnly;
        }

        /// <summary>The database name.</summary>
        public string getCatalog() => connection.Database;

        /// <summary>As the PostgreSQL JDBC driver: ignored, a connection stays on the database it was opened on.</summary>
        public void setCatalog(string catalog)
        {
            CheckOpen();
        }

        public DatabaseMetaData getMetaData()
        {
            CheckOpen();
            return new PgDatabaseMetaData();
        }

        public bool isClosed()
        {
            lock (this)
                return closed || connection.FullState.HasFlag(global::System.Data.ConnectionState.Broken)
                    || connection.State == global::System.Data.ConnectionState.Closed;
        }

        /// <summary>Closes the connection; a transaction still open is rolled back.</summary>
        public void close()
        {
            lock (this)
            {
                if (closed)
                    return;
                closed = true;
                try
                {
                    transaction?.Rollback();
                }
                catch (Exception)
                {
                    // The connection is going away; PostgreSQL rolls back on its own.
                }
                transaction = null;
                connection.Dispose();
            }
        }

        private void CheckOpen()
        {
            if (closed)
                throw new SQLException("This connection has been closed.");
        }
    }
}
