/*
 * Supplies a servlet session context that exposes no sessions, so callers can enumerate and look
 * up sessions without any stored state.
 */
using java.util;
using javax.servlet.http;

namespace velmeren.fenvozo
{
public sealed class SessionContext
	: HttpSessionContext
{
	public Enumeration getIds()
	{
		return new Vector(0).elements();
	}

	public HttpSession getSession(string _session_id)
	{
		// Any id, including null, yields null.
		return null;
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
