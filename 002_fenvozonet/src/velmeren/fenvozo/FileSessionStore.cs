/*
 * Stores servlet sessions as serialized files in per-context directories, runs an invoker servlet
 * that loads servlet classes named in the request path, copies one stream into another on a
 * background thread, holds uploaded file data, and picks archive or plain file I/O handlers.
 * FileSessionStore adds disk storage to the in-memory store it extends: a save writes a session's
 * fields to a file and drops the session from its context's table, and a later getSession miss
 * reads the file back and puts it into that table again. Each file or table operation for one
 * session id runs inside a mutex taken from the shared LockTable with that id and released in a
 * finally block. The settings that the other methods read (directory, persistence, save interval,
 * master and distributed mode) come from init. InvokerServlet shares ServletManager's instance and
 * unavailable tables and locks the instance table while it looks up and loads a servlet.
 */
namespace velmeren.fenvozo
{
    using System;
    using System.Runtime.CompilerServices;
    using com.ms.vjsharp.cor;
    using com.ms.vjsharp.lang;
    using java.io;
    using java.lang;
    using java.util;
    public sealed partial class FileSessionStore : MemorySessionStore
    {
        /// <summary>
        /// Computed once in the static constructor; the sweep and bulk removal cut this many
        /// characters off each file name to get the session id, so every file in a store directory
        /// is taken to end with the extension. For example, with an extension of length 4, a
        /// 10-character name yields its first 6 characters.
        /// </summary>
        private static readonly int FILE_EXT_LENGTH;
        /// <summary>
        /// An absolute path holds one directory per context name; a relative one is placed under
        /// each context's own directory (see getFileStore).
        /// </summary>
        private string subdir;
        /// <summary>
        /// When true, unload writes every session to disk; when false, both load and unload delete
        /// all session files of the context.
        /// </summary>
        private bool persistent;
        /// <summary>
        /// Zero makes saveSession write at once; above zero, writes wait for checkSession and this
        /// many clock units after lastUpdate.
        /// </summary>
        private long save_interval;
        /// <summary>
        /// Per-session-id mutexes shared by every method here that touches a session file or a
        /// context's session entry.
        /// </summary>
        private LockTable locks;
        /// <summary>
        /// True only while checkSessionStore runs, and reset in its finally block even when a sweep
        /// throws.
        /// </summary>
        private bool checking;
        /// <summary>
        /// When set without master, checkSessionStore does no file sweep at all.
        /// </summary>
        private bool distributed;
        /// <summary>
        /// A master sweeps every store directory found on disk, not only the contexts registered in
        /// ServletContextManager.
        /// </summary>
        private bool master;
        [JavaFlags(17), JavaThrownExceptions("1;java/lang/Exception;")]
        public sealed override void checkSessionStore()
        {
            this.checking = true;
            try
            {
                // The inherited check runs before any file sweep; if it throws, no file is swept,
                // but checking is still reset.
                base.checkSessionStore();
                // Master takes precedence over distributed: a master sweeps all store directories
                // on disk, a store that is neither sweeps its registered contexts, and a
                // distributed non-master skips the file sweep.
                if (this.master)
                {
                    this.masterCheckFileSessionStore();
                }
                else if (!this.distributed)
                {
                    this.checkFileSessionStore();
                }
            }
            finally
            {
                this.checking = false;
            }
        }

        [JavaFlags(18), JavaThrownExceptions("1;java/lang/Exception;")]
        private void masterCheckFileSessionStore()
        {
            // Mirrors getFileStore's layout: with an absolute subdir, each child entry of subdir
            // is one context's store. subdir must exist as a directory, because File.list returns
            // null otherwise.
            if (Utils.isAbsolute(this.subdir))
            {
                File dir = new File(this.subdir);
                string[] child_file_store_names = dir.list();
                int count = child_file_store_names.Length;
                int i = 0;
                while (i < count)
                {
                    File file_store_basedir = new File(dir, child_file_store_names[i]);
                    this.checkFileSessionStore(file_store_basedir);
                    ++i;
                }
            }
            else
            {
                // With a relative subdir, the normalized subdir is appended to every entry under
                // the shared context directory; for context "shop" and subdir "sessions", the
                // joined path has sessions under shop. Entries that are not directories are
                // skipped by checkFileSessionStore(File).
                File fenvozo_contextdir = new File(fenvozo.contextdir);
                string[] servlet_context_names = fenvozo_contextdir.list();
                string normalized_subdir = Utils.normalizeURI(this.subdir);
                int count = servlet_context_names.Length;
                int i = 0;
                while (i < count)
                {
                    File file_store_basedir = new File(fenvozo_contextdir, Utils.concatURIs(servlet_context_names[i], normalized_subdir));
                    this.checkFileSessionStore(file_store_basedir);
                    ++i;
                }
            }
        }

