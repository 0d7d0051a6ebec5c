using System;
using java.util;
using com.ms.vjsharp.cor;
namespace velmeren.fenvozo
{
	public abstract class Realm
	{
		[JavaFlags(0)]
		public Hashtable init_parameters;
		[JavaThrownExceptions("1;java/lang/Exception;")]
		public abstract bool authenticateUser(String _acls, String _username, String _password, String _method);
		[JavaThrownExceptions("1;java/lang/Exception;")]
		public abstract bool authenticateComputer(String _acls, String _hostname, String _ip_address, String _method);
		[JavaThrownExceptions("1;java/lang/Exception;")]
		public abstract bool checkGroup(String groupname, String username);
		public abstract java.security.Principal getPrincipal(String username);
		[JavaThrownExceptions("1;java/lang/Exception;")]
		public virtual void init(Hashtable _init_parameters)
		{{
			init_parameters = _init_parameters;
		}}
		public virtual void destroy()
		{}
		public Realm()
		{}
		[JavaFlags(4227076)]
		[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		public new virtual System.Object MemberwiseClone()
		{{
			com.ms.vjsharp.lang.ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}}
		[JavaFlags(4227073)]
		public override String ToString()
		{{
			return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
		}}
	}
}
