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
    /// <see cref="ServletSessionImpl">
    /// </see>
    public sealed partial class DatabaseSessionStore : MemorySessionStore {
        
        private System.String connection_pool;
        
        private bool persistent;
        
        private long save_interval;
        
        private LockTable locks;
        
        private bool checking;
        
        private bool distributed;
        
        private bool master;
        
        [JavaFlags(17)]
        [JavaThrownExceptions("1;java/lang/Exception;")]
        public sealed override void  checkSessionStore() {
            checking = true;
            try  {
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
            object sessionLock = locks.@lock(_session.id);
            lock (sessionLock) {
                try  {
                    base.checkSession(_session);
                    if (_session.w && save_interval > 0L && java.lang.System.currentTimeMillis() > (_session.lastUpdate + save_interval) && _session.lastUpdate != - 1) {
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
        
        public DatabaseSessionStore() {
            persistent = true;
            locks = new LockTable();
            checking = false;
        }
    }
}
