/*
 * Records monitor events as rows in a database table. init takes the connection and prepares one
 * INSERT, processEvent fills its three parameters and runs it for each event, and destroy closes
 * the statement and the connection. init must run before processEvent, since both fields start out
 * null.
 */
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using velmeren.lang;

namespace velmeren.fenvozo.admin
{
    public sealed class DatabaseMonitorEventHandler : MonitorEventHandler
    {
        private java.sql.Connection connection;

        private java.sql.PreparedStatement insertStatement;
        [JavaFlags(17)]
        [JavaThrownExceptions((byte[]) null, false, "2;java/sql/SQLException;java/io/IOException;")]
        public sealed override void processEvent(long _timestamp, string _server, string _message)
        {
            this.insertStatement.setTimestamp(1, new java.sql.Timestamp(_timestamp));
            this.insertStatement.setString(2, _server);
            // A null message is stored as an empty string, so the serialized value is never built
            // from null.
            object message = _message != null ? _message : "";
            java.io.ByteArrayOutputStream byteArrayOutputStream = new java.io.ByteArrayOutputStream();
            java.io.ObjectOutputStream objectOutputStream = new java.io.ObjectOutputStream(byteArrayOutputStream);
            // The message goes through Java object serialization, so the third column holds the
            // bytes of a serialized String rather than plain text, and readers of the table must
            // deserialize it.
            objectOutputStream.writeObject(message);
            sbyte[] bytes = byteArrayOutputStream.toByteArray();
            this.insertStatement.setBinaryStream(3, new java.io.ByteArrayInputStream(bytes), bytes.Length);
            this.insertStatement.executeUpdate();
        }

        /// <summary>Takes a connection of the pool connection_pool (dbpools.ini) and writes each event as a row of
        /// MonitorLog (config/fenvozo.sql).</summary>
        [JavaFlags(17)]
        [JavaThrownExceptions((byte[]) null, false, "1;java/lang/Exception;")]
        public sealed override void init(java.util.Hashtable _parameters)
        {
            base.init(_parameters);
            string pool_name = getParameter("connection_pool", Constants.DEFAULT_DATABASE_SESSION_STORE_CONNECTION_POOL);
            this.connection = fenvozo.getConnection(pool_name);
            this.insertStatement = this.connection.prepareStatement("INSERT INTO MonitorLog (Time_Stamp, Server, Message) VALUES (?, ?, ?)");
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        [JavaFlags(17)]
        public sealed override void destroy()
        {
            try
            {
                if (this.insertStatement != null)
                {
                    this.insertStatement.close();
                }
                if (this.connection != null)
                {
                    this.connection.close();
                }
            }
            catch (java.sql.SQLException)
            {
            }
            // Close errors are ignored and both fields are cleared anyway, so a second destroy
            // does nothing.
            this.insertStatement = null;
            this.connection = null;
        }

        public DatabaseMonitorEventHandler() : base()
        {
            // Null until init, which lets destroy run on a handler that was never initialized.
            this.insertStatement = null;
            this.connection = null;
        }
    }
}