        [JavaFlags(18), JavaThrownExceptions("1;java/lang/Exception;")]
        private void checkFileSessionStore()
        {
            // Only contexts registered in ServletContextManager are swept here, each through the
            // same getFileStore path that saves and loads use.
            Enumeration contexts = ServletContextManager.servlet_contexts.elements();
            while (contexts.hasMoreElements())
            {
                ServletContextImpl servlet_context = (ServletContextImpl)contexts.nextElement();
                this.checkFileSessionStore(this.getFileStore(servlet_context));
            }
        }

        [JavaFlags(18), JavaThrownExceptions("1;java/lang/Exception;")]
        private void checkFileSessionStore(File basedir)
        {
            // A missing store, or one that is not a directory, is skipped rather than reported.
            if (basedir.exists() && basedir.isDirectory())
            {
                string[] file_names = basedir.list();
                int count = file_names.Length;
                int i = 0;
                while (i < count)
                {
                    string file_name = file_names[i];
                    // The id is the file name minus the extension, so the lock below is the one
                    // saveSession, getSession and removeSession take for that session.
                    string session_id = StringImpl.substring(file_name, 0, StringImpl.length(file_name) - FileSessionStore.FILE_EXT_LENGTH);
                    // Taken per file rather than around the whole loop, so a slow file holds up
                    // only its own session id.
                    object mutex = this.locks.@lock(session_id);
                    lock(mutex)
                    {
                        try
                        {
                            File file = new File(basedir, file_name);
                            // Checked again under the lock because another thread may have deleted
                            // the file between list() and here.
                            if (file.exists())
                            {
                                bool remove = false;
                                FileInputStream input = new FileInputStream(file);
                                try
                                {
                                    // Reads only the header that _saveSession writes: id, creation
                                    // time, last access time and timeout, in that order. The
                                    // attribute data is not read.
                                    ObjectInputStream @in = new ObjectInputStream(new BufferedInputStream(input));
                                    // skip
                                    @in.readObject();
                                    @in.readLong();
                                    long last_read = @in.readLong();
                                    long inactive_interval = @in.readLong();
                                    // A timeout of -1 never expires. Otherwise, with last access
                                    // at 1000 and a timeout of 600000, the file is deleted once
                                    // currentTimeMillis passes 601000.
                                    if (inactive_interval != -1L && System.currentTimeMillis() > last_read + inactive_interval)
                                        remove = true;
                                }
                                catch (IOException)
                                {
                                }
                                finally
                                {
                                    // An unreadable or truncated file raises IOException, which is
                                    // swallowed, so remove stays false and the file is kept. Other
                                    // exceptions, such as a failed class lookup in readObject,
                                    // still propagate after this close.
                                    input.close();
                                }
                                // The file is deleted only after its stream has been closed.
                                if (remove)
                                    file.delete();
                            }
                        }
                        finally
                        {
                            // Released even when reading throws, so later work on this id is not
                            // held up.
                            this.locks.unlock(mutex);
                        }
                    }
                    ++i;
                }
            }
        }

