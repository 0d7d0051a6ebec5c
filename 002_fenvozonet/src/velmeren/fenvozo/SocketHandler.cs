/*
 * Abstract factory for server and client sockets: subclasses create them, init stores a parameter
 * table for getParamters, and destroy is an empty default hook.
 */
using java.net;
using java.util;

namespace velmeren.fenvozo
{
public abstract class SocketHandler
{
	public Hashtable parameters;

	public abstract ServerSocket getServerSocket(int port, int backlog, string ip_address);

	public abstract Socket getSocket(string hostname, int port);

	public virtual Hashtable getParamters()
	{
		return this.parameters;
	}

	/// <summary>
	/// Stores the table itself, replacing any earlier one, not a copy.
	/// </summary>
	public virtual void init(Hashtable _parameters)
	{
		this.parameters = _parameters;
	}

	public virtual void destroy()
	{
	}

	public SocketHandler()
	{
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
