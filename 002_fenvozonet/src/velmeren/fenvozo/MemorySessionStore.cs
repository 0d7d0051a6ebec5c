/*
 * Session store that keeps sessions only in each servlet context's sessions table, keyed by
 * session id. createSession registers a new session there, getSession and removeSession look one
 * up or drop it by id, and unload clears every session of a context but leaves it in the table.
 * run is a sweeper loop: every fenvozo.sessionInterval milliseconds it walks each context in
 * ServletContextManager and calls isValid on each session. load, saveSession and
 * removeResidentSession are empty here, and isDistributed reports false.
 */
using System;
namespace velmeren.fenvozo
{
    public class MemorySessionStore : SessionStore
    {
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/Exception;")]
        public override void  checkSessionStore()
        {
            java.util.Enumeration e = ServletContextManager.servlet_contexts.elements();
            while (e.hasMoreElements())
            {
                // The termination flag is checked between contexts, so a sweep stops partway once
                // shutdown begins.
                if (fenvozo.termination_flag)
                    return ;
                ServletContextImpl context = ( ServletContextImpl ) e.nextElement();
                checkServletContext(context);
            }
        }
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/Exception;")]
        public override void  checkServletContext(ServletContextImpl context)
        {
            java.util.Enumeration e = context.sessions.elements();
            while (e.hasMoreElements())
            {
                // The same check is made between sessions, so a context with many sessions does
                // not hold up shutdown.
                if (fenvozo.termination_flag)
                    return ;
                Session session = ( Session ) e.nextElement();
                checkSession(session);
            }
        }
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/Exception;")]
        public override void  checkSession(Session session)
        {
            // Only what isValid does itself matters here; its return value is discarded.
            session.isValid();
        }
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/Exception;")]
        public override Session getSession(ServletContextImpl _context, System.String _session_id)
        {
            // Returns null when the context holds no session under that id.
            return ( Session ) _context.sessions.@get(_session_id);
        }
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/Exception;")]
        public override Session createSession(RequestHandler _handler)
        {
            // The base class builds the session. This store only files it under its id in the
            // handler's context, and a Hashtable put replaces any entry already held under that
            // id.
            Session session = base.createSession(_handler);
            _handler.servlet_context.sessions.put(session.id, session);
            return session;
        }
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/Exception;")]
        public override void  removeSession(Session _session)
        {
            _session.context.sessions.remove(_session.id);
        }
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/Exception;")]
        public override void  removeResidentSession(Session _session)
        {
        }
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/Exception;")]
        public override void  load(ServletContextImpl _context)
        {
        }
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/Exception;")]
        public override void  unload(ServletContextImpl _context)
        {
            java.util.Enumeration e = _context.sessions.elements();
            while (e.hasMoreElements())
            {
                Session session = ( Session ) e.nextElement();
                // Sessions are cleared but not removed from the context's table.
                session._clear();
            }
        }
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/Exception;")]
        public override void  saveSession(Session _session, bool _immediately)
        {
        }
        public override void  run()
        {
            while (!fenvozo.termination_flag)
            {
                // Any exception is swallowed, whether from an interrupted sleep or from a failing
                // sweep, so the sweeper keeps running until the termination flag is set.
                try
                {
                    java.lang.Thread.sleep(fenvozo.sessionInterval);
                    checkSessionStore();
                }
                catch (System.Exception)
                {
                }
            }
        }
        public override bool isDistributed()
        {
            return false;
        }
        public MemorySessionStore():base()
        {
        }
    }
}
