/*
 * A base type for pluggable realms. RealmManager creates each subclass by class name, configures
 * it once through init with a parameter table, and releases it through destroy. Subclasses decide
 * user and host authentication, group membership and principal lookup; Request calls these for
 * isUserInRole and getUserPrincipal. A static helper tests whether an IP address lies inside an
 * inclusive address range by comparing raw address bytes.
 */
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
		/// <summary>
		/// Request.isUserInRole calls this with the role as the group name and the authenticated
		/// user as the user name.
		/// </summary>
		[JavaThrownExceptions("1;java/lang/Exception;")]
		public abstract bool checkGroup(String groupname, String username);
		/// <summary>
		/// Request.getUserPrincipal calls this with the remote user name, and only when the handler
		/// has authenticated the request.
		/// </summary>
		public abstract java.security.Principal getPrincipal(String username);
		[JavaThrownExceptions("1;java/lang/Exception;")]
		public virtual void init(Hashtable _init_parameters)
		{{
			init_parameters = _init_parameters;
		}}
		/// <summary>
		/// RealmManager.unloadRealm calls this after removing the instance from its cache. It does
		/// nothing by default.
		/// </summary>
		public virtual void destroy()
		{}
		[JavaFlags(9)]
		public static bool checkRange(String range, String ip_address)
		{{
			int i = com.ms.vjsharp.lang.StringImpl.indexOf(range, '-');
			String from = i == (- 1) ? range : com.ms.vjsharp.lang.StringImpl.substring(range, 0, i);
			String to = i == (- 1) ? range : com.ms.vjsharp.lang.StringImpl.substring(range, i + 1);
			byte[] low = toBytes(com.ms.vjsharp.lang.StringImpl.trim(from));
			byte[] high = toBytes(com.ms.vjsharp.lang.StringImpl.trim(to));
			byte[] ip = toBytes(ip_address);
			if (low == null || high == null || ip == null || low.Length != ip.Length || high.Length != ip.Length)
			{{
				return false;
			}}
			return compare(low, ip) <= 0 && compare(ip, high) <= 0;
		}}
		private static byte[] toBytes(String ip_address)
		{{
			System.Net.IPAddress address;
			if (ip_address == null || !System.Net.IPAddress.TryParse(ip_address, out address))
			{{
				return null;
			}}
			if (address.IsIPv4MappedToIPv6)
			{{
				address = address.MapToIPv4();
			}}
			return address.GetAddressBytes();
		}}
		/// <summary>
		/// Compares byte by byte, first difference wins. C# bytes are unsigned, so 200 sorts above
		/// 10. The caller must pass arrays of equal length, because only a's length is checked.
		/// </summary>
		private static int compare(byte[] a, byte[] b)
		{{
			for (int i = 0; i < a.Length; i++)
			{{
				if (a[i] != b[i])
				{{
					return a[i] < b[i] ? (- 1) : 1;
				}}
			}}
			return 0;
		}}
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
