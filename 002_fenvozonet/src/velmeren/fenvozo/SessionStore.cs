/*
 * Declares the operations a session store implements: lookup, saving, removal, and load and unload
 * per servlet context, plus a run method. The base class supplies session creation, with IDs drawn
 * from a SecureRandom made in the constructor, and keeps the table passed to init.
 */
using java.lang;
using java.net;
using java.util;

namespace velmeren.fenvozo
{
public abstract class SessionStore
	: Runnable
{
	private Random random;

	private Hashtable parameters;

	public abstract void checkSessionStore();

	public abstract void checkServletContext(ServletContextImpl _context);

	public abstract void checkSession(Session _session);

	public abstract Session getSession(ServletContextImpl _context, string _session_id);

	public abstract void removeSession(Session _session);

	public abstract void removeResidentSession(Session _session);

	public abstract void load(ServletContextImpl _context);

	public abstract void unload(ServletContextImpl _context);

	public abstract void saveSession(Session _session, bool _immediately);

	public abstract bool isDistributed();

	public abstract void run();

	public virtual void init(Hashtable _parameters)
	{
		this.parameters = _parameters;
	}

	public virtual void destroy()
	{
	}

	/// <summary>
	/// Interleaves random hex digits with the hex timestamp, giving twice the timestamp's length.
	/// With timestamp "abc" and random digits starting "1f9", the ID is "1afb9c".
	/// </summary>
	public virtual string getIdentifier()
	{
		string timestamp = Long.toHexString(java.lang.System.currentTimeMillis());
		StringBuffer buffer = new StringBuffer();
		int length = timestamp.Length;
		while (buffer.length() < length)
		{
			buffer.append(Long.toHexString(this.random.nextLong()));
		}
		string randomDigits = buffer.ToString();
		buffer.setLength(0);
		for (int index = 0; index < length; index++)
		{
			buffer.append(randomDigits[index]);
			buffer.append(timestamp[index]);
		}
		return buffer.ToString();
	}

	public virtual Session createSession(RequestHandler _handler)
	{
		// The session takes the client's address from the handler's socket and belongs to the
		// handler's servlet context.
		InetAddress address = _handler.socket.getInetAddress();
		return new Session(this.getIdentifier(), _handler.servlet_context, address);
	}

	public SessionStore()
	{
		this.random = new java.security.SecureRandom();
	}

	public virtual object MemberwiseClone()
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
