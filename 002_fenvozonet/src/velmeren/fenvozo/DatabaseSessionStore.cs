/*
 * Extends the in-memory session store with copies kept in the Sessions and SessionData tables,
 * reached through connections from a named pool. getSession tries memory first; on a miss it loads
 * the row and its attributes, rebuilds the Session and caches it in the context. A save replaces
 * the session's rows, storing each attribute as a Java-serialized blob, and then drops the session
 * from memory, so the next lookup reloads it. Each operation on a session id holds that id's lock
 * from the LockTable, and a lastUpdate of -1 marks a session with nothing to save.
 * checkSessionStore also deletes expired rows, and unload either saves or deletes a context's
 * sessions depending on persistent.
 */
using System;
using System.Runtime.CompilerServices;
using java.lang;
using java.util;
using velmeren.sql;
using com.ms.vjsharp.cor;
namespace velmeren.fenvozo {
    /// <summary>
    /// This implements the SessionStore interface to use a database to 
    /// store session state and information.
    /// </summary>
    /// 
    /// <see cref="Session">
    /// </see>
    public sealed partial class DatabaseSessionStore : MemorySessionStore {
        
        /// <summary>
        /// Pool name set by init; each database method takes its own connection from this pool and
        /// closes it when done.
        /// </summary>
        private System.String connection_pool;
        
        /// <summary>
        /// True from the constructor; init changes it only when a persistent parameter is present,
        /// with "y" in any case meaning true and any other value false.
        /// </summary>
        private bool persistent;
        
        /// <summary>
        /// Milliseconds between automatic saves; 0 makes the public saveSession write on every
        /// call.
        /// </summary>
        private long save_interval;
        
        /// <summary>
        /// Per-id locks: lock returns an object for an id, and each caller releases it with unlock
        /// in a finally.
        /// </summary>
        private LockTable locks;
        
        private bool checking;
        
        /// <summary>
        /// distributed and master stay false unless their parameter is "y"; together they decide
        /// whether this node sweeps expired rows.
        /// </summary>
        private bool distributed;
        
        private bool master;
        
        [JavaFlags(17)]
        [JavaThrownExceptions("1;java/lang/Exception;")]
        public sealed override void  checkSessionStore() {
            checking = true;
            try  {
                // The in-memory check always runs; the database sweep runs only when the store is
                // not distributed or this node is the master.
                base.checkSessionStore();
                if (!distributed || master)
                    checkDatabaseSessionStore();
            }
            finally {
                checking = false;
            }
        }
        
        [JavaThrownExceptions("1;java/lang/Exception;")]
        [JavaFlags(17)]
        public sealed override void  checkSession(Session _session) {
            // Holding the id's lock object keeps this check from overlapping a load, save or
            // removal of the same id.
            object sessionLock = locks.@lock(_session.id);
            lock (sessionLock) {
                try  {
                    base.checkSession(_session);
                    // Saves only when _session.w is set, save_interval is positive and has
                    // elapsed, and lastUpdate is not -1; with lastUpdate 100,000 and an interval
                    // of 5,000, the save happens once the clock passes 105,000.
                    if (_session.w && save_interval > 0L && java.lang.System.currentTimeMillis() > (_session.lastUpdate + save_interval) && _session.lastUpdate != - 1) {
                        // Marks the session as saved before writing, so later checks skip it until
                        // lastUpdate changes; _saveSession also drops it from memory.
                        _session.lastUpdate = - 1;
                        _saveSession(_session);
                    }
                }
                finally {
                    locks.unlock(sessionLock);
                }
            }
        }
        
        [JavaThrownExceptions("1;java/lang/Exception;")]
        [JavaFlags(17)]
        public sealed override velmeren.fenvozo.Session getSession(ServletContextImpl _context, System.String _session_id) {
            Session session = null;
            object sessionLock = locks.@lock(_session_id);
            lock (sessionLock) {
                try  {
                    // A memory miss falls back to the database; null comes back only when neither
                    // has the id.
                    session = base.getSession(_context, _session_id);
                    if (session == null)
                        session = _getSession(_context, _session_id);
                }
                finally {
                    locks.unlock(sessionLock);
                }
            }
            return session;
        }
        
        [JavaThrownExceptions("1;java/lang/Exception;")]
        [JavaFlags(17)]
        public sealed override void  unload(ServletContextImpl _context) {
            try  {
                // Persistent stores write each resident session back, others delete the context's
                // rows; the finally runs base.unload even when the database work throws.
                if (persistent) {
                    saveAllSessions(_context);
                }
                else {
                    removeAllSessions(_context);
                }
            }
            finally {
                base.unload(_context);
            }
        }
        
