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
            object message = _message != null ? _message : "";
            java.io.ByteArrayOutputStream byteArrayOutputStream = new java.io.ByteArrayOutputStream();
            java.io.ObjectOutputStream objectOutputStream = new java.io.ObjectOutputStream(byteArrayOutputStream);
            objectOutputStream.writeObject(message);
            sbyte[] bytes = byteArrayOutputStream.toByteArray();
            this.insertStatement.setBinaryStream(3, new java.io.ByteArrayInputStream(bytes), bytes.Length);
            this.insertStatement.executeUpdate();
        }

        public DatabaseMonitorEventHandler() : base()
        {
            this.insertStatement = null;
            this.connection = null;
        }
    }
}
