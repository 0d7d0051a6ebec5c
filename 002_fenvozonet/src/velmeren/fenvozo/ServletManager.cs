/*
 * Loads, caches and unloads servlets, and resolves URIs to the servlet, filter and MIME aliases in
 * fenvozo.aliases. loadServlet checks a per-name unavailability delay and reuses a cached
 * ServletInstance if there is one. Otherwise it reads the class name from fenvozo.servlets,
 * instantiates the class, runs init and caches the servlet only if init succeeds. The lookup
 * methods share one loop that strips a URI back one segment at a time until a prefix matches or no
 * slash remains.
 */
using System;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using java.util;
using javax.servlet;

namespace velmeren.fenvozo
{
	public sealed class ServletManager
	{
		/// <summary>
		/// Maps a servlet name to a Delay, recorded when init throws UnavailableException.
		/// </summary>
		[JavaFlags(12)]


		public static Hashtable unavailable_servlets;


		[JavaFlags(12)]


		public static Hashtable servlet_instances;


		[JavaThrownExceptions("1;java/lang/Exception;")]


		[JavaFlags(28)]


		public static ServletImpl loadServlet(ServletContextImpl servlet_context, string name, Hashtable ht)
		{
            // Loading holds the lock on servlet_instances, so concurrent loads of the same name
            // cannot both run init.
            lock (servlet_instances)
            {
			object obj = unavailable_servlets.get(name);

			if (obj != null)
			{
				Delay delay = (Delay)obj;

				int secondsRemaining = delay.getSecondsRemaining();

				// A delay that has run out is cleared and loading continues; -1 means permanently
				// unavailable, and any other value is reported as the seconds remaining.
				if (secondsRemaining == 0)
				{
					unavailable_servlets.remove(name);
				}
				else
				{
					if (secondsRemaining == -1)
					{
						throw new javax.servlet.UnavailableException(fenvozo.local_strings.getLocalString("err.is_permanently_unavailable", fenvozo.local_strings.getLocalString("Servlet"), name), secondsRemaining);
					}

					throw new UnavailableException(fenvozo.local_strings.getLocalString("err.is_unavailable", fenvozo.local_strings.getLocalString("Servlet"), StringImpl.valueOf(secondsRemaining), name), secondsRemaining);
				}
			}

			obj = servlet_instances.get(name);

			if (obj != null)
			{
				// A cached servlet gets a new wrapper bound to the caller's context; init is not
				// run again.
				return new ServletImpl((ServletInstance)obj, servlet_context);
			}

			obj = fenvozo.servlets.get(name);

			if (obj == null)
			{
				// A name with no configured class gives null rather than an exception.
				return null;
			}

			string classname = (string)obj;

			Hashtable parameters;

			// The configured entry may carry parameters after '?'. For "pkg.MyServlet ?debug=1"
			// the parameters come from debug=1, and the class name is trimmed to pkg.MyServlet.
			int qmark = classname.IndexOf('?');

			if (qmark == -1)
			{
				parameters = new Hashtable();
			}
			else
			{
				parameters = Utils.parseParameters(classname.Substring(qmark + 1));

				classname = classname.Substring(0, qmark);
			}

			if (ht != null) parameters = Utils.mergeParameters(parameters, ht);

			classname = classname.Trim();

			java.lang.Class cls = java.lang.Class.forName(classname);

			obj = cls.newInstance();

			ServletInstance servlet_instance = new ServletInstance(name, (Servlet)obj, parameters);

			ServletImpl result = new ServletImpl(servlet_instance, servlet_context);

			try
			{
				result.servlet.init(result.config);
			}
			catch(UnavailableException ex)
			{
				// The delay is recorded and the exception rethrown; the instance is not cached, so
				// a call made after the delay creates a fresh one.
				unavailable_servlets.put(name, new Delay(ex.getUnavailableSeconds()));

				throw;
			}

			servlet_instances.put(name, servlet_instance);

			return result;
            }
		}


		[JavaThrownExceptions("1;java/lang/Exception;")]


		[JavaFlags(25)]


		public static ServletImpl loadServlet(ServletContextImpl servlet_context, string name)
		{
			return loadServlet(servlet_context, name, null);
		}