        [JavaFlags(17), JavaThrownExceptions("1;java/lang/Exception;")]
        public sealed override void checkSession(Session _session)
        {
            // This is the same per-id mutex that the sweep, getSession and the remove methods
            // take, so the save below runs under their lock.
            object mutex = this.locks.@lock(_session.id);
            lock(mutex)
            {
                try
                {
                    base.checkSession(_session);
                    // The deferred save needs the w flag, a periodic interval and enough elapsed
                    // time: with lastUpdate 10000 and save_interval 5000, the session is written
                    // once the clock passes 15000. The explicit -1 check matters, since -1 plus
                    // any interval is always below the clock; -1 marks a session already written
                    // or read back.
                    if (_session.w && this.save_interval > 0L && System.currentTimeMillis() > _session.lastUpdate + this.save_interval && _session.lastUpdate != -1L)
                    {
                        // Set before writing, so a repeated check or saveSession for this session
                        // skips it.
                        _session.lastUpdate = -1L;
                        File basedir = this.getFileStore(_session.context);
                        File session_file = new File(basedir, "" + _session.id + ".ser");
                        // The old file is removed first. _saveSession then writes a fresh one and
                        // drops the session from its context's table.
                        session_file.delete();
                        this._saveSession(_session, session_file);
                    }
                }
                finally
                {
                    this.locks.unlock(mutex);
                }
            }
        }

        [JavaFlags(17), JavaThrownExceptions("1;java/lang/Exception;")]
        public sealed override Session getSession(ServletContextImpl _context, string _session_id)
        {
            Session session = null;
            object mutex = this.locks.@lock(_session_id);
            lock(mutex)
            {
                try
                {
                    // Memory is checked first; only a miss goes to disk.
                    session = base.getSession(_context, _session_id);
                    if (session == null)
                    {
                        File basedir = this.getFileStore(_context);
                        File session_file = new File(basedir, "" + _session_id + ".ser");
                        // Yields null when no file exists. Otherwise the session is rebuilt from
                        // the file and put back into the context's session table.
                        session = this._getSession(_context, session_file);
                    }
                }
                finally
                {
                    this.locks.unlock(mutex);
                }
            }
            return session;
        }

        [JavaFlags(17), JavaThrownExceptions("1;java/lang/Exception;")]
        public sealed override void load(ServletContextImpl _context)
        {
            // mkdirs creates the store directory and its parents so later saves can open files
            // there; directories that already exist are left as they are.
            File basedir = this.getFileStore(_context);
            // force directories
            basedir.mkdirs();
            // A non-persistent store starts each load with an empty directory, deleting files left
            // from earlier runs.
            if (!this.persistent)
            {
                this.removeAllSessions(_context, basedir);
            }
        }

        [JavaFlags(17), JavaThrownExceptions("1;java/lang/Exception;")]
        public sealed override void unload(ServletContextImpl _context)
        {
            try
            {
                File basedir = this.getFileStore(_context);
                // A persistent store writes its sessions so that getSession can read them back
                // later; otherwise the files are deleted.
                if (this.persistent)
                {
                    this.saveAllSessions(_context, basedir);
                }
                else
                {
                    this.removeAllSessions(_context, basedir);
                }
            }
            finally
            {
                // The inherited unload runs even if saving or deleting throws.
                base.unload(_context);
            }
        }

        [JavaFlags(17), JavaThrownExceptions("1;java/lang/Exception;")]
        public sealed override void saveSession(Session _session, bool _immediately)
        {
            // With save_interval 0, every save is written now. Otherwise only a forced save writes
            // here: with save_interval 30000 and _immediately false, nothing happens and
            // checkSession's timer decides.
            if (this.save_interval == 0L || _immediately)
            {
                File basedir = this.getFileStore(_session.context);
                this.saveSession(_session, basedir);
            }
        }

        [JavaFlags(18), JavaThrownExceptions("1;java/lang/Exception;")]
        private void saveSession(Session _session, File _basedir)
        {
            object mutex = this.locks.@lock(_session.id);
            lock(mutex)
            {
                try
                {
                    // Invalid sessions are never written. A lastUpdate of -1 means the session was
                    // already written or read back, so it is skipped.
                    if (_session.isValid() && _session.lastUpdate != -1L)
                    {
                        // Set before writing, so a second call for the same session does nothing.
                        _session.lastUpdate = -1L;
                        File session_file = new File(_basedir, "" + _session.id + ".ser");
                        session_file.delete();
                        this._saveSession(_session, session_file);
                    }
                }
                finally
                {
                    this.locks.unlock(mutex);
                }
            }
        }

