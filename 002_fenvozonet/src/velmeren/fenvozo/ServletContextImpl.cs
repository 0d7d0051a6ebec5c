/*
 * Servlet context for one named web application mounted at a URI prefix. It holds that
 * application's init parameters, attributes and sessions, resolves paths and request URIs against
 * the prefix, and hands out request dispatchers built through ServletManager. Construction creates
 * a temp directory, publishes it as an attribute and then loads stored sessions, while destroy
 * unloads them again. Attribute and parameter access go straight to Java Hashtables, and logging
 * goes to the shared fenvozo logger.
 */
using System;

using System.IO;
using System.Collections;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using javax.servlet;
using java.net;
using java.util;
using java.io;

namespace velmeren.fenvozo
{
	[JavaInterfaces("1;javax/servlet/ServletContext;")]


	public sealed partial class ServletContextImpl: ServletContext
	{
		/// <summary>
		/// Session table for this context, filled by fenvozo.sessionStore.load in the constructor
		/// and enumerated by getSessions.
		/// </summary>
		[JavaFlags(4)]


		public java.util.Hashtable sessions;


		[JavaFlags(4)]


		public string name;


		[JavaFlags(4)]


		public string uri;


		[JavaFlags(4)]


		public java.util.Hashtable args;


		[JavaFlags(4)]


		public java.util.Hashtable attributes;

		private const string DEFAULT_TEMP_DIR = "./temp";

	   	[JavaThrownExceptions("1;java/lang/Exception;")]


		[JavaFlags(0)]


		public ServletContextImpl(string _name, string _uri, java.util.Hashtable _args)
		{
			name = _name;
			uri = _uri;
			args = _args;
			sessions = new java.util.Hashtable();
			attributes = new java.util.Hashtable();

			// First get the webserver root.
			// then add the context dir.
			// then add the default. temp dir
			string path = Utils.concatPaths(Utils.concatPaths(fenvozo.contextdir, _name), Utils.normalizeURI(DEFAULT_TEMP_DIR));
			// The temp path joins fenvozo.contextdir, the context name and the normalized ./temp,
			// and is made canonical; mkdirs creates any missing parent directories too.
			java.io.File file = new java.io.File(new java.io.File(path).getCanonicalPath());

			if (!file.exists())

				file.mkdirs();

			attributes.put("javax.servlet.context.tempdir", file);
			
			// Sessions are loaded last, after every field and the temp-dir attribute are set,
			// since the store receives this whole object.
			fenvozo.sessionStore.load(this);
		}


		[JavaFlags(0x11)]


		public object getAttribute(string name)
		{
			return attributes.get(name);
		}


		[JavaFlags(0x11)]


		public java.util.Enumeration getAttributeNames()
		{
			return attributes.keys();
		}


		[JavaFlags(0x11)]


		public void removeAttribute(string name)
		{
			attributes.remove(name);
		}


		[JavaFlags(0x11)]


		public void setAttribute(string name, object obj)
		{
			attributes.put(name, obj);
		}


		[JavaFlags(0x11)]


		public string getInitParameter(string name)
		{
			object obj = args.get(name);

			return (obj != null ? ((string[])obj)[0] : null);
		}


		[JavaFlags(0x11)]


		public string[] getInitParameterValues(string name)
		{
			return (string[])args.get(name);
		}


		[JavaFlags(0x11)]


		public java.util.Enumeration getInitParameterNames()
		{
			return args.keys();
		}


		[JavaFlags(0x11)]


		public int getMajorVersion()
		{
			return Constants.MAJOR_VERSION;
		}


		[JavaFlags(0x11)]


		public int getMinorVersion()
		{
			return Constants.MINOR_VERSION;
		}


		[JavaFlags(0x11)]


		public string getMimeType(string filename)
		{
			return (string)fenvozo.getMimeType(filename);
		}


		[JavaFlags(0x11)]


		public string getRealPath(string path)
		{
			try
			{
				// Joins the context URI with the normalized path and maps the result to a file
				// path for host "*"; any IOException from that translation gives null.
				return Utils.translatePath("*", Utils.concatURIs(uri, Utils.normalizeURI(path)));
			}
			catch(java.io.IOException)
			{
				return null;
			}
		}


		[JavaFlags(0x11)]


		public RequestDispatcher getRequestDispatcher(string request_uri)
		{
			return getRequestDispatcher("*", request_uri);
		}


		[JavaFlags(0x11)]


		public RequestDispatcher getNamedDispatcher(string servlet_name)
		{
			return getNamedDispatcher("*", servlet_name);
		}