		[JavaFlags(25)]


		public static void unloadServlet(ServletContextImpl servlet_context, string name)
		{
			// Removing first means a second call finds nothing and returns without calling destroy
			// again.
			object obj = servlet_instances.remove(name);

			if (obj == null)
			{
				return;
			}

			ServletInstance servlet_instance = (ServletInstance)obj;

			ServletImpl servlet = new ServletImpl(servlet_instance, servlet_context);

			servlet.servlet.destroy();
		}


		[JavaFlags(25)]


		public static bool isServletLoaded(string name)
		{
			return servlet_instances.containsKey(name);
		}


		[JavaFlags(28)]


		public static string findServlet(string uri)
		{
            while (true)
            {
				object obj = fenvozo.aliases.get(uri);

				if (obj != null)
				{
					string result = (string)obj;

					// findServlet returns the matched prefix and getServlet returns the target
					// after "servlet:"; both walk the same prefixes.
					if (result.StartsWith("servlet:"))
					{

						return uri;
					}
				}

				if (uri.EndsWith("/"))
				{
					uri = uri.Substring(0, uri.Length - 1);
				}
				else
				{
					int last_slash = uri.LastIndexOf('/');

					if (last_slash == -1) return null;

					uri = uri.Substring(0, last_slash + 1);
				}
			}
		}


		[JavaFlags(28)]


		public static string getServlet(string uri)
		{
			while (true)
			{
				object obj = fenvozo.aliases.get(uri);

				if (obj != null)
				{
					string result = (string)obj;

					if (result.StartsWith("servlet:"))
					{
						return result.Substring("servlet:".Length);
					}
				}

				if (uri.EndsWith("/"))
				{
					uri = uri.Substring(0, uri.Length - 1);
				}
				else
				{
					int last_slash = uri.LastIndexOf('/');

					if (last_slash == -1) return null;

					uri = uri.Substring(0, last_slash + 1);
				}
			}
		}


		[JavaFlags(26)]


		private static string _getFilter(string uri)
		{
			string filter;

			// The key is the lowercased text from the last dot in the whole URI, so /a/page.JSP
			// gives .jsp; a URI with no dot uses the key ".".
			int dot = uri.LastIndexOf('.');

			if (dot == -1)
			{
				filter = ".";
			}
			else
			{
				filter = uri.Substring(dot).ToLower();
			}

			object obj = fenvozo.aliases.get(filter);

			if (obj == null) return null;

			return (string)obj;
		}


		[JavaFlags(28)]


		public static string findFilter(string uri)
		{
			while (true)
			{
				string result = _getFilter(uri);

				if (result != null)
				{
					if (result.StartsWith("filter:"))
					{
						// Trimming drops the file part, so after a miss on /a/b.jsp the next tries
						// use /a/ and /a, which look up the key ".".
						return uri;
					}
				}

				if (uri.EndsWith("/"))
				{
					uri = uri.Substring(0, uri.Length - 1);
				}
				else
				{
					int last_slash = uri.LastIndexOf('/');

					if (last_slash == -1) return null;

					uri = uri.Substring(0, last_slash + 1);
				}
			}
		}


		[JavaFlags(28)]


		public static string getFilter(string uri)
		{
			while (true)
			{
				string result = _getFilter(uri);

				if (result != null)
				{
					if (result.StartsWith("filter:"))
					{

						return result.Substring("filter:".Length);
					}
				}

				if (uri.EndsWith("/"))
				{
					uri = uri.Substring(0, uri.Length - 1);
				}
				else
				{
					int last_slash = uri.LastIndexOf('/');

					if (last_slash == -1) return null;

					uri = uri.Substring(0, last_slash + 1);
				}
			}
		}


		[JavaFlags(28)]


		public static string getMime(string mimetype)
		{
			object obj = fenvozo.aliases.get(mimetype);

			if (obj == null) return null;

			string result = (string)obj;

			// Only aliases marked "mime:" count; the key is the given string itself, with no
			// prefix walking.
			if (result.StartsWith("mime:"))
			{

				return result.Substring("mime:".Length);
			}

			return null;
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