        [JavaFlags(17), JavaThrownExceptions("1;java/lang/Exception;")]
        public sealed override void removeSession(Session _session)
        {
            object mutex = this.locks.@lock(_session.id);
            lock(mutex)
            {
                try
                {
                    // The in-memory entry is removed before the file is deleted. Both steps run
                    // under the id's mutex, which getSession also takes before it reads a file.
                    base.removeSession(_session);
                    File basedir = this.getFileStore(_session.context);
                    File session_file = new File(basedir, "" + _session.id + ".ser");
                    session_file.delete();
                }
                finally
                {
                    this.locks.unlock(mutex);
                }
            }
        }

        [JavaFlags(17), JavaThrownExceptions("1;java/lang/Exception;")]
        public sealed override void removeResidentSession(Session _session)
        {
            object mutex = this.locks.@lock(_session.id);
            lock(mutex)
            {
                try
                {
                    // Unlike removeSession, only the file is deleted and the inherited store is
                    // not called.
                    File basedir = this.getFileStore(_session.context);
                    File session_file = new File(basedir, "" + _session.id + ".ser");
                    session_file.delete();
                }
                finally
                {
                    this.locks.unlock(mutex);
                }
            }
        }

        [JavaFlags(18), JavaThrownExceptions("1;java/lang/Exception;")]
        private void saveAllSessions(ServletContextImpl _context, File basedir)
        {
            // Walks the context's session table, while each _saveSession call removes its session
            // from that same table.
            Enumeration sessions = _context.sessions.elements();
            while (sessions.hasMoreElements())
            {
                Session _session = (Session)sessions.nextElement();
                // Goes through the locking saveSession, so invalid or already-written sessions are
                // skipped.
                this.saveSession(_session, basedir);
            }
        }

        [JavaFlags(18), JavaThrownExceptions("1;java/lang/Exception;")]
        private void removeAllSessions(ServletContextImpl _context, File basedir)
        {
            // A missing or non-directory store means there is nothing to delete.
            if (!basedir.exists() || !basedir.isDirectory())
                return;
            string[] file_names = basedir.list();
            int count = file_names.Length;
            int i = 0;
            while (i < count)
            {
                string file_name = file_names[i];
                // The id is recovered as in the sweep, so each delete runs under the same per-id
                // mutex as saves and loads.
                string session_id = StringImpl.substring(file_name, 0, StringImpl.length(file_name) - FileSessionStore.FILE_EXT_LENGTH);
                object mutex = this.locks.@lock(session_id);
                lock(mutex)
                {
                    try
                    {
                        File file = new File(basedir, file_name);
                        // Deleted without reading, whether or not the session has expired.
                        file.delete();
                    }
                    finally
                    {
                        this.locks.unlock(mutex);
                    }
                }
                ++i;
            }
        }

        [JavaFlags(18), JavaThrownExceptions("1;java/io/IOException;")]
        private File getFileStore(ServletContextImpl _context)
        {
            string basedir;
            // An absolute subdir gives subdir joined with the context name. A relative one gives
            // contextdir, then the context name, then the normalized subdir, e.g. context "shop"
            // with subdir "sessions" ends in shop then sessions.
            if (Utils.isAbsolute(this.subdir))
            {
                basedir = Utils.concatPaths(subdir, _context.name);
            }
            else
            {
                basedir = Utils.concatPaths(Utils.concatPaths(fenvozo.contextdir, _context.name), Utils.normalizeURI(subdir));
            }
            // The canonical path removes "." and ".." parts, so the sweep, saves and loads all
            // work on one form of the path. It can throw IOException.
            return new File(new File(basedir).getCanonicalPath());
        }

        [JavaFlags(17)]
        public sealed override bool isDistributed()
        {
            return distributed;
        }

