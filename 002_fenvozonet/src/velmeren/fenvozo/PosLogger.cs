/*
 * Writes access, event and error log entries as binary records into three persistent object
 * stores, plus a fourth "server" store that holds the next record number for each log. init opens
 * all four stores through open, which creates a missing store with a configured or default
 * capacity, and then reads each counter back from the server store so numbering resumes after a
 * restart. Each output overload turns null strings into empty ones, sizes a byte array from fixed
 * field widths plus UTF-8 lengths, and writes the fields in order. It then stores the blob under
 * the current counter, increments the counter and saves it. destroy closes every store and nulls
 * the references, so output can only run between init and destroy.
 */
using System;
using System.Runtime.CompilerServices;
using StringImpl = com.ms.vjsharp.lang.StringImpl;
namespace velmeren.fenvozo {
using velmeren.pos;
using velmeren.xpos;
/**
 * PosLogger is a logger that use PersistentObjectStore
 * to store logs. This stores three logs: access,
 * events, and errors.
 * @version $Revision$ $Date$
 */
public sealed partial class PosLogger : Logger
{
	/// <summary>
	/// Byte widths of the fixed-size fields in an access record: fields written with setLong take 8
	/// bytes and fields written with setInt take 4.
	/// </summary>
	private const int TIMESTAMP_LENGTH = 8;
	private const int PORT_LENGTH = 4;
	private const int CONTENT_LENGTH_LENGTH = 8;
	private const int REQUEST_LENGTH_LENGTH = 8;
	private const int RESPONSE_TIME_LENGTH = 8;
	private const int STATUS_CODE_LENGTH = 4;
	private const int ERROR_CODE_LENGTH = 4;
	/// <summary>
	/// Default directory for a store when no "&lt;name&gt;_store" parameter is given; for example,
	/// the access log defaults to ./databases/access.store before it is made absolute.
	/// </summary>
	private const String BASEDIR = "./databases";
	/// <summary>
	/// Holds the three counters under the keys "access", "events" and "errors", and is created with
	/// a capacity of 16.
	/// </summary>
	private ObjectStoreReference server_reference;
	private ObjectStoreReference errors_reference;
	private ObjectStoreReference events_reference;
	private ObjectStoreReference access_reference;
	/// <summary>
	/// Next key for each log. A record is stored under the current value before the counter is
	/// incremented, so after n records the counter is n and the keys are 0 to n-1.
	/// </summary>
	private long errors_counter;
	private long events_counter;
	private long access_counter;
	/**
	 * Logs an access in the access log.
	 * @param entry the log entry.
	 * @exception Exception if an error occurs.
	 */
	public sealed override void output(AccessLogEntry entry)
	{
		// Nulls are replaced with empty strings so that the length and write calls below never see
		// null. This changes the caller's entry object.
		if (entry.remoteAddress == null) entry.remoteAddress = "";
		if (entry.remoteHost == null) entry.remoteHost = "";
		if (entry.remoteUser == null) entry.remoteUser = "";
		if (entry.host == null) entry.host = "";
		if (entry.localAddress == null) entry.localAddress = "";
		if (entry.requestMethod == null) entry.requestMethod = "";
		if (entry.requestURI == null) entry.requestURI = "";
		if (entry.queryString == null) entry.queryString = "";
		if (entry.userAgent == null) entry.userAgent = "";
		if (entry.referer == null) entry.referer = "";
		if (entry.protocol == null) entry.protocol = "";
		if (entry.serverService == null) entry.serverService = "";
		// calculating content length
		int remote_address_len = ByteArray.getUtf8StringLength(entry.remoteAddress);
		int remote_host_len = ByteArray.getUtf8StringLength(entry.remoteHost);
		int remote_user_len = ByteArray.getUtf8StringLength((entry.remoteUser != null) ? entry.remoteUser : "");
		int host_len = ByteArray.getUtf8StringLength(entry.host);
		int local_address_len = ByteArray.getUtf8StringLength(entry.localAddress);
		int method_len = ByteArray.getUtf8StringLength(entry.requestMethod);
		int uri_len = ByteArray.getUtf8StringLength(entry.requestURI);
		int query_len = ByteArray.getUtf8StringLength(entry.queryString);
		int ua_len = ByteArray.getUtf8StringLength(entry.userAgent);
		int referer_len = ByteArray.getUtf8StringLength(entry.referer);
		int protocol_len = ByteArray.getUtf8StringLength(entry.protocol);
		int service_len = ByteArray.getUtf8StringLength(entry.serverService);
		// Fixed fields add up to 44 bytes (8+4+8+8+8+4+4), and each of the twelve strings adds its
		// UTF-8 byte length. With every string empty, the record is exactly 44 bytes.
		int content_length =
			TIMESTAMP_LENGTH +
			remote_address_len +
			remote_host_len +
			remote_user_len +
			host_len +
			PORT_LENGTH +
			local_address_len +
			CONTENT_LENGTH_LENGTH +
			REQUEST_LENGTH_LENGTH +
			RESPONSE_TIME_LENGTH +
			STATUS_CODE_LENGTH +
			ERROR_CODE_LENGTH +
			method_len +
			uri_len +
			query_len +
			ua_len +
			referer_len +
			protocol_len +
			service_len;
		// making content
		byte[] content = new byte[content_length];
		// pos must advance past each field in the same order the lengths were summed. Strings are
		// written back to back with no length prefix or separator.
		int pos = 0;
		ByteArray.setLong(content, pos, entry.timestamp);
		pos += TIMESTAMP_LENGTH;
		ByteArray.setUtf8String(content, pos, entry.remoteAddress);
		pos += remote_address_len;
		ByteArray.setUtf8String(content, pos, entry.remoteHost);
		pos += remote_host_len;
		ByteArray.setUtf8String(content, pos, entry.remoteUser);
		pos += remote_user_len;
		ByteArray.setUtf8String(content, pos, entry.host);
		pos += host_len;
		// A port of -1 is recorded as 80.
		ByteArray.setInt(content, pos, (entry.port != -1) ? entry.port : 80);
		pos += PORT_LENGTH;
		ByteArray.setUtf8String(content, pos, entry.localAddress);
		pos += local_address_len;
		// A content length of -1 is recorded as 0.
		ByteArray.setLong(content, pos, (entry.contentLength != -1) ? entry.contentLength : 0);
		pos += CONTENT_LENGTH_LENGTH;
		ByteArray.setLong(content, pos, entry.requestLength);
		pos += REQUEST_LENGTH_LENGTH;
		ByteArray.setLong(content, pos, entry.responseTime);
		pos += RESPONSE_TIME_LENGTH;
		ByteArray.setInt(content, pos, entry.statusCode);
		pos += STATUS_CODE_LENGTH;
		ByteArray.setInt(content, pos, entry.errorCode);
		pos += ERROR_CODE_LENGTH;
		ByteArray.setUtf8String(content, pos, entry.requestMethod);
		pos += method_len;
		ByteArray.setUtf8String(content, pos, entry.requestURI);
		pos += uri_len;
		ByteArray.setUtf8String(content, pos, entry.queryString);
		pos += query_len;
		ByteArray.setUtf8String(content, pos, entry.userAgent);
		pos += ua_len;
		ByteArray.setUtf8String(content, pos, entry.referer);
		pos += referer_len;
		ByteArray.setUtf8String(content, pos, entry.protocol);
		pos += protocol_len;
		// The last field fills the array to its end, so pos is not advanced again.
		ByteArray.setUtf8String(content, pos, entry.serverService);
		Blob blob = new Blob(content);
		// put content
		access_reference.put(new java.lang.Long(access_counter), blob);
		access_counter++;
		server_reference.put("access", new java.lang.Long(access_counter));
	}
	/**
	 * Logs an event in the event log.
	 * @param entry the log entry.
	 * @exception Exception if an error occurs.
	 */
	public sealed override void output(EventLogEntry entry)
	{
		// Event record layout: an 8-byte timestamp followed by the message's UTF-8 bytes. A
		// message "ok" gives a 10-byte record.
		if (entry.message == null) entry.message = "";
		int message_len = ByteArray.getUtf8StringLength(entry.message);
		int content_length = TIMESTAMP_LENGTH + message_len;
		byte[] content = new byte[content_length];
		int pos = 0;
		ByteArray.setLong(content, 0, entry.timestamp);
		pos += TIMESTAMP_LENGTH;
		ByteArray.setUtf8String(content, pos, entry.message);
		Blob blob = new Blob(content);
		// Uses the same store-then-count scheme as the access log, with the counter kept under
		// "events".
		events_reference.put(new java.lang.Long(events_counter), blob);
		events_counter++;
		server_reference.put("events", new java.lang.Long(events_counter));
	}
	/**
	 * Logs an error in the error log.
	 * @param entry the log entry.
	 * @exception Exception if an error occurs.
	 */
	public sealed override void output(ErrorLogEntry entry)
	{
		// Besides being stored, the message and stack trace are printed to the standard error
		// stream.
		if (entry.message == null) entry.message = "";
		// generating stack stracktrace
		java.lang.System.err.println(entry.message);
		Utils.printStackTrace(java.lang.System.err, entry.error);
		// The stack trace is rendered a second time into a character buffer so its text can go
		// into the record.
		java.io.CharArrayWriter buffer = new java.io.CharArrayWriter();
		java.io.PrintWriter writer = new java.io.PrintWriter(buffer);
		Utils.printStackTrace(writer, entry.error);
		String stacktrace = StringImpl.valueOf(buffer);
		// calculating content length
		int message_len = ByteArray.getUtf8StringLength(entry.message);
		int stack_len = ByteArray.getUtf8StringLength(stacktrace);
		// Error record layout: an 8-byte timestamp, then the message bytes, then the stack trace
		// bytes, with no separator between the two strings.
		int content_length = TIMESTAMP_LENGTH + message_len + stack_len;
		// making content
		byte[] content = new byte[content_length];
		int pos = 0;
		ByteArray.setLong(content, 0, entry.timestamp);
		pos += TIMESTAMP_LENGTH;
		ByteArray.setUtf8String(content, pos, entry.message);
		pos += message_len;
		ByteArray.setUtf8String(content, pos, stacktrace);
		Blob blob = new Blob(content);
		// put content
		errors_reference.put(new java.lang.Long(errors_counter), blob);
		errors_counter++;
		server_reference.put("errors", new java.lang.Long(errors_counter));
	}
	/// <summary>
	/// The server store must be opened before the counters are read, because counter reads from
	/// server_reference. Each log defaults to a capacity of 1048576, while the server store
	/// defaults to 16.
	/// </summary>
	public sealed override void init(java.util.Hashtable _parameters)
	{
		base.init(_parameters);
		server_reference = open(_parameters, "server", 16);
		errors_reference = open(_parameters, "errors", 1048576);
		events_reference = open(_parameters, "events", 1048576);
		access_reference = open(_parameters, "access", 1048576);
		errors_counter = counter("errors");
		events_counter = counter("events");
		access_counter = counter("access");
	}
	/// <summary>The store named by the parameter name_store (default ./databases/name.store), made with name_capacity when missing; PosMonitorEventHandler uses it too.</summary>
	internal static ObjectStoreReference open(java.util.Hashtable _parameters, String name, long default_capacity)
	{
		// Parameter values are String arrays, and only the first element is used.
		Object @object = _parameters.get(name + "_store");
		String object_store;
		if (@object == null) object_store =
			Utils.concatPaths(BASEDIR, "/" + name + ".store");
		else object_store = ((String[])@object)[0];
		object_store = Utils.getAbsolutePath(object_store);
		// Capacity is consulted only when the store is created. An existing store is opened as it
		// is, whatever "<name>_capacity" says.
		if (ObjectStore.exists(object_store) == false) {
			@object = _parameters.get(name + "_capacity");
			long capacity;
			if (@object == null) {
				capacity = default_capacity;
			} else {
				// A value that is not a number makes parseLong throw, and zero or a negative value
				// is rejected just below.
				capacity = java.lang.Long.parseLong(((String[])@object)[0]);
				if (capacity < 1) throw new java.lang.IllegalArgumentException(
					name + "_capacity must be at least 1: " + capacity);
			}
			ObjectStore.create(object_store, capacity, -1, -1, -1, 8, 256, false);
		}
		// The caller owns the returned reference and must close it. In this class, _destroy does
		// that.
		return ObjectStore.open(object_store, false);
	}
	/// <summary>
	/// Returns the persisted counter for key, or 0 when the key is absent, as in a newly created
	/// server store.
	/// </summary>
	private long counter(String key)
	{
		Object @object = server_reference.get(key);
		return (@object == null) ? 0 : ((java.lang.Long)@object).longValue();
	}
	/// <summary>
	/// The null checks cover an init that failed partway. Because the references are nulled
	/// afterwards, a second call closes nothing.
	/// </summary>
	private void _destroy()
	{
		if (access_reference != null) access_reference.close();
		if (events_reference != null) events_reference.close();
		if (errors_reference != null) errors_reference.close();
		if (server_reference != null) server_reference.close();
		access_reference = events_reference = errors_reference = server_reference = null;
	}
	/// <summary>
	/// Synchronized on the instance. _destroy runs in finally, so the stores are closed even when
	/// base.destroy throws.
	/// </summary>
	[MethodImpl(MethodImplOptions.Synchronized)]
	public sealed override void destroy()
	{
		try {
			base.destroy();
		} finally {
			_destroy();
		}
	}
}
}
