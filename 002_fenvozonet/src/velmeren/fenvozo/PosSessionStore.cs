/*
 * Extends the in-memory session store so that sessions are also written to a persistent object
 * store under keys of the form "<context name>/<session id>". Sessions are saved either
 * immediately or, when save_interval is positive, from checkSession once the interval has passed
 * since lastUpdate. Saving serializes a session into a blob and removes it from the context's
 * in-memory table, so getSession falls back to _getSession to read it back. Each per-session
 * operation synchronizes on the object LockTable gives for that key and unlocks it in a finally
 * block. The persistent flag decides whether unload saves all sessions or erases this context's
 * entries, and load also erases them at startup when the flag is off.
 */
using System;
using StringImpl = com.ms.vjsharp.lang.StringImpl;
namespace velmeren.fenvozo {
using velmeren.lang;
using velmeren.pos;
using velmeren.xpos;
using java.io;
using java.util;
/**
 * PosSessionStore is a persistent session store that use
 * PersistentObjectStore.
 * @version $Revision$ $Date$
 * @since 1.4.4
 */
public sealed partial class PosSessionStore : MemorySessionStore
{
	private const String BASEDIR = "./databases";
	/// <summary>
	/// Both are set to "/" by the static constructor. DELIMITER joins the context name and session
	/// id in keys.
	/// </summary>
	private static readonly sbyte[] delimiter;
	private static readonly String DELIMITER;
	/// <summary>
	/// Defaults to true. Once the "persistent" parameter is given, only "y" in any case keeps it
	/// true.
	/// </summary>
	private bool persistent = true;
	/// <summary>
	/// Compared against System.currentTimeMillis() differences. Zero makes saveSession store a
	/// session on every call.
	/// </summary>
	private long save_interval;
	private LockTable locks = new LockTable();
	/// <summary>
	/// True only while checkSessionStore runs, and reset in finally even if a check throws.
	/// </summary>
	private bool checking = false;
	private String object_store;
	public sealed override void checkSessionStore()
	{
		checking = true;
		try {
			base.checkSessionStore();
			checkPosSessionStore();
		} finally {
			checking = false;
		}
	}
	/// <summary>
	/// Reads only the header that _saveSession writes: the id and creation time are skipped, and
	/// the last access time and timeout are read in that order. A stored session with
	/// lastAccessedTime 1000 and timeout 600000 is removed once the clock passes 601000, and a
	/// timeout of -1 never expires.
	/// </summary>
	private void checkPosSessionStore()
	{
		ObjectStoreReference reference = ObjectStore.open(object_store, false);
		try {
			String id;
			ObjectStoreEnumeration enumeration = reference.keys();
			while (enumeration.hasMoreElements()) {
				id = (String)enumeration.nextElement();
				Object @lock = locks.@lock(id);
				lock (@lock) {
				try {
					Object @object = reference.get(id);
					if (@object != null) {
						Blob blob = (Blob)@object;
						ObjectInputStream input =
							new ObjectInputStream(new ByteArrayInputStream(ByteArray.toSignedByteArray(blob.getValue())));
						bool timeouted = false;
						try {
							input.readUTF();
							input.readLong();
							long lastAccessedTime = input.readLong();
							long sessionTimeout = input.readLong();
							if (sessionTimeout != -1 && java.lang.System.currentTimeMillis() > (lastAccessedTime + sessionTimeout)) {
								timeouted = true;
							}
						} finally {
							input.close();
						}
						if (timeouted) {
							reference.remove(id);
						}
					}
				} finally {
					locks.unlock(@lock);
				}
				}
			}
		} finally {
			reference.close();
		}
	}
	/// <summary>
	/// A save requires w to be true, a positive interval, the interval elapsed since lastUpdate,
	/// and lastUpdate not -1, which marks a session that was just saved or loaded. With an interval
	/// of 30000 and lastUpdate 100000, the save happens once the clock passes 130000.
	/// </summary>
	public sealed override void checkSession(Session _session)
	{
		String id = getID(_session);
		Object @lock = locks.@lock(id);
		lock (@lock) {
		try {
			base.checkSession(_session);
			if (_session.w && save_interval > 0
			&& java.lang.System.currentTimeMillis() > (_session.lastUpdate + save_interval)
			&& _session.lastUpdate != -1) {
				ObjectStoreReference reference = ObjectStore.open(object_store, false);
				try {
					_saveSession(reference, id, _session);
				} finally {
					reference.close();
				}
			}
		} finally {
			locks.unlock(@lock);
		}
		}
	}
	public sealed override Session getSession(ServletContextImpl _context, String _session_id)
	{
		Session session = null;
		String id = getID(_context, _session_id);
		Object @lock = locks.@lock(id);
		lock (@lock) {
		try {
			// Memory is checked first, and the store is read only on a miss. This happens under
			// the key lock, so a save of the same key cannot run at the same time through this
			// store's locking.
			session = base.getSession(_context, _session_id);
			if (session == null) {
				session = _getSession(_context, id);
			}
		} finally {
			locks.unlock(@lock);
		}
		}
		return session;
	}
	/**
	 * Load the sessions.
	 * @param _context the servlet context.
	 * @exception Exception if an error occurs.
	 */
	public sealed override void load(ServletContextImpl _context)
	{
		// Starting a non-persistent store erases this context's stored sessions.
		if (persistent == false) {
			ObjectStoreReference reference = ObjectStore.open(object_store, false);
			try {
				removeAllSessions(reference, _context);
			} finally {
				reference.close();
			}
		}
	}
	/// <summary>
	/// base.unload runs in finally, so the in-memory side is unloaded even if saving or removing
	/// fails.
	/// </summary>
	public sealed override void unload(ServletContextImpl _context)
	{
		try {
			ObjectStoreReference reference = ObjectStore.open(object_store, false);
			try {
				if (persistent) {
					saveAllSessions(reference, _context);
				} else {
					removeAllSessions(reference, _context);
				}
			} finally {
				reference.close();
			}
		} finally {
			base.unload(_context);
		}
	}
	public sealed override void saveSession(Session _session, bool _immediately)
	{
		// When an interval is set, only an immediate request saves here. Other saves wait for
		// checkSession.
		if (save_interval == 0 || _immediately) {
			ObjectStoreReference reference = ObjectStore.open(object_store, false);
			try {
				saveSession(reference, _session);
			} finally {
				reference.close();
			}
		}
	}
	private void saveSession(ObjectStoreReference reference, Session _session)
	{
		String id = getID(_session);
		Object @lock = locks.@lock(id);
		lock (@lock) {
		try {
			// Invalid sessions and sessions whose lastUpdate is -1 are skipped.
			if (_session.isValid() && _session.lastUpdate != -1) {
				_saveSession(reference, id, _session);
			}
		} finally {
			locks.unlock(@lock);
		}
		}
	}
	/// <summary>
	/// lastUpdate is set to -1 and the old entry is removed first, so a session that cannot be
	/// serialized ends with no stored copy and stays in memory. Layout: UTF id, three longs
	/// (creation, last access, timeout), the remote address object, the y boolean, an int count,
	/// and then UTF name and object value pairs. _getSession reads them in the same order.
	/// </summary>
	private void _saveSession(ObjectStoreReference reference, String id, Session session)
	{
		lock (session) {
		session.lastUpdate = -1;
		reference.remove(id);
		if (!session.canSerialize()) return;
		{
			ByteArrayOutputStream byte_output = new ByteArrayOutputStream();
			ObjectOutputStream object_output = new ObjectOutputStream(byte_output);
			object_output.writeUTF(session.id);
			object_output.writeLong(session.creationTime);
			object_output.writeLong(session.lastAccessedTime);
			object_output.writeLong(session.sessionTimeout);
			object_output.writeObject(session.remote_address);
			object_output.writeBoolean(session.y);
			// Entries are copied first so that the count can be written before them. Keys are cast
			// to String for writeUTF, so a key of another type throws.
			Vector values = new Vector();
			Enumeration enumeration = session.sessionData.keys();
			while (enumeration.hasMoreElements()) {
				Object key = enumeration.nextElement();
				Object value = session.sessionData.get(key);
				Object[] entry = new Object[2];
				entry[0] = key;
				entry[1] = value;
				values.addElement(entry);
			}
			object_output.writeInt(values.size());
			for (int n = 0; n < values.size(); n += 1) {
				Object[] entry = (Object[])values.elementAt(n);
				object_output.writeUTF((String)entry[0]);
				object_output.writeObject(entry[1]);
			}
			object_output.flush();
			Blob blob = new Blob(byte_output.toByteArray());
			reference.put(id, blob);
		}
		// After a successful write, the session leaves the context's table and is cleared. Later
		// access goes through _getSession.
		session.context.sessions.remove(session.id);
		session._clear();
		}
		return;
	}
	/// <summary>
	/// Removes the session from memory through the base class and from the store.
	/// </summary>
	public sealed override void removeSession(Session _session)
	{
		String id = getID(_session);
		Object @lock = locks.@lock(id);
		lock (@lock) {
		try {
			base.removeSession(_session);
			ObjectStoreReference reference = ObjectStore.open(object_store, false);
			try {
				reference.remove(id);
			} finally {
				reference.close();
			}
		} finally {
			locks.unlock(@lock);
		}
		}
	}
	/// <summary>
	/// Removes only the stored copy. The in-memory session is left alone.
	/// </summary>
	public sealed override void removeResidentSession(Session _session)
	{
		String id = getID(_session);
		Object @lock = locks.@lock(id);
		lock (@lock) {
		try {
			ObjectStoreReference reference = ObjectStore.open(object_store, false);
			try {
				reference.remove(id);
			} finally {
				reference.close();
			}
		} finally {
			locks.unlock(@lock);
		}
		}
	}
	private void saveAllSessions(ObjectStoreReference reference, ServletContextImpl _context)
	{
		Session session;
		Enumeration enumeration = _context.sessions.elements();
		while (enumeration.hasMoreElements()) {
			session = (Session)enumeration.nextElement();
			// Each session goes through saveSession, so invalid sessions and sessions already
			// saved are skipped.
			saveSession(reference, session);
		}
	}
	private void removeAllSessions(ObjectStoreReference reference, ServletContextImpl _context)
	{
		String key;
		Object @lock;
		// The prefix is "<context name>/". For context "shop", "shop/abc" is removed but
		// "shopping/abc" is not. Every key is locked while it is tested.
		String prefix = getID(_context, "");
		ObjectStoreEnumeration enumeration = reference.keys();
		while (enumeration.hasMoreElements()) {
			key = (String)enumeration.nextElement();
			@lock = locks.@lock(key);
			lock (@lock) {
			try {
				if (StringImpl.startsWith(key, prefix)) {
					reference.remove(key);
				}
			} finally {
				locks.unlock(@lock);
			}
			}
		}
	}
	public sealed override void init(Hashtable _parameters)
	{
		base.init(_parameters);
		Object @object = _parameters.get("object_store");
		if (@object == null) object_store =
			Utils.concatPaths(BASEDIR, "/sessions.store");
		else object_store = ((String[])@object)[0];
		object_store = Utils.getAbsolutePath(object_store);
		if (ObjectStore.exists(object_store) == false) {
			@object = _parameters.get("capacity");
			long capacity;
			if (@object == null) {
				capacity = 65536;
			} else {
				capacity = java.lang.Long.parseLong(((String[])@object)[0]);
				if (capacity < 1) throw new java.lang.IllegalArgumentException(
					"capacity must be at least 1: " + capacity);
			}
			ObjectStore.create(object_store, capacity, -1, -1, -1, 64, 1024, false);
		}
		@object = _parameters.get("persistent");
		if (@object != null) persistent = StringImpl.equalsIgnoreCase(((String[])@object)[0], "y");
		@object = _parameters.get("save_interval");
		// The parameter or the default is multiplied by Constants.SECOND. Default capacity for a
		// new store is 65536.
		save_interval = ((@object == null) ? Constants.DEFAULT_SESSION_SAVE_INTERVAL
			: java.lang.Long.parseLong(((String[])@object)[0])) * Constants.SECOND;
	}
	/// <summary>
	/// Returns null when no entry is stored. Otherwise it rebuilds the session in the field order
	/// _saveSession writes, marks lastUpdate -1, and registers it in the context's table. The
	/// stored entry is left in place.
	/// </summary>
	private Session _getSession(ServletContextImpl _context, String id)
	{
		ObjectStoreReference reference = ObjectStore.open(object_store, false);
		try {
			Object @object = reference.get(id);
			if (@object == null) return null;
			ObjectInputStream input =
				new ObjectInputStream(new ByteArrayInputStream(ByteArray.toSignedByteArray(((Blob)@object).getValue())));
			try {
				Session session = new Session(input.readUTF(), _context, null);
				session.creationTime = input.readLong();
				session.lastAccessedTime = input.readLong();
				session.sessionTimeout = input.readLong();
				session.remote_address = (java.net.InetAddress)input.readObject();
				session.y = input.readBoolean();
				int count = input.readInt();
				for (int n = 0; n < count; n += 1) {
					String name = input.readUTF();
					session.sessionData.put(name, input.readObject());
				}
				session.lastUpdate = -1;
				_context.sessions.put(session.id, session);
				return session;
			} finally {
				input.close();
			}
		} finally {
			reference.close();
		}
	}
	static PosSessionStore()
	{
		DELIMITER = "/";
		delimiter = new sbyte[] { (sbyte)'/' };
	}
	public sealed override bool isDistributed() {
		return false;
	}
	/// <summary>
	/// Both getID overloads must build the same key: context "shop" with id "abc" gives "shop/abc".
	/// </summary>
	private String getID(ServletContextImpl _context, String _session_id) {
		java.lang.StringBuffer buffer = new java.lang.StringBuffer(_context.name);
		buffer.append(DELIMITER);
		buffer.append(_session_id);
		return buffer.ToString();
	}
	private String getID(Session _session) {
		java.lang.StringBuffer buffer = new java.lang.StringBuffer(_session.context.name);
		buffer.append(DELIMITER);
		buffer.append(_session.id);
		return buffer.ToString();
	}
}
}
