/*
 * Holds one client's session state: an attribute table, creation and last-access times, an
 * inactivity timeout and whether the ID travels by URL or cookie. Accessors such as getValue,
 * putValue and invalidate first call checkSession, which runs isValid. An expired session is
 * invalidated there, which clears its attributes and removes it from fenvozo.sessionStore, and the
 * call then throws IllegalStateException. Attribute changes notify HttpSessionBindingListener
 * values and keep a count of non-serializable values, which canSerialize reports. lastUpdate is
 * stamped whenever attributes, the timeout or the access time change.
 */
using System.Runtime.CompilerServices;

using java.lang;
using java.net;
using java.util;
using javax.servlet.http;

namespace velmeren.fenvozo
{
public sealed partial class Session
	: HttpSession
{
	public ServletContextImpl context;

	public string id;

	public long creationTime;

	public long lastAccessedTime;

	/// <summary>
	/// Inactivity limit added to lastAccessedTime and compared with currentTimeMillis; a negative
	/// value disables expiry.
	/// </summary>
	public long sessionTimeout;

	public long lastUpdate;

	public InetAddress remote_address;

	public bool w;

	public bool y;

	public Hashtable sessionData;

	/// <summary>
	/// Count of stored values that fail isSerializable; canSerialize needs it at zero.
	/// </summary>
	private int nonSerializableCount;

	public int session_source;

	/// <summary>
	/// Timeout and ID source start from the server-wide settings, and isValid and isNew both start
	/// out true.
	/// </summary>
	public Session()
	{
		this.sessionData = new Hashtable();
		this.nonSerializableCount = 0;
		this.session_source = fenvozo.sessionSource;
		this.sessionTimeout = fenvozo.sessionTimeout;
		this.creationTime = java.lang.System.currentTimeMillis();
		this.lastAccessedTime = this.creationTime;
		this.w = true;
		this.y = true;
		this.lastUpdate = this.creationTime;
	}

	public Session(string _id, ServletContextImpl _context, InetAddress _remote_address)
		: this()
	{
		this.id = _id;
		this.context = _context;
		this.remote_address = _remote_address;
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	public long getCreationTime()
	{
		checkSession();
		return creationTime;
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	public string getId()
	{
		return id;
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	public long getLastAccessedTime()
	{
		return lastAccessedTime;
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	public int getMaxInactiveInterval()
	{
		// Converts back to whole units of Constants.SECOND, truncating; any negative timeout
		// reports -1.
		if (sessionTimeout < 0L)
		{
			return -1;
		}
		return (int)(sessionTimeout / Constants.SECOND);
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	public void setMaxInactiveInterval(int timeout)
	{
		// Any negative value disables expiry; otherwise 30 becomes 30 * Constants.SECOND.
		if (timeout < 0)
		{
			sessionTimeout = -1L;
		}
		else
		{
			sessionTimeout = (long)timeout * Constants.SECOND;
		}
		lastUpdate = java.lang.System.currentTimeMillis();
	}

	public object getAttribute(string name)
	{
		return getValue(name);
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	public object getValue(string name)
	{
		checkSession();
		return sessionData.@get(name);
	}

	public void setAttribute(string name, object attribute)
	{
		putValue(name, attribute);
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	public void putValue(string name, object value)
	{
		checkSession();
		_putValue(name, value);
	}

	/// <summary>
	/// Replacing a name first removes the old value, firing its valueUnbound and adjusting the
	/// count, so a null value acts as a removal. valueBound runs before storing, so if it throws,
	/// the name stays absent.
	/// </summary>
	[MethodImpl(MethodImplOptions.Synchronized)]
	public void _putValue(string name, object value)
	{
		_removeValue(name);
		if (value == null)
		{
			return;
		}
		if (value is HttpSessionBindingListener)
		{
			HttpSessionBindingListener listener = (HttpSessionBindingListener)value;
			listener.valueBound(new HttpSessionBindingEvent(this, name));
		}
		sessionData.put(name, value);
		if (!isSerializable(value))
		{
			resident();
		}
		lastUpdate = java.lang.System.currentTimeMillis();
	}

	public void removeAttribute(string name)
	{
		removeValue(name);
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	public void removeValue(string name)
	{
		checkSession();
		_removeValue(name);
	}

	private void _removeValue(string name)
	{
		// Returns quietly when the name is absent, leaving lastUpdate unchanged.
		object value = sessionData.@remove(name);
		if (value == null)
		{
			return;
		}
		if (!isSerializable(value))
		{
			nonSerializableCount--;
		}
		if (value is HttpSessionBindingListener)
		{
			HttpSessionBindingListener listener = (HttpSessionBindingListener)value;
			listener.valueUnbound(new HttpSessionBindingEvent(this, name));
		}
		lastUpdate = java.lang.System.currentTimeMillis();
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	public Enumeration getAttributeNames()
	{
		checkSession();
		return sessionData.keys();
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	public string[] getValueNames()
	{
		checkSession();
		int index = 0;
		string[] names = new string[sessionData.size()];
		Enumeration keys = sessionData.keys();
		while (keys.hasMoreElements())
		{
			names[index++] = keys.nextElement().ToString();
		}
		return names;
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	public void clear()
	{
		checkSession();
		_clear();
	}

	/// <summary>
	/// The finally block empties the table and zeroes the count even if a listener throws partway
	/// through.
	/// </summary>
	public void _clear()
	{
		try
		{
			Enumeration keys = sessionData.keys();
			while (keys.hasMoreElements())
			{
				_removeValue((string)keys.nextElement());
			}
		}
		finally
		{
			nonSerializableCount = 0;
			sessionData.clear();
		}
	}

	public HttpSessionContext getSessionContext()
	{
		return new SessionContext();
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	public void invalidate()
	{
		checkSession();
		_invalidate();
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	public bool isNew()
	{
		checkSession();
		return y;
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	public bool isValid()
	{
		// An expired session is invalidated here, so w becomes false and the result reflects the
		// expiry.
		if (!_isValid())
		{
			_invalidate();
		}
		return w;
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	public void sync()
	{
		fenvozo.sessionStore.saveSession(this, true);
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	public bool _isValid()
	{
		// Expired once now passes lastAccessedTime + sessionTimeout: with 1000 and 500, any time
		// after 1500. Unlike isValid, this does not invalidate.
		if (w && sessionTimeout >= 0L && java.lang.System.currentTimeMillis() > lastAccessedTime + sessionTimeout)
		{
			return false;
		}
		return w;
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	public void access()
	{
		// Stamps the access time and clears the flag that isNew returns.
		lastAccessedTime = java.lang.System.currentTimeMillis();
		y = false;
		lastUpdate = lastAccessedTime;
	}

	private void checkSession()
	{
		if (!isValid())
		{
			throw new IllegalStateException(fenvozo.local_strings.getLocalString("err.session_id_is_not_valid", id));
		}
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	public void _invalidate()
	{
		// w is cleared first, so isValid returns false from then on; the attributes are then
		// unbound and the store drops the session.
		w = false;
		_clear();
		fenvozo.sessionStore.removeSession(this);
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	public void resident()
	{
		nonSerializableCount++;
	}

	public bool canSerialize()
	{
		return nonSerializableCount == 0;
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	public void useURL()
	{
		session_source = Constants.SESSION_SOURCE_URL;
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	public void useCookie()
	{
		session_source = Constants.SESSION_SOURCE_COOKIE;
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	public bool isSessionSourceCookie()
	{
		return session_source == Constants.SESSION_SOURCE_COOKIE;
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	public bool isSessionSourceURL()
	{
		return session_source == Constants.SESSION_SOURCE_URL;
	}

	private static bool isSerializable(object value)
	{
		// Accepts either the Java marker interface or a CLR type marked serializable; null counts
		// as not serializable.
		return value is java.io.Serializable || (value != null && value.GetType().IsSerializable);
	}

	public object MemberwiseClone()
	{
		com.ms.vjsharp.lang.ObjectImpl.clone(this);
		return base.MemberwiseClone();
	}

	public override string ToString()
	{
		return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
	}
}

}
