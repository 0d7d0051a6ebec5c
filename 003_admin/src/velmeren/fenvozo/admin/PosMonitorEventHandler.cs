using com.ms.vjsharp.cor;
namespace velmeren.fenvozo.admin
{
	
	/// <summary> POS-based monitor event handler.
	/// 
	/// Process a monitor event accordingly by calling the default
	/// POS functions and objects.
	/// </summary>
	public sealed partial class PosMonitorEventHandler:MonitorEventHandler
	{
		private const int TIMESTAMP_LENGTH = 8;
		private const string BASEDIR = "./databases";
		private velmeren.xpos.ObjectStoreReference server_reference;
		private velmeren.xpos.ObjectStoreReference monitor_reference;
		private long monitor_counter;
		
		/// <summary> The destroy method is called by the admin servlet before
		/// releasing its reference this object and letting it be garbage
		/// collected.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		[JavaFlags(0x31)]
		public sealed override void  destroy()
		{
			try
			{
				// _destroy runs in finally, so the stores are closed even if base.destroy throws.
				base.destroy();
			}
			finally
			{
				_destroy();
			}
		}
		
		/// <summary> The <code>processEvent(String)</code> method delivers a given
		/// message, which represents a monitor event, to the subclass
		/// implementer for custom handling purposes.
		/// 
		/// </summary>
		/// <param name="timestamp">the time stamp of the monitor event as an long value.
		/// </param>
		/// <param name="server">the name of the server kicking off the monitor event or
		/// <code>null</code>.
		/// </param>
		/// <param name="message">the monitor event message as a <code>String</code> or
		/// <code>null</code>.
		/// </param>
		[JavaThrownExceptions("1;java/io/IOException;")]
		[JavaFlags(0x11)]
		public sealed override void  processEvent(long _timestamp, string _server, string _message)
		{
			// translate nulls
			if (_server == null)
				_server = "";
			if (_message == null)
				_message = "";

			// calculate size
			int server_length = velmeren.pos.ByteArray.getUtf8StringLength(_server);
			int message_length = velmeren.pos.ByteArray.getUtf8StringLength(_message);
			// The record is the 8-byte timestamp followed by server and message, using the sizes
			// from getUtf8StringLength. Nulls were replaced with "" first so sizing never sees
			// null.
			int length = TIMESTAMP_LENGTH + server_length + message_length;

			// encode
			byte[] buffer = new byte[length];
			int offset = 0;
			velmeren.pos.ByteArray.setLong(buffer, offset, _timestamp);
			// Each offset advances by exactly the size counted for the buffer, so the fields fill
			// it with no slack.
			offset += TIMESTAMP_LENGTH;
			velmeren.pos.ByteArray.setUtf8String(buffer, offset, _server);
			offset += server_length;
			velmeren.pos.ByteArray.setUtf8String(buffer, offset, _message);
			velmeren.pos.Blob value = new velmeren.pos.Blob(buffer);
			
			// save
			monitor_reference.put(new java.lang.Long(monitor_counter), value);
			monitor_counter++;
			// The stored "monitor" value is the next key to use. It is written after the entry
			// itself.
			server_reference.put("monitor", new java.lang.Long(monitor_counter));
		}

		/// <summary> Opens the object stores: server_store (default ./databases/server.store, its
		/// "monitor" entry counts the events) and monitor_store (default ./databases/monitor.store,
		/// one entry an event); <code>&lt;name&gt;_capacity</code> is the most entries of a new store.
		/// </summary>
		[JavaThrownExceptions("1;java/lang/Exception;")]
		public sealed override void  init(java.util.Hashtable _parameters)
		{
			base.init(_parameters);
			server_reference = PosLogger.open(parameters, "server", 16);
			monitor_reference = PosLogger.open(parameters, "monitor", 1048576);
			object counter = server_reference.get("monitor");
			// Resuming from the stored count makes keys continue across restarts. If the entry is
			// missing, numbering starts at 0.
			monitor_counter = (counter == null) ? 0 : ((java.lang.Long) counter).longValue();
		}

		private void  _destroy()
		{
			// Either reference may be null if init failed part way. Nulling the references
			// afterwards makes a second destroy do nothing.
			if (monitor_reference != null)
				monitor_reference.close();
			if (server_reference != null)
				server_reference.close();
			monitor_reference = null;
			server_reference = null;
		}
	}
}