        [JavaThrownExceptions("1;java/lang/Exception;")]
        [JavaFlags(17)]
        public sealed override void  saveSession(Session _session, bool _immediately) {
            // Unless _immediately is set, a nonzero interval leaves the write to checkSession.
            if (save_interval == 0L || _immediately) {
                saveSession(_session);
            }
        }
        
        [JavaFlags(18)]
        [JavaThrownExceptions("1;java/lang/Exception;")]
        private void  saveSession(Session _session) {
            object sessionLock = locks.@lock(_session.id);
            lock (sessionLock) {
                try  {
                    // Invalid sessions and ones already at -1 are skipped, so a repeated call
                    // writes nothing.
                    if (_session.isValid() && _session.lastUpdate != - 1) {
                        _session.lastUpdate = - 1;
                        _saveSession(_session);
                    }
                }
                finally {
                    locks.unlock(sessionLock);
                }
            }
        }
        
        [JavaFlags(17)]
        [JavaThrownExceptions("1;java/lang/Exception;")]
        public sealed override void  removeSession(Session _session) {
            object sessionLock = locks.@lock(_session.id);
            lock (sessionLock) {
                try  {
                    // Drops the session from memory and then its database rows;
                    // removeResidentSession does only the database part.
                    base.removeSession(_session);
                    _removeSession(_session);
                }
                finally {
                    locks.unlock(sessionLock);
                }
            }
        }
        
        [JavaFlags(17)]
        [JavaThrownExceptions("1;java/lang/Exception;")]
        public sealed override void  removeResidentSession(Session _session) {
            object sessionLock = locks.@lock(_session.id);
            lock (sessionLock) {
                try  {
                    _removeSession(_session);
                }
                finally {
                    locks.unlock(sessionLock);
                }
            }
        }
        
        [JavaThrownExceptions("1;java/lang/Exception;")]
        [JavaFlags(18)]
        private void  removeSession(velmeren.sql.Connection connection, int session_id) {
            java.lang.StringBuffer buffer = new java.lang.StringBuffer();
            buffer.append("DELETE FROM SessionData WHERE Session_ID = ");
            buffer.append(session_id);
            executeUpdate(connection, buffer.ToString());
            buffer.setLength(0);
            buffer.append("DELETE FROM Sessions WHERE ID = ");
            buffer.append(session_id);
            executeUpdate(connection, buffer.ToString());
        }
        
        [JavaFlags(18)]
        [JavaThrownExceptions("1;java/lang/Exception;")]
        private void  saveAllSessions(ServletContextImpl _context) {
            Session session;
            java.util.Enumeration enumSessions = _context.sessions.elements();
            while (enumSessions.hasMoreElements()) {
                session = ((Session)(enumSessions.nextElement()));
                saveSession(session);
            }
        }
        
        [JavaFlags(17)]
        public sealed override bool isDistributed() {
            return distributed;
        }
        
        [JavaFlags(17)]
        [JavaThrownExceptions("1;java/lang/Exception;")]
        public sealed override void  init(Hashtable _parameters) {
            base.init(_parameters);
            object value = _parameters.get("connection_pool");
            connection_pool = (value != null ? ((System.String[])value)[0] : Constants.DEFAULT_DATABASE_SESSION_STORE_CONNECTION_POOL);
            value = _parameters.get("persistent");
            if (value != null)
                persistent = com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(((System.String[])value)[0], "y");
            value = _parameters.get("save_interval");
            // Seconds become milliseconds: a save_interval of "10" gives 10,000, and no parameter
            // gives 5 * 1,000 = 5,000; a non-numeric value makes Long.parseLong throw.
            save_interval = (value != null ? Long.parseLong(((System.String[])value)[0]) : Constants.DEFAULT_SESSION_SAVE_INTERVAL) * Constants.SECOND;
            value = _parameters.get("distributed");
            distributed = (value != null && com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(((System.String[])value)[0], "y"));
            value = _parameters.get("master");
            master = (value != null && com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(((System.String[])value)[0], "y"));
        }
        