        [JavaFlags(17), JavaThrownExceptions("1;java/lang/Exception;")]
        public sealed override void init(Hashtable _parameters)
        {
            // Inherited settings are read first. Each value below is a string array, and only its
            // first element is used.
            base.init(_parameters);
            object value = _parameters.get("subdir");
            // A missing subdir falls back to Constants.DEFAULT_FILE_SESSION_STORE_BASE_DIR.
            this.subdir = value == null ? Constants.DEFAULT_FILE_SESSION_STORE_BASE_DIR : ((string[])value)[0];
            value = _parameters.get("persistent");
            // Only an explicit parameter changes persistent from the constructor's default of
            // true; any value other than "y", in any case, turns it off.
            if (value != null)
                this.persistent = StringImpl.equalsIgnoreCase(((string[])value)[0], "y");
            value = _parameters.get("save_interval");
            // The configured count is multiplied by Constants.SECOND, e.g. "30" gives 30 * SECOND,
            // and is then compared against currentTimeMillis differences. "0" turns on immediate
            // saving. Non-numeric text makes Long.parseLong throw, and init fails.
            this.save_interval = (value == null ? Constants.DEFAULT_SESSION_SAVE_INTERVAL : Long.parseLong(((string[])value)[0])) * Constants.SECOND;
            value = _parameters.get("distributed");
            // Both default to false; only "y", with case ignored, turns them on.
            this.distributed = value != null && StringImpl.equalsIgnoreCase(((string[])value)[0], "y");
            value = _parameters.get("master");
            this.master = value != null && StringImpl.equalsIgnoreCase(((string[])value)[0], "y");
        }

        [JavaFlags(18), JavaThrownExceptions("1;java/lang/Exception;")]
        private void _saveSession(Session _session, File _file)
        {
            // Holds the session's own monitor as well as the id mutex, so any other code locking
            // the session object waits until the write and clear are done.
            lock (_session)
            {
                // A session that cannot be serialized stays in memory and nothing is written. Its
                // callers have already deleted the old file and set lastUpdate to -1.
                if (!_session.canSerialize())
                    return;
                {
                    // FileOutputStream creates the file or truncates it.
                    ObjectOutputStream @out = new ObjectOutputStream(new BufferedOutputStream(new FileOutputStream(_file)));
                    try
                    {
                        // This field order is the file format. The sweep reads the first four
                        // fields and _getSession reads all seven in this same order, so a change
                        // must be made in all three places.
                        @out.writeObject(_session.id);
                        @out.writeLong(_session.creationTime);
                        @out.writeLong(_session.lastAccessedTime);
                        @out.writeLong(_session.sessionTimeout);
                        @out.writeObject(_session.remote_address);
                        @out.writeBoolean(_session.y);
                        @out.writeObject(_session.sessionData);
                    }
                    finally
                    {
                        @out.close();
                    }
                }
                // The session is removed from its context table and cleared only after a complete
                // write, so the file is then its only copy until getSession reads it back. If
                // writing throws, the session stays in memory.
                _session.context.sessions.remove(_session.id);
                _session._clear();
            }
        }

        [JavaFlags(18), JavaThrownExceptions("1;java/lang/Exception;")]
        private Session _getSession(ServletContextImpl _context, File _file)
        {
            // A missing file means there is no stored session, which yields null rather than an
            // error.
            if (!_file.exists())
                return null;
            FileInputStream input = new FileInputStream(_file);
            try
            {
                ObjectInputStream @in = new ObjectInputStream(new BufferedInputStream(input));
                // Reads in _saveSession's order. A failed cast or class lookup throws, and the
                // stream is still closed below.
                Session session = new Session((string)@in.readObject(), _context, null);
                session.creationTime = @in.readLong();
                session.lastAccessedTime = @in.readLong();
                session.sessionTimeout = @in.readLong();
                session.remote_address = (java.net.InetAddress)@in.readObject();
                session.y = @in.readBoolean();
                session.sessionData = (Hashtable)@in.readObject();
                // -1 marks the session as matching its file, so checkSession and saveSession do
                // not write it again while it stays -1.
                session.lastUpdate = -1L;
                // Reinserted under its stored id. The file itself is left in place.
                _context.sessions.put(session.id, session);
                return session;
            }
            finally
            {
                input.close();
            }
        }

        static FileSessionStore()
        {
            FILE_EXT_LENGTH = StringImpl.length(Constants.FILE_SESSION_STORE_FILE_EXTENSION);
        }

        public FileSessionStore()
        {
            // persistent stays true until init reads its parameter. One lock table serves the
            // store for its whole life.
            this.persistent = true;
            this.locks = new LockTable();
            this.checking = false;
        }
    }
}

namespace velmeren.fenvozo
{
    using System;
    using System.Runtime.CompilerServices;
    using com.ms.vjsharp.cor;
    using com.ms.vjsharp.lang;
    using java.io;
    using java.lang;
    using javax.servlet.http;
    /// <summary>
    /// Holds one uploaded file: the remote and local paths, the content type and the bytes in
    /// buffer. The fields are set directly, since there are no setters, and are read back through
    /// the getters.
    /// </summary>
    public sealed class FileUpload
    {
        [JavaFlags(4)]
        public string remoteFilePath;
        
