using com.ms.vjsharp.cor;
namespace velmeren.fenvozo.admin
{
	
    /// <summary> This abstract class defines a standard interface for handling monitor
	/// events.
	/// </summary>
	public abstract class MonitorEventHandler
	{
		/// <summary> Creates a new <code>MonitorEventHandler</code> object.
		/// </summary>
		public MonitorEventHandler()
		{
			// servers maps each server key to the time, in milliseconds, of its last delivered
			// event.
			servers = new java.util.Hashtable();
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
		[JavaThrownExceptions("1;java/lang/Exception;")]
		public abstract void  processEvent(long timestamp, string server, string message);
		
        /// <summary> The <code>event(String, String)</code> method delivers a generic
		/// monitor event to the subclass handler.
		/// 
		/// </summary>
		/// <param name="server">the name of the server kicking off the event or
		/// <code>null</code>.
		/// </param>
		/// <param name="message">the event message as a <code>String</code> or
		/// <code>null</code>.
		/// </param>
		[JavaThrownExceptions("1;java/lang/Exception;")]
		[JavaFlags(0x4)]
		public virtual void  @event(string server, string message)
		{
			long temp_timestamp = java.lang.System.currentTimeMillis();
			long last_timestamp;
			// A null server shares the key "" with a server whose name is empty.
			string key = server == null ? "" : server;
			
			object temp_object = servers.get(key);
			if (temp_object == null)
				last_timestamp = - 1;
			else
				last_timestamp = ((java.lang.Long) temp_object).longValue();
			
			// An event is delivered when throttling is off, when it is the first for this key, or
			// when it is strictly later than last + interval. With interval 60000 and last 1000,
			// an event at 61000 is dropped and one at 61001 is delivered. Dropped events are
			// discarded and do not move the window.
			if ((interval == 0) || (last_timestamp == - 1) || (temp_timestamp > (last_timestamp + interval)))
			{
				// The time is recorded before processEvent runs, so a handler that throws still
				// throttles the next event.
				servers.put(key, new java.lang.Long(temp_timestamp));
				// The raw message becomes {0} of the localized template
				// msg.monitor_event_handler_message.
				processEvent(temp_timestamp, server, AdminServlet.local_strings.getLocalString("msg.monitor_event_handler_message", message));
			}
		}
		
        /// <summary> The <code>init(Hashtable)</code> method is called by the administrator
		/// before any event is delivered; <code>parameters</code> is available to subclasses.
		/// <code>"monitor_event_interval"</code> - (optional) the least number of seconds between
		/// two events of one server; default is 0 (every event).
		/// </summary>
		[JavaThrownExceptions("1;java/lang/Exception;")]
		public virtual void  init(java.util.Hashtable _parameters)
		{
			parameters = _parameters;
			// Seconds are converted to milliseconds, so "30" becomes 30000. A non-numeric value
			// throws NumberFormatException.
			interval = java.lang.Long.parseLong(getParameter("monitor_event_interval", "0")) * 1000;
		}
		
		/// <summary>The first value of the parameter name, or default_value when it is not given.</summary>
		[JavaFlags(0x4)]
		public string getParameter(string name, string default_value)
		{
			object value = parameters.get(name);
			if (value == null)
				return default_value;
			// Values are String arrays and only the first element is used. A value of any other
			// type throws ClassCastException.
			return ((string[]) value)[0];
		}
		
        /// <summary> The <code>destroy()</code> method cleans up any resources being
		/// used by this component. The subclass component can override
		/// this method to delete any resources that it is using.
		/// 
		/// </summary>
		public virtual void  destroy()
		{
			// blank; subclass must override to delete any constructor-acquired or run-time-acquired resources.
		}
		
		[JavaFlags(0x4)]
		public java.util.Hashtable parameters;
		[JavaFlags(0x4)]
		public long interval;
		[JavaFlags(0x0)]
		public java.util.Hashtable servers;
		[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		[JavaFlags(0x408004)]
		public virtual object MemberwiseClone()
		{
			return com.ms.vjsharp.lang.ObjectImpl.clone(this);
		}
		
		[JavaFlags(0x408001)]
		public override string ToString()
		{
			return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
		}
	}
}
