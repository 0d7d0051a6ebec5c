/*
 * Writes error, event and access log entries as rows in the ErrorLog, EventLog and AccessLog
 * tables. init takes a connection from a named pool and prepares one INSERT per table. Each output
 * overload then binds its entry's fields by position and runs a single insert, so init must run
 * before any output. Messages and error stack traces are stored as Java-serialized objects in
 * binary columns, and absent strings are replaced by a "-" placeholder. destroy closes the
 * statements and the connection and clears the fields.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using java.io;
using java.lang;
using java.sql;
using java.util;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
namespace velmeren.fenvozo {
    /// <summary>
    /// This implements the abstract Logger interface to output logging
    /// information to the database.
    /// </summary>
    /// 
    /// <see cref="Logger">
    /// </see>
    public sealed partial class DatabaseLogger : Logger {
        
        /// <summary>
        /// Set to "-" in the static constructor; it replaces every null string field and stands in
        /// for a missing error or message.
        /// </summary>
        private static System.String NONE;
        
        private java.sql.Connection connection;
        
        private java.sql.PreparedStatement insertErrorStatement;
        
        private java.sql.PreparedStatement insertEventStatement;
        
        private java.sql.PreparedStatement insertAccessStatement;
        
        [JavaFlags(17)]
        [JavaThrownExceptions("2;java/sql/SQLException;java/io/IOException;")]
        public sealed override void  output(ErrorLogEntry entry) {
            // Error entries are echoed to standard error before the database write, so the console
            // copy appears even if the insert throws.
            java.lang.System.err.print(entry.message);
            Utils.printStackTrace(java.lang.System.err, entry.error);
            
            insertErrorStatement.setTimestamp(1, new Timestamp(entry.timestamp));
            object error;
            // With no throwable, the placeholder string is serialized in place of a stack trace,
            // so column 2 always holds a serialized String.
            if (entry.error == null) {
                error = DatabaseLogger.NONE;
            }
            else {
                /* convert the error's stack trace to a string */
                CharArrayWriter writer = new CharArrayWriter();
                PrintWriter printer = new PrintWriter(writer);
                Utils.printStackTrace(printer, entry.error);
                error = StringImpl.valueOf(writer);
            }
            
            /* convert the error to a binary stream */
            ByteArrayOutputStream error_out = new ByteArrayOutputStream();
            ObjectOutputStream o_out = new ObjectOutputStream(error_out);
            o_out.writeObject(error);
            sbyte[] error_buffer = error_out.toByteArray();
            insertErrorStatement.setBinaryStream(2, new ByteArrayInputStream(error_buffer), error_buffer.Length);
            
            /* convert the message to a binary stream */
            object message = (entry.message != null ? entry.message : DatabaseLogger.NONE);
            ByteArrayOutputStream message_out = new ByteArrayOutputStream();
            // A fresh ObjectOutputStream gives the message blob its own stream header, so each
            // column deserializes independently.
            o_out = new ObjectOutputStream(message_out);
            o_out.writeObject(message);
            sbyte[] message_buffer = message_out.toByteArray();
            insertErrorStatement.setBinaryStream(3, new ByteArrayInputStream(message_buffer), message_buffer.Length);
            insertErrorStatement.executeUpdate();
        }
        
        [JavaFlags(17)]
        [JavaThrownExceptions("2;java/sql/SQLException;java/io/IOException;")]
        public sealed override void  output(EventLogEntry entry) {
            insertEventStatement.setTimestamp(1, new Timestamp(entry.timestamp));
            object message = (entry.message != null ? entry.message : DatabaseLogger.NONE);
            
            /* convert the message to a binary stream */
            ByteArrayOutputStream message_out = new ByteArrayOutputStream();
            ObjectOutputStream o_out = new ObjectOutputStream(message_out);
            o_out.writeObject(message);
            sbyte[] message_buffer = message_out.toByteArray();
            insertEventStatement.setBinaryStream(2, new ByteArrayInputStream(message_buffer), message_buffer.Length);
            insertEventStatement.executeUpdate();
        }
        
        [JavaFlags(17)]
        [JavaThrownExceptions("1;java/sql/SQLException;")]
        public sealed override void  output(AccessLogEntry entry) {
            // Parameter numbers 1 to 18 follow the column list of the access INSERT prepared in
            // init; adding or reordering a column means changing both places.
            insertAccessStatement.setTimestamp(1, new Timestamp(entry.timestamp));
            insertAccessStatement.setString(2, (entry.remoteAddress != null ? entry.remoteAddress : DatabaseLogger.NONE));
            insertAccessStatement.setString(3, (entry.remoteHost != null ? entry.remoteHost : DatabaseLogger.NONE));
            insertAccessStatement.setString(4, (entry.remoteUser != null ? entry.remoteUser : DatabaseLogger.NONE));
            insertAccessStatement.setString(5, (entry.host != null ? entry.host : DatabaseLogger.NONE));
            // A port of -1 is stored as 80.
            insertAccessStatement.setInt(6, (entry.port != - 1 ? entry.port : 80));
            insertAccessStatement.setString(7, (entry.localAddress != null ? entry.localAddress : DatabaseLogger.NONE));
            // A content length of -1 is stored as 0; any other length, and requestLength and
            // responseTime below, is cast to int, so values beyond int range do not keep their
            // value.
            insertAccessStatement.setInt(8, (entry.contentLength != - 1L?((int) entry.contentLength):0));
            insertAccessStatement.setInt(9, ((int) entry.requestLength));
            insertAccessStatement.setInt(10, ((int) entry.responseTime));
            // Status and error codes are stored exactly as given, with no substitution.
            insertAccessStatement.setInt(11, entry.statusCode);
            insertAccessStatement.setInt(12, entry.errorCode);
            insertAccessStatement.setString(13, (entry.requestMethod != null ? entry.requestMethod : DatabaseLogger.NONE));
            insertAccessStatement.setString(14, (entry.requestURI != null ? entry.requestURI : DatabaseLogger.NONE));
            insertAccessStatement.setString(15, (entry.userAgent != null ? entry.userAgent : DatabaseLogger.NONE));
            insertAccessStatement.setString(16, (entry.referer != null ? entry.referer : DatabaseLogger.NONE));
            insertAccessStatement.setString(17, (entry.protocol != null ? entry.protocol : DatabaseLogger.NONE));
            insertAccessStatement.setString(18, (entry.serverService != null ? entry.serverService : DatabaseLogger.NONE));
            insertAccessStatement.executeUpdate();
        }
        
        [MethodImpl(MethodImplOptions.Synchronized)]
        [JavaFlags(49)]
        public sealed override void  destroy() {
            // base.destroy runs first, and the finally makes _destroy close the database objects
            // even when the base call throws.
            try  {
                base.destroy();
            }
            finally {
                this._destroy();
            }
        }
        
        [JavaFlags(17)]
        [JavaThrownExceptions("1;java/lang/Exception;")]
        public sealed override void  init(Hashtable _parameters) {
            base.init(_parameters);
            object value = _parameters.get("connection_pool");
            // The pool name is the first element of the connection_pool parameter array, or
            // DEFAULT_DATABASE_SESSION_STORE_CONNECTION_POOL when the parameter is absent.
            System.String pool_name = (value != null ? ((System.String[])value)[0] : Constants.DEFAULT_DATABASE_SESSION_STORE_CONNECTION_POOL);
            connection = fenvozo.getConnection(pool_name);
            // All three statements are prepared once on the same connection and reused for every
            // entry.
            insertErrorStatement = connection.prepareStatement("INSERT INTO ErrorLog (Time_Stamp, Error, Message) VALUES (?, ?, ?)");
            insertEventStatement = connection.prepareStatement("INSERT INTO EventLog (Time_Stamp, Message) VALUES (?, ?)");
            insertAccessStatement = connection.prepareStatement("INSERT INTO AccessLog (Time_Stamp, Remote_Address, Remote_Host, Remote_User, Host, Port, Local_Address, Content_Length, Request_Length, Response_Time, Status_Code, Error_Code, Request_Method, Request_URI, User_Agent, Referer, Protocol, Server_Service) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)");
        }
        
        [JavaFlags(18)]
        [JavaThrownExceptions("1;java/sql/SQLException;")]
        private void  _destroy() {
            // A throw from one close skips the later closes in this block, but the finally still
            // nulls all three fields and closes the connection.
            try  {
                if (insertErrorStatement != null)
                    insertErrorStatement.close();
                if (insertEventStatement != null)
                    insertEventStatement.close();
                if (insertAccessStatement != null)
                    insertAccessStatement.close();
            }
            finally {
                insertErrorStatement = insertEventStatement = insertAccessStatement = null;
                if (connection != null)
                    connection.close();
                // With every field null, a repeated destroy skips all its closes.
                connection = null;
            }
        }
        
        static DatabaseLogger() {
            NONE = "-";
        }
        
        /// <summary>
        /// Starting each field at null lets _destroy's null checks handle a logger destroyed before
        /// init.
        /// </summary>
        public DatabaseLogger() {
            connection = null;
            insertErrorStatement = null;
            insertEventStatement = null;
            insertAccessStatement = null;
        }
    }
}