        [JavaFlags(18)]
        [JavaThrownExceptions("1;java/lang/Exception;")]
        private int getID(velmeren.sql.Connection connection, ServletContextImpl _context, System.String _session_id) {
            // The key is the context name plus the string session id; returns the row's ID, or -1
            // when there is none.
            java.sql.PreparedStatement statement = connection.prepareStatement("SELECT ID FROM Sessions WHERE Context = ? AND Session_ID = ?");
            try  {
                statement.setString(1, _context.name);
                statement.setString(2, _session_id);
                java.sql.ResultSet result = statement.executeQuery();
                return (result.next() ? result.getInt(1) : - 1);
            }
            finally {
                statement.close();
            }
        }
        
        [JavaFlags(18)]
        [JavaThrownExceptions("1;java/lang/Exception;")]
        private void  checkDatabaseSessionStore() {
            velmeren.sql.Connection connection = fenvozo.getConnection(connection_pool);
            try  {
                java.sql.Statement statement = connection.createStatement();
                try  {
                    // Selects rows whose timeout is not -1 and whose last access plus timeout lies
                    // before now; a row accessed at 1,000,000 with timeout 1,800,000 goes once now
                    // exceeds 2,800,000. Rows with -1 never expire here.
                    removeSessions(connection, statement.executeQuery("SELECT ID, Session_ID FROM Sessions WHERE Session_Timeout <> -1 AND Last_Accessed_Time + Session_Timeout < " + java.lang.System.currentTimeMillis()));
                }
                finally {
                    statement.close();
                }
            }
            finally {
                connection.close();
            }
        }
        
        /// <summary>Removes the sessions of a result of ID, Session_ID rows.</summary>
        [JavaThrownExceptions("1;java/lang/Exception;")]
        private void  removeSessions(velmeren.sql.Connection connection, java.sql.ResultSet result) {
            while (result.next()) {
                int id = result.getInt(1);
                // Locks on the string Session_ID so the sweep waits for work in progress on that
                // id; the key has no context, so equal ids in different contexts share a lock.
                object sessionLock = locks.@lock(result.getString(2));
                lock (sessionLock) {
                    try  {
                        removeSession(connection, id);
                    }
                    finally {
                        locks.unlock(sessionLock);
                    }
                }
            }
        }
        
        [JavaFlags(18)]
        [JavaThrownExceptions("1;java/lang/Exception;")]
        private void  _saveSession(Session _session) {
            // Holds the session's own monitor while writing, on top of the id lock its callers
            // take.
            lock (_session) {
                velmeren.sql.Connection connection = fenvozo.getConnection(connection_pool);
                try  {
                    // Existing rows are deleted first, so a save always replaces them rather than
                    // merging.
                    int id = getID(connection, _session.context, _session.id);
                    if (id != - 1)
                        removeSession(connection, id);
                    // A session that cannot be serialized ends up with no database rows and stays
                    // in memory, since the eviction below is skipped.
                    if (!_session.canSerialize())
                        return;
                    {
                        java.sql.PreparedStatement statement = connection.prepareStatement("INSERT INTO Sessions (Session_ID, Context, Creation_Time, Last_Accessed_Time, Session_Timeout, Remote_Address, Is_New) VALUES (?, ?, ?, ?, ?, ?, ?)");
                        try  {
                            statement.setString(1, _session.id);
                            statement.setString(2, _session.context.name);
                            statement.setLong(3, _session.creationTime);
                            statement.setLong(4, _session.lastAccessedTime);
                            statement.setLong(5, _session.sessionTimeout);
                            // The remote address is stored as its textual host address, or null;
                            // Is_New is stored as 1 or 0 from _session.y.
                            statement.setString(6, (_session.remote_address != null ? _session.remote_address.getHostAddress() : null));
                            statement.setInt(7, (_session.y ? 1 : 0));
                            statement.executeUpdate();
                        }
                        finally {
                            statement.close();
                        }
                        // The insert does not supply ID, so it is read back by context and id for
                        // the attribute rows.
                        id = getID(connection, _session.context, _session.id);
                        statement = connection.prepareStatement("INSERT INTO SessionData (Session_ID, Name, Value) VALUES (?, ?, ?)");
                        try  {
                            java.util.Enumeration names = _session.sessionData.keys();
                            while (names.hasMoreElements()) {
                                System.String name = (System.String)names.nextElement();
                                java.io.ByteArrayOutputStream bytes = new java.io.ByteArrayOutputStream();
                                java.io.ObjectOutputStream output = new java.io.ObjectOutputStream(bytes);
                                output.writeObject(_session.sessionData.get(name));
                                // Flushing before toByteArray makes sure any buffered serialized
                                // bytes reach the array.
                                output.flush();
                                sbyte[] buffer = bytes.toByteArray();
                                statement.setInt(1, id);
                                statement.setString(2, name);
                                statement.setBinaryStream(3, new java.io.ByteArrayInputStream(buffer), buffer.Length);
                                statement.executeUpdate();
                            }
                        }
                        finally {
                            statement.close();
                        }
                    }
                    // After a successful write the session leaves the context's table and is
                    // cleared; the next getSession reloads it from the database.
                    _session.context.sessions.remove(_session.id);
                    _session._clear();
                }
                finally {
                    connection.close();
                }
            }
        }
        
