/*
 * Authenticates users and computers using ACLs, group membership and user passwords kept in
 * persistent object stores. init resolves the five store paths (acls, groups, computers, rights,
 * users) and creates any store that is missing. Each check method opens the store it needs, reads
 * it and closes it in a finally block, so no reference stays open between calls. A user passes
 * when the users store holds exactly the given password for that name and the first ACL in the
 * comma-separated list that applies to the user grants the method. Computers are matched by
 * hostname, IP address or IP range instead of a password.
 */
using System;
using StringImpl = com.ms.vjsharp.lang.StringImpl;
namespace velmeren.fenvozo {
using velmeren.lang;
using velmeren.pos;
using velmeren.xpos;
using java.util;
/**
 * PosRealm is an authentication realm that use PersistentObjectStore
 * as a backup system.
 * @version $Revision$ $Date$
 */
public sealed class PosRealm : Realm
{
	private const String BASEDIR = "./databases";
	/// <summary>
	/// Absolute paths set by init. The check methods reopen the stores by these paths on every
	/// call.
	/// </summary>
	private String acls_object_store;
	private String users_object_store;
	private String groups_object_store;
	private String computers_object_store;
	private String rights_object_store;
	/// <summary>
	/// Each of the five blocks follows the same steps: take the path from "&lt;name&gt;_store" or
	/// default to ./databases/&lt;name&gt;.store, make it absolute, and create the store only when
	/// missing. Creation uses "&lt;name&gt;_capacity" or a default of 1024, or 16 for rights.
	/// </summary>
	public sealed override void init(Hashtable _parameters)
	{
		base.init(_parameters);
		// opening acls store
		Object @object = _parameters.get("acls_store");
		if (@object == null) acls_object_store =
			Utils.concatPaths(BASEDIR, "/acls.store");
		else acls_object_store = ((String[])@object)[0];
		acls_object_store = Utils.getAbsolutePath(acls_object_store);
		// The capacity parameter matters only for a store that does not exist yet.
		if (ObjectStore.exists(acls_object_store) == false) {
			@object = _parameters.get("acls_capacity");
			long capacity;
			if (@object == null) {
				capacity = 1024;
			} else {
				capacity = java.lang.Long.parseLong(((String[])@object)[0]);
				if (capacity < 1) throw new java.lang.IllegalArgumentException(
					"acls_capacity must be at least 1: " + capacity);
			}
			ObjectStore.create(acls_object_store, capacity, -1, -1, -1, 16, 16, false);
		}
		// opening groups store
		@object = _parameters.get("groups_store");
		if (@object == null) groups_object_store =
			Utils.concatPaths(BASEDIR, "/groups.store");
		else groups_object_store = ((String[])@object)[0];
		groups_object_store = Utils.getAbsolutePath(groups_object_store);
		if (ObjectStore.exists(groups_object_store) == false) {
			@object = _parameters.get("groups_capacity");
			long capacity;
			if (@object == null) {
				capacity = 1024;
			} else {
				capacity = java.lang.Long.parseLong(((String[])@object)[0]);
				if (capacity < 1) throw new java.lang.IllegalArgumentException(
					"groups_capacity must be at least 1: " + capacity);
			}
			ObjectStore.create(groups_object_store, capacity, -1, -1, -1, 16, 16, false);
		}
		// opening computers store
		@object = _parameters.get("computers_store");
		if (@object == null) computers_object_store =
			Utils.concatPaths(BASEDIR, "/computers.store");
		else computers_object_store = ((String[])@object)[0];
		computers_object_store = Utils.getAbsolutePath(computers_object_store);
		if (ObjectStore.exists(computers_object_store) == false) {
			@object = _parameters.get("computers_capacity");
			long capacity;
			if (@object == null) {
				capacity = 1024;
			} else {
				capacity = java.lang.Long.parseLong(((String[])@object)[0]);
				if (capacity < 1) throw new java.lang.IllegalArgumentException(
					"computers_capacity must be at least 1: " + capacity);
			}
			ObjectStore.create(computers_object_store, capacity, -1, -1, -1, 32, 16, false);
		}
		// opening rights store
		@object = _parameters.get("rights_store");
		if (@object == null) rights_object_store =
			Utils.concatPaths(BASEDIR, "/rights.store");
		else rights_object_store = ((String[])@object)[0];
		rights_object_store = Utils.getAbsolutePath(rights_object_store);
		if (ObjectStore.exists(rights_object_store) == false) {
			@object = _parameters.get("rights_capacity");
			long capacity;
			if (@object == null) {
				capacity = 16;
			} else {
				capacity = java.lang.Long.parseLong(((String[])@object)[0]);
				if (capacity < 1) throw new java.lang.IllegalArgumentException(
					"rights_capacity must be at least 1: " + capacity);
			}
			ObjectStore.create(rights_object_store, capacity, -1, -1, -1, 8, 1, false);
		}
		// opening users store
		@object = _parameters.get("users_store");
		if (@object == null) users_object_store =
			Utils.concatPaths(BASEDIR, "/users.store");
		else users_object_store = ((String[])@object)[0];
		users_object_store = Utils.getAbsolutePath(users_object_store);
		if (ObjectStore.exists(users_object_store) == false) {
			@object = _parameters.get("users_capacity");
			long capacity;
			if (@object == null) {
				capacity = 1024;
			} else {
				capacity = java.lang.Long.parseLong(((String[])@object)[0]);
				if (capacity < 1) throw new java.lang.IllegalArgumentException(
					"users_capacity must be at least 1: " + capacity);
			}
			ObjectStore.create(users_object_store, capacity, -1, -1, -1, 16, 16, false);
		}
	}
	/**
	 * Authenticates a user against the specified acls.
	 * @param _acls the ACL list.
	 * @param _username the username.
	 * @param _password the password.
	 * @param _method the HTTP method to use for access.
	 * @return true if successfully authenticated, otherwise false.
	 * @exception Exception if an error occurs.
	 */
	public sealed override bool authenticateUser(String _acls, String _username, String _password, String _method)
	{
		// The password is checked first, so a wrong password returns false without any ACL lookup.
		if (isValid(_username, _password) == false) return false;
		// Entries are trimmed, and the first entry for which checkACL returns rights decides the
		// result; later entries are not tried. For "user.guest, group.staff", if user.guest is
		// stored with rights "GET", a POST by guest fails even if group.staff would allow it.
		int count = DString.dcount(_acls, ",");
		for (int n = 0; n < count; n += 1) {
			String acl = StringImpl.trim(DString.extract(_acls, ",", n));
			String rights = checkACL(acl, _username);
			if (rights != null) {
				return canAccess(rights, _method);
			}
		}
		return false;
	}
	/// <summary>
	/// Passwords are stored as Strings keyed by username. An unknown user gives false, and the
	/// comparison is exact and case-sensitive.
	/// </summary>
	private bool isValid(String _username, String _password)
	{
		ObjectStoreReference reference = ObjectStore.open(users_object_store, false);
		try {
			Object password_object = reference.get(_username);
			if (password_object == null) return false;
			String password = (String)password_object;
			if (StringImpl.equals(_password, password) == false) return false;
			return true;
		} finally {
			reference.close();
		}
	}
	/// <summary>
	/// Rights are a comma-separated list. "*" matches any method, and any other entry matches the
	/// method ignoring case, so "get, head" allows "GET".
	/// </summary>
	private bool canAccess(String _rights, String _method) {
		int count = DString.dcount(_rights, ",");
		for (int n = 0; n < count; n += 1) {
			String right = StringImpl.trim(DString.extract(_rights, ",", n));
			if (StringImpl.equals(right, "*") ||
			StringImpl.equalsIgnoreCase(right, _method)) return true;
		}
		return false;
	}
	private String checkACL(String _acl, String _username)
	{
		// The ACL name is split at its first dot: "group.staff" gives type "group" and entity
		// "staff". A name without a dot matches nothing.
		int pos = StringImpl.indexOf(_acl, '.');
		if (pos == -1) return null;
		String type = StringImpl.substring(_acl, 0, pos);
		String entity = StringImpl.substring(_acl, pos + 1);
		ObjectStoreReference reference = ObjectStore.open(acls_object_store, false);
		try {
			String key;
			// Keys are scanned for an exact match with the full ACL name. Once the name is found,
			// the result is null unless the type condition holds.
			ObjectStoreEnumeration enumeration = reference.keys();
			while (enumeration.hasMoreElements()) {
				key = (String)enumeration.nextElement();
				if (StringImpl.equals(key, _acl)) {
					// Type names are compared case-sensitively here, so "Group.staff" is found in
					// the store but still yields null.
					if (StringImpl.equals(type, "group")) {
						if (checkGroup(entity, _username)) {
							return (String)reference.get(key);
						}
					} else if (StringImpl.equals(type, "user")) {
						if (StringImpl.equals(entity, _username)) {
							return (String)reference.get(key);
						}
					}
					return null;
				}
			}
			return null;
		} finally {
			reference.close();
		}
	}
	/// <summary>
	/// The groups store maps a group name to a comma-separated list of usernames. Membership
	/// requires an exact match after trimming, and an unknown group gives false.
	/// </summary>
	public sealed override bool checkGroup(String _groupname, String _username)
	{
		ObjectStoreReference reference = ObjectStore.open(groups_object_store, false);
		try {
			Object users_object = reference.get(_groupname);
			if (users_object == null) return false;
			String users = (String)users_object;
			int users_count = DString.dcount(users, ",");
			for (int n = 0; n < users_count; n += 1) {
				String username = StringImpl.trim(DString.extract(users, ",", n));
				if (StringImpl.equals(username, _username)) return true;
			}
			return false;
		} finally {
			reference.close();
		}
	}
	/// <summary>
	/// No credential is checked. As with users, the first ACL that returns rights decides the
	/// result.
	/// </summary>
	public sealed override bool authenticateComputer(String _acls, String _hostname, String _ip_address, String _method)
	{
		int count = DString.dcount(_acls, ",");
		for (int n = 0; n < count; n += 1) {
			String acl = StringImpl.trim(DString.extract(_acls, ",", n));
			String rights = checkACL(acl, _hostname, _ip_address);
			if (rights != null) {
				if (canAccess(rights, _method)) return true;
				return false;
			}
		}
		return false;
	}
	private String checkACL(String _acl, String _hostname, String _ip_address)
	{
		int pos = StringImpl.indexOf(_acl, '.');
		if (pos == -1) return null;
		String type = StringImpl.substring(_acl, 0, pos);
		String entity = StringImpl.substring(_acl, pos + 1);
		// Unlike the user variant, the type and entity are compared ignoring case. The match is
		// checked before the store is opened, so an ACL that does not fit this computer costs no
		// store access.
		if (StringImpl.equalsIgnoreCase(type, "hostname")) {
			if (StringImpl.equalsIgnoreCase(entity, _hostname) == false) return null;
		} else if (StringImpl.equalsIgnoreCase(type, "ip_address")) {
			if (StringImpl.equalsIgnoreCase(entity, _ip_address) == false) return null;
		} else if (StringImpl.equalsIgnoreCase(type, "ip_range")) {
			// Range matching is delegated to Realm.checkRange with the entity text after the dot.
			if (Realm.checkRange(entity, _ip_address) == false) return null;
		} else {
			return null;
		}
		ObjectStoreReference reference = ObjectStore.open(acls_object_store, false);
		try {
			String key;
			ObjectStoreEnumeration enumeration = reference.keys();
			while (enumeration.hasMoreElements()) {
				key = (String)enumeration.nextElement();
				// Any stored ACL whose name matches exactly returns its rights string.
				if (StringImpl.equals(key, _acl)) {
					return (String)reference.get(key);
				}
			}
			return null;
		} finally {
			reference.close();
		}
	}
	/**
	 * Gets a principal of the specified user.
	 * @param username the username.
	 * @return the principal of the specified user.
	 */
	public sealed override java.security.Principal getPrincipal(String username) {
		// The principal is built from the name alone, without checking that the user exists.
		return new PrincipalImpl(username);
	}
}
}