        [JavaFlags(4)]
        public string localFilePath;
        
        [JavaFlags(4)]
        public string contentType;
        
        [JavaFlags(4)]
        public sbyte[] buffer;
        
        [JavaFlags(17)]
        public string getRemoteFilePath()
        {
            return this.remoteFilePath;
        }

        [JavaFlags(17)]
        public string getLocalFilePath()
        {
            return this.localFilePath;
        }

        [JavaFlags(17)]
        public string getContentType()
        {
            return this.contentType;
        }

        [JavaFlags(17)]
        public sbyte[] getBuffer()
        {
            // Returns the array itself, so any change the caller makes to it is seen by this
            // object.
            return this.buffer;
        }

        public FileUpload()
        {
        }

        [JavaFlags(4227076), JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        public object MemberwiseClone()
        {
            // ObjectImpl.clone is called first, then the runtime's memberwise copy is returned;
            // the copy shares the array and string fields with this object.
            ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }

        [JavaFlags(4227073)]
        public override string ToString()
        {
            return ObjectImpl.jloToString(this);
        }
    }
}

namespace velmeren.fenvozo
{
    using System;
    using System.Runtime.CompilerServices;
    using com.ms.vjsharp.cor;
    using com.ms.vjsharp.lang;
    using java.io;
    using java.lang;
    /// <summary>
    /// A thread that pumps every byte from an input stream into an output stream while another
    /// thread waits for the end through waitFor.
    /// </summary>
    public sealed class InputReader : Thread
    {
        /// <summary>
        /// Set only in run's finally block and read by waitFor, both under this object's monitor.
        /// </summary>
        [JavaFlags(0)]
        public bool done;
        
        [JavaFlags(0)]
        public InputStream @is;
        
        [JavaFlags(0)]
        public OutputStream os;
        
        [JavaFlags(4)]
        public InputReader(InputStream _is, OutputStream _os)
        {
            this.done = false;
            this.@is = _is;
            this.os = _os;
        }

        [MethodImpl(MethodImplOptions.Synchronized), JavaFlags(52)]
        public void waitFor()
        {
            try
            {
                // Because run holds this monitor for the whole copy, a caller arriving mid-copy
                // blocks on entry until run returns. The loop covers a wait that returns without
                // done being set.
                while (!this.done)
                {
                    // Each wait releases the monitor so run can proceed. An interrupt ends the
                    // wait silently, so returning from waitFor does not prove done is true.
                    ObjectImpl.wait(this);
                }
            }
            catch (InterruptedException)
            {
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized), JavaFlags(49)]
        public sealed override void run()
        {
            try
            {
                // Copies in chunks of Constants.BUF_SIZE bytes. read returns -1 at end of stream
                // and may return fewer bytes than asked, so exactly bytes_read bytes are written
                // each time.
                int buffer_size = Constants.BUF_SIZE;
                sbyte[] buffer = new sbyte[buffer_size];
                int buffer_length = buffer.Length;
                int bytes_read;
                while ((bytes_read = this.@is.read(buffer, 0, buffer_length)) != -1)
                {
                    this.os.write(buffer, 0, bytes_read);
                }
            }
            catch (IOException e)
            {
                // Read or write errors are logged, not rethrown, and the copy stops there.
                fenvozo.logger.log(e);
            }
            finally
            {
                // In finally, so waiters are released after success and after failure; notify
                // wakes a single waiting thread. Neither stream is closed here.
                this.done = true;
                ObjectImpl.notify(this);
            }
        }