        [JavaFlags(18)]
        [JavaThrownExceptions("1;java/lang/Exception;")]
        private Session _getSession(ServletContextImpl _context, System.String _session_id) {
            velmeren.sql.Connection connection = fenvozo.getConnection(connection_pool);
            try  {
                Session session;
                int id;
                java.sql.PreparedStatement statement = connection.prepareStatement("SELECT ID, Creation_Time, Last_Accessed_Time, Session_Timeout, Remote_Address, Is_New FROM Sessions WHERE Context = ? AND Session_ID = ?");
                try  {
                    statement.setString(1, _context.name);
                    statement.setString(2, _session_id);
                    java.sql.ResultSet result = statement.executeQuery();
                    // No row for this context and id yields null.
                    if (!result.next())
                        return null;
                    id = result.getInt(1);
                    System.String address = result.getString(5);
                    // The stored address text is resolved back through InetAddress.getByName.
                    session = new Session(_session_id, _context, (address != null ? java.net.InetAddress.getByName(address) : null));
                    session.creationTime = result.getLong(2);
                    session.lastAccessedTime = result.getLong(3);
                    session.sessionTimeout = result.getLong(4);
                    session.y = (result.getInt(6) != 0);
                }
                finally {
                    statement.close();
                }
                statement = connection.prepareStatement("SELECT Name, Value FROM SessionData WHERE Session_ID = ?");
                try  {
                    statement.setInt(1, id);
                    java.sql.ResultSet result = statement.executeQuery();
                    while (result.next()) {
                        System.String name = result.getString(1);
                        // Each value is read as bytes and deserialized, mirroring the
                        // per-attribute serialization in _saveSession.
                        java.io.ObjectInputStream input = new java.io.ObjectInputStream(new java.io.ByteArrayInputStream(result.getBytes(2)));
                        session.sessionData.put(name, input.readObject());
                    }
                }
                finally {
                    statement.close();
                }
                // A freshly loaded session starts at -1, so it is not written back until something
                // changes lastUpdate.
                session.lastUpdate = - 1;
                _context.sessions.put(session.id, session);
                return session;
            }
            finally {
                connection.close();
            }
        }
        
        [JavaFlags(18)]
        [JavaThrownExceptions("1;java/lang/Exception;")]
        private void  removeAllSessions(ServletContextImpl _context) {
            velmeren.sql.Connection connection = fenvozo.getConnection(connection_pool);
            try  {
                // Deletes each of the context's rows under that id's lock, through removeSessions.
                java.sql.PreparedStatement statement = connection.prepareStatement("SELECT ID, Session_ID FROM Sessions WHERE Context = ?");
                try  {
                    statement.setString(1, _context.name);
                    removeSessions(connection, statement.executeQuery());
                }
                finally {
                    statement.close();
                }
            }
            finally {
                connection.close();
            }
        }
        
        [JavaFlags(18)]
        [JavaThrownExceptions("1;java/lang/Exception;")]
        private void  _removeSession(Session _session) {
            velmeren.sql.Connection connection = fenvozo.getConnection(connection_pool);
            try  {
                // No matching row means there is nothing to delete.
                int id = getID(connection, _session.context, _session.id);
                if (id != - 1)
                    removeSession(connection, id);
            }
            finally {
                connection.close();
            }
        }
        
        [JavaFlags(18)]
        [JavaThrownExceptions("1;java/sql/SQLException;")]
        private void  executeUpdate(velmeren.sql.Connection connection, System.String sql) {
            // Runs one SQL statement and closes the Statement even when it fails.
            java.sql.Statement statement = connection.createStatement();
            try  {
                statement.executeUpdate(sql);
            }
            finally {
                statement.close();
            }
        }
        
        public DatabaseSessionStore() {
            // persistent starts true, so unload saves unless init turns it off; save_interval
            // stays 0 until init runs.
            persistent = true;
            locks = new LockTable();
            checking = false;
        }
    }
}