		public RequestDispatcher getRequestDispatcher(string host, string request_uri)
		{
			RequestDispatcherImpl dispatcher = new RequestDispatcherImpl();
			// The target is resolved relative to this context's URI; raw_request_uri keeps the
			// query string, while request_uri has it removed.
			request_uri = Utils.concatURIs(uri, request_uri);
			dispatcher.raw_request_uri = request_uri;
			int index = request_uri.IndexOf('?');
			if (index != -1)
			{
				dispatcher.query_string = request_uri.Substring(index + 1);
				request_uri = request_uri.Substring(0, index);
			}
			dispatcher.request_uri = request_uri;
			// Extension filters take precedence over servlet aliases; the servlet table is
			// consulted only when no filter matches.
			string servlet_uri = ServletManager.findFilter(request_uri);
			string servlet = servlet_uri == null ? null : ServletManager.getFilter(servlet_uri);
			if (servlet_uri == null)
			{
				servlet_uri = ServletManager.findServlet(request_uri);
				if (servlet_uri == null)
					return null;
				servlet = ServletManager.getServlet(servlet_uri);
			}
			// Whatever follows the matched prefix becomes path_info. For example, matched prefix
			// /app/srv and request /app/srv/x leave the remainder /x.
			if (request_uri.Length > servlet_uri.Length)
			{
				dispatcher.path_info = Utils.concatURIs("/", request_uri.Substring(servlet_uri.Length));
			}
			// script_name is the matched prefix made relative to the context URI when it starts
			// with it; for /app/srv under context /app the part kept is /srv.
			dispatcher.script_name = servlet_uri.StartsWith(uri) ? Utils.concatURIs("/", servlet_uri.Substring(uri.Length)) : servlet_uri;
			try
			{
				// A load failure of any kind, including an unavailable servlet, produces null
				// instead of an exception.
				dispatcher.servlet_instance = ServletManager.loadServlet(this, servlet.Trim());
			}
			catch (System.Exception)
			{
				return null;
			}
			return dispatcher.servlet_instance == null ? null : dispatcher;
		}

		public RequestDispatcher getNamedDispatcher(string host, string servlet_name)
		{
			RequestDispatcherImpl dispatcher = new RequestDispatcherImpl();
			try
			{
				dispatcher.servlet_instance = ServletManager.loadServlet(this, servlet_name);
			}
			catch (System.Exception)
			{
				return null;
			}
			return dispatcher.servlet_instance == null ? null : dispatcher;
		}

		public ServletContext getContext(string uri)
		{
			try
			{
				return ServletContextManager.getServletContext(uri);
			}
			catch (System.Exception)
			{
				return null;
			}
		}

		public java.io.InputStream getResourceAsStream(string path)
		{
			string real_path = getRealPath(path);
			// Returns null when the path cannot be translated or does not name an existing regular
			// file.
			if (real_path == null || !new java.io.File(real_path).isFile())
				return null;
			return new java.io.FileInputStream(new java.io.File(real_path));
		}

		public void destroy()
		{
			fenvozo.sessionStore.unload(this);
		}

		[JavaThrownExceptions("1;java/net/MalformedURLException;")]


		[JavaFlags(0x11)]


		public URL getResource(string uri)
		{
			// Builds a file URL with no host and port -1 around the translated real path.
			return new URL("file", null, -1, getRealPath(uri));
		}


		[JavaFlags(0x11)]


		public string getServerInfo()
		{
			return fenvozo.SERVER_SOFTWARE;
		}


		[JavaThrownExceptions("1;javax/servlet/ServletException;")]


		[JavaFlags(0x11)]


		public Servlet getServlet(string name)
		{		
			// This always returns null, and the two enumerations below are always empty, so
			// servlets cannot be reached through these calls.
			return null;
		}


		[JavaFlags(0x11)]


		public Enumeration getServletNames()
		{
			return new Vector(0).elements();
		}


		[JavaFlags(0x11)]


		public Enumeration getServlets()
		{
			return new Vector(0).elements();
		}


		[JavaFlags(0x11)]


		public void log(java.lang.Exception ex, string msg)
		{
			fenvozo.logger.log(ex, msg);
		}


		[JavaFlags(0x11)]


		public void log(string msg, java.lang.Throwable ex)
		{
			fenvozo.logger.log(ex, msg);
		}


		[JavaFlags(0x11)]


		public void log(string msg)
		{
			fenvozo.logger.log(msg);
		}


		[JavaFlags(0x11)]


		public java.util.Enumeration getSessions()
		{
			return sessions.elements();
		}

		[JavaFlags(0x11)]
		public string getName()
		{
			return name;
		}


		[JavaFlags(0x11)]


		public string getURI()
		{
			return uri;
		}


		[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]


		[JavaFlags(4227076)]


		public new object MemberwiseClone()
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