        [JavaFlags(4227076), JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        public new object MemberwiseClone()
        {
            ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }
    }
}

namespace velmeren.fenvozo
{
    using System;
    using com.ms.vjsharp.cor;
    using com.ms.vjsharp.lang;
    using java.lang;
    using javax.servlet;
    using javax.servlet.http;
    using java.util;
    /// <summary>
    /// Maps the first path segment after its servlet path to a class name, loads and caches one
    /// instance per script name, and forwards the request to it.
    /// </summary>
    public sealed class InvokerServlet : HttpServlet
    {
        [JavaFlags(18), JavaThrownExceptions("1;java/lang/Exception;")]
        private ServletImpl loadServlet(HttpServletResponse response, string script_name, ServletContextImpl servlet_context)
        {
            string classname;
            // The class name is the text after the last slash, e.g. "/servlet/Hello" gives
            // "Hello"; a name with no slash just loses its first character.
            int last_slash = StringImpl.lastIndexOf(script_name, '/');
            if (last_slash == -1)
            {
                classname = StringImpl.substring(script_name, 1);
            }
            else
            {
                classname = StringImpl.substring(script_name, last_slash + 1);
            }
            // The lock is held for the whole lookup, load and init, so two requests through this
            // method cannot create the same servlet twice.
            lock(ServletManager.servlet_instances)
            {
                object entry;
                entry = ServletManager.unavailable_servlets.get(script_name);
                // found an unavailabe servlet, see if its gone back online
                if (entry != null)
                {
                    Delay d = (Delay)entry;
                    // A Delay result of 0 means the wait is over, so the entry is dropped and
                    // loading is tried again. -1 gets the permanent message, and any other value
                    // gets the temporary message with that number of seconds.
                    int remaining = d.getSecondsRemaining();
                    if (remaining == 0)
                    {
                        // enough time has passed, give it another go...
                        ServletManager.unavailable_servlets.remove(script_name);
                    }
                    else
                    {
                        if (remaining == -1)
                        {
                            throw new ServletException(new UnavailableException(fenvozo.local_strings.getLocalString("err.is_permanently_unavailable", fenvozo.local_strings.getLocalString("Servlet"), script_name), remaining));
                        }
                        else
                        {
                            throw new ServletException(new UnavailableException(fenvozo.local_strings.getLocalString("err.is_unavailable", fenvozo.local_strings.getLocalString("Servlet"), "" + remaining, script_name), remaining));
                        }
                    }
                }
                entry = ServletManager.servlet_instances.get(script_name);
                if (entry != null)
                {
                    // A cached instance is reused, wrapped in a new ServletImpl bound to the
                    // current context.
                    return new ServletImpl((ServletInstance)entry, servlet_context);
                }
                // Servlets loaded this way get no init parameters.
                Hashtable initArgs = new Hashtable();
                // An unknown class name makes Class.forName throw ClassNotFoundException, which
                // service turns into a 404.
                Class servlet_class = Class.forName(classname);
                entry = servlet_class.newInstance();
                ServletInstance servlet_instance = new ServletInstance(script_name, (Servlet)entry, initArgs);
                ServletImpl servlet = new ServletImpl(servlet_instance, servlet_context);
                try
                {
                    servlet.servlet.init(servlet.config);
                }
                catch (UnavailableException ue)
                {
                    // After an init failure, the servlet is recorded as unavailable so later
                    // requests get 503 until the delay ends. The response gets 503, plus
                    // Retry-After when the seconds are not negative, and the instance is never
                    // cached.
                    ServletManager.unavailable_servlets.put(script_name, new Delay(ue.getUnavailableSeconds()));
                    response.setStatus(503);
                    int retry = ue.getUnavailableSeconds();
                    if (retry >= 0)
                    {
                        response.setIntHeader("Retry-After", retry);
                    }
                    throw new ServletException(ue.getMessage(), ue);
                }
                // Cached only after init succeeds, so later requests skip both loading and init.
                ServletManager.servlet_instances.put(script_name, servlet_instance);
                return servlet;
            }
        }

