/*
 * Checks users and hosts against three tables loaded in init: users maps a name to a password,
 * groups maps a name to a comma-separated member list, and ACLs map keys of the form "type.name"
 * to comma-separated rights. Both authenticate methods go through the caller's comma-separated
 * list of ACL names in order. The first ACL that applies to the user or host decides the answer
 * through canAccess, and the remaining names are ignored. A right of "*" allows any method; other
 * rights must match the method name, ignoring case.
 */
using System;
using com.ms.vjsharp.cor;
namespace velmeren.fenvozo{
	public sealed class FileRealm:Realm	{
		private java.util.Hashtable users;
		private java.util.Hashtable groups;
		private FileRealm.ACL[] acls;
		[JavaThrownExceptions("1;java/lang/Exception;")]
		[JavaFlags(0x11)]
		public sealed override void  init(java.util.Hashtable init_parameters)
		{
			base.init(init_parameters);
			// The configuration paths are relative to the working directory.
			users = Utils.getConfig("./users.ini");
			groups = Utils.getConfig("./groups.ini");
			java.util.Hashtable aclConfig = Utils.getConfig("./acl.ini");
			FileRealm.ACL entry;
			int index;
			java.util.Enumeration keys;
			int count = aclConfig.size();
			// The array is sized to the table's entry count and filled from its key enumeration,
			// one ACL per key.
			acls = new FileRealm.ACL[count];
			index = 0;
			keys = aclConfig.keys();
			while (keys.hasMoreElements())
			{
				entry = new FileRealm.ACL(this);
				entry.key = (string)keys.nextElement();
				entry.rights = (string)aclConfig.get(entry.key);
				acls[index++] = entry;
			}
		}
		[JavaFlags(0x11)]
		[JavaThrownExceptions("1;java/lang/Exception;")]
		public sealed override bool authenticateUser(string _acls, string _username, string _password, string _method)
		{
			// An invalid password fails at once, before any ACL is checked.
			if (!isValid(_username, _password))
			{
				return false;
			}
			{
				string aclName, rights;
				int count = velmeren.lang.DString.dcount(_acls, ',');
				int i = 0;
				for (;i < count; i++)
				{
					aclName = velmeren.lang.DString.extract(_acls, ',', i).Trim();
					rights = checkACL(aclName, _username);
					if (rights != null)
					{
						// The first ACL that applies decides the result, even if it denies the
						// method. Example: "user.bob, group.staff" for bob with user.bob=GET and
						// method POST returns false without looking at group.staff.
						return canAccess(rights, _method);
					}
				}
			}
			return false;
		}
		[JavaFlags(0x12)]
		private bool isValid(string _username, string _password)
		{
			System.Object stored = users.get(_username);
			if (stored == null)
			{
				return false;
			}
			// The password must match the stored string exactly, case included; an unknown user
			// fails.
			if (_password.Equals((string)stored) == false)
			{
				return false;
			}
			return true;
		}
		[JavaFlags(0x12)]
		private bool canAccess(string _rights, string _method)
		{
			{
				string right;
				int count = velmeren.lang.DString.dcount(_rights, ',');
				int i = 0;
				for (;i < count; i++)
				{
					right = velmeren.lang.DString.extract(_rights, ',', i).Trim();
					// A "*" entry grants every method, for example rights "GET, *" allow DELETE.
					if (right.Equals("*") || string.Equals(right, _method, StringComparison.OrdinalIgnoreCase))
					{
						return true;
					}
				}
			}
			return false;
		}
		[JavaFlags(0x12)]
		[JavaThrownExceptions("1;java/lang/Exception;")]
		private string checkACL(string _acl, string _username)
		{
			// Splits at the first dot: "group.admins" gives type "group" and name "admins".
			int dot = _acl.IndexOf('.');
			string type = _acl.Substring(0, dot);
			string name = _acl.Substring(dot + 1);
			{
				FileRealm.ACL entry;
				int count = acls.Length;
				int i = 0;
				for (;i < count; i++)
				{
					entry = acls[i];
					// Keys are compared exactly, case included, and so are the types "group" and
					// "user".
					if (entry.key.Equals(_acl))
					{
						if (type.Equals("group"))
						{
							if (checkGroup(name, _username))
							{
								return entry.rights;
							}
						}
						else if (type.Equals("user") && name.Equals(_username))
						{
							return entry.rights;
						}
						// A matching key that does not apply to this user returns null, so the
						// caller moves on to the next ACL name.
						return null;
					}
				}
			}
			return null;
		}
		[JavaThrownExceptions("1;java/lang/Exception;")]
		[JavaFlags(0x11)]
		public sealed override bool checkGroup(string _groupname, string _username)
		{
			System.Object value = groups.get(_groupname);
			if (value == null)
			{
				return false;
			}
			string members = (string)value;
			{
				string member;
				int count = velmeren.lang.DString.dcount(members, ',');
				int i = 0;
				for (;i < count; i++)
				{
					// Member names are trimmed and compared with the user name, case included.
					member = velmeren.lang.DString.extract(members, ',', i).Trim();
					if (member.Equals(_username))
					{
						return true;
					}
				}
			}
			return false;
		}
		[JavaThrownExceptions("1;java/lang/Exception;")]
		[JavaFlags(0x11)]
		public sealed override bool authenticateComputer(string _acls, string _hostname, string _ip_address, string _method)
		{
			{
				string aclName, rights;
				int count = velmeren.lang.DString.dcount(_acls, ',');
				int i = 0;
				for (;i < count; i++)
				{
					aclName = velmeren.lang.DString.extract(_acls, ',', i).Trim();
					rights = checkACL(aclName, _hostname, _ip_address);
					if (rights != null)
					{
						if (canAccess(rights, _method))
						{
							return true;
						}
						return false;
					}
				}
			}
			return false;
		}
		[JavaFlags(0x12)]
		[JavaThrownExceptions("1;java/lang/Exception;")]
		private string checkACL(string _acl, string _hostname, string _ip_address)
		{
			int dot = _acl.IndexOf('.');
			string type = _acl.Substring(0, dot);
			string name = _acl.Substring(dot + 1);
			// Unlike the user variant, the host checks run before the table scan and compare types
			// and values ignoring case; an unknown type gives null without a scan.
			if (string.Equals(type, "hostname", StringComparison.OrdinalIgnoreCase))
			{
				if (string.Equals(name, _hostname, StringComparison.OrdinalIgnoreCase) == false)
				{
					return null;
				}
			}
			else if (string.Equals(type, "ip_address", StringComparison.OrdinalIgnoreCase))
			{
				if (string.Equals(name, _ip_address, StringComparison.OrdinalIgnoreCase) == false)
				{
					return null;
				}
			}
			else if (string.Equals(type, "ip_range", StringComparison.OrdinalIgnoreCase))
			{
				// Range matching is handed to Realm.checkRange.
				if (Realm.checkRange(name, _ip_address) == false)
				{
					return null;
				}
			}
			else
			{
				return null;
			}
			{
				FileRealm.ACL entry;
				int count = acls.Length;
				int i = 0;
				for (;i < count; i++)
				{
					entry = acls[i];
					// Reached only if the host matched the ACL's type and name; this lookup just
					// finds that ACL's rights.
					if (entry.key.Equals(_acl))
					{
						return entry.rights;
					}
				}
			}
			return null;
		}
		[JavaFlags(0x11)]
		public sealed override java.security.Principal getPrincipal(string username)
		{
			// Builds a principal for any name, without checking that the user exists.
			return new PrincipalImpl(username);
		}
		public FileRealm()
		{
		}
		
		[JavaFlags(0x30)]
		[InnerAttribute]
		public sealed class ACL
		{
			[JavaFlags(0)]
			public string key;
			[JavaFlags(0)]
			public string rights;
			private FileRealm outer;
			[JavaFlags(0)]
			public ACL(FileRealm owner)
			{
				outer = owner;
				com.ms.vjsharp.lang.ObjectImpl.getClass(owner);
			}
			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[JavaFlags(0x408004)]
			public System.Object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			[JavaFlags(0x408001)]
			public override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}
	}
}