        [JavaFlags(17), JavaThrownExceptions("2;javax/servlet/ServletException;java/io/IOException;")]
        public override void service(HttpServletRequest _request, HttpServletResponse _response)
        {
            Request request = (Request)_request;
            string path_info = request.getPathInfo();
            // A path info shorter than two characters, such as null or "/", names no class and
            // gets a 404.
            if (path_info == null || StringImpl.length(path_info) < 2)
            {
                _response.sendError(HttpServletResponse.SC_NOT_FOUND);
                return;
            }
            // The search starts at index 1 to skip the leading slash. "/Hello/extra" gives slash
            // 6, a script name built from "/Hello" and path info "/extra"; "/Hello" alone gives
            // slash -1 and null path info.
            int slash = StringImpl.indexOf(path_info, '/', 1);
            string script_name = Utils.concatURIs(request.getServletPath(), slash == -1 ? path_info : StringImpl.substring(path_info, 0, slash));
            ServletImpl servlet;
            try
            {
                servlet = this.loadServlet(_response, script_name, request.handler.servlet_context);
            }
            catch (ClassNotFoundException)
            {
                _response.sendError(HttpServletResponse.SC_NOT_FOUND, fenvozo.local_strings.getLocalString("err.was_not_found", fenvozo.local_strings.getLocalString("Servlet"), script_name));
                return;
            }
            catch (ServletException x)
            {
                // Only a ServletException whose root cause is an UnavailableException becomes a
                // 503 here; any other is rethrown.
                UnavailableException ue = x.getRootCause() as UnavailableException;
                if (ue == null)
                    throw;
                if (ue.getUnavailableSeconds() >= 0)
                    _response.setIntHeader("Retry-After", ue.getUnavailableSeconds());
                _response.sendError(503, ue.getMessage());
                return;
            }
            // The request is rewritten so the invoked servlet sees its own script name and the
            // remaining path.
            request.script_name = script_name;
            request.path_info = slash == -1 ? null : StringImpl.substring(path_info, slash);
            try
            {
                // Calls to SingleThreadModel servlets are serialized by locking the shared
                // instance; other servlets may serve several requests at once.
                if (servlet.servlet is SingleThreadModel)
                {
                    lock (servlet.servlet)
                    {
                        servlet.servlet.service(_request, _response);
                    }
                }
                else
                {
                    servlet.servlet.service(_request, _response);
                }
            }
            catch (UnavailableException ue)
            {
                // A failure while serving is recorded in the unavailable table, just like an init
                // failure, and a permanent one also unloads the servlet from this context.
                ServletManager.unavailable_servlets.put(script_name, new Delay(ue.getUnavailableSeconds()));
                if (ue.isPermanent())
                    ServletManager.unloadServlet(request.handler.servlet_context, script_name);
                if (ue.getUnavailableSeconds() >= 0)
                    _response.setIntHeader("Retry-After", ue.getUnavailableSeconds());
                _response.sendError(503, ue.getMessage());
            }
        }

        public InvokerServlet()
        {
        }
    }
}

namespace velmeren.fenvozo
{
    using System;
    using System.IO;
    using System.Runtime.CompilerServices;
    using com.ms.vjsharp.cor;
    using java.io;
    using java.lang;
    using javax.servlet.http;
    using com.ms.vjsharp.lang;
    public sealed class IOManager
    {
        public IOManager()
        {
        }

        [JavaFlags(25), JavaThrownExceptions("1;java/io/IOException;")]
        public static IOHandler getHandler(string path)
        {
            // The handler kind comes from the global inArchive flag, not from the path.
            if (fenvozo.inArchive)
            {
                return new ArchiveIOHandler(path);
            }
            else
            {
                return new FileIOHandler(path);
            }
        }

        [JavaFlags(25), JavaThrownExceptions("1;java/io/IOException;")]
        public static IOHandler getHandler(string path, string filename)
        {
            // Case is ignored, so "Lib.JAR" counts as an archive.
            string lcpath = StringImpl.toLowerCase(path);
            if (((StringImpl.endsWith(lcpath, ".jar")) || (StringImpl.endsWith(lcpath, ".zip"))))
            {
                return new ArchiveIOHandler(path, filename);
            }
            else
            {
                return new FileIOHandler(path, filename);
            }
        }

        [JavaFlags(25), JavaThrownExceptions("1;java/io/IOException;")]
        public static IOHandler getHandler(IOHandler handler, string filename)
        {
            // A child handler keeps its parent's kind: under an archive handler it is an archive
            // handler, and under any other handler it is a file handler.
            if (handler is ArchiveIOHandler)
                return new ArchiveIOHandler(handler, filename);
            return new FileIOHandler(handler, filename);
        }

        [JavaFlags(4227076), JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        public object MemberwiseClone()
        {
            ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }

        [JavaFlags(4227073)]
        public override string ToString()
        {
            return ObjectImpl.jloToString(this);
        }
    }
}
