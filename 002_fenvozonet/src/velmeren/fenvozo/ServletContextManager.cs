/*
 * Maps request URIs to servlet contexts and keeps one loaded ServletContextImpl per context name
 * in a static table. getServletContext walks the URI from the longest to the shortest prefix
 * looking for a "context:" alias. It then reads that context's parameter string from
 * fenvozo.servlet_contexts and has loadServletContext create and cache the instance on first use.
 * The methods that change the table lock on the class type.
 */
using System;
using System.Runtime.CompilerServices;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;

namespace velmeren.fenvozo
{
	public sealed class ServletContextManager
	{
		[JavaFlags(12)]


		public static java.util.Hashtable servlet_contexts;


		[MethodImpl(MethodImplOptions.Synchronized)]
		[JavaThrownExceptions("1;java/lang/Exception;")]


		[JavaFlags(0x3A)]


		private static ServletContextImpl loadServletContext(string name, string uri, string parameters)
		{
            lock (typeof(ServletContextManager)) { 
			object obj = servlet_contexts.get(name);
			java.util.Hashtable ht;

			// A cached context is returned as is, so the URI passed by its first caller remains
			// its URI.
			if (obj != null)return (ServletContextImpl)obj;

			ht = Utils.parseParameters(parameters);

			ServletContextImpl result = new ServletContextImpl(name, uri, ht);

			servlet_contexts.put(name, result);

			return result;
            }
		}


		[MethodImpl(MethodImplOptions.Synchronized)]
		[JavaThrownExceptions("1;java/lang/Exception;")]


		[JavaFlags(0x39)]


		public static ServletContextImpl getServletContext(string uri)
		{
            lock (typeof(ServletContextManager)) { 
			// Prefixes are tried in this order: for /a/b they are /a/b, /a/, /a, / and the empty
			// string, after which the "*" alias or the Default context applies.
			while(true)
			{
				// Look for exact matches.
				object obj = fenvozo.aliases.get(uri);
				if(obj != null)
				{
					string attr = (string)obj;
					if(attr.StartsWith("context:"))
					{
						string name = attr.Substring("context:".Length);

						// This table holds parameter strings from configuration, not loaded
						// contexts; a context alias whose name has no entry here throws.
						obj = fenvozo.servlet_contexts.get(name);

						if (obj == null)

							throw new java.lang.Exception(fenvozo.local_strings.getLocalString("err.was_not_found", fenvozo.local_strings.getLocalString("Servlet_Context"), name));

						return loadServletContext(name, uri, (string)obj);
					}
				}

				if(uri.EndsWith("/"))
				{
					uri = uri.Substring(0, uri.Length - 1);
				}
				else
				{
					int last_slash = uri.LastIndexOf('/');

					if(last_slash == -1)
					{

					    // Look for default match.
						obj = fenvozo.aliases.get("*");
						if(obj == null || !((string)obj).StartsWith("context:"))
						{
							// When "*" has no context alias, a context named Default rooted at /
							// is used, with empty parameters if none are configured.
							string name = "Default";
							obj = fenvozo.servlet_contexts.get(name);
							if(obj == null)
							{
								return loadServletContext(name, "/", "");
							}
							else
							{

								return loadServletContext(name, "/", (string)obj);
							}
						}
						else
						{

							string attr = (string)obj;
							if(attr.StartsWith("context:"))
							{
								string name = attr.Substring("context:".Length);
								obj = fenvozo.servlet_contexts.get(name);
								if (obj == null)

									throw new java.lang.Exception(fenvozo.local_strings.getLocalString("err.was_not_found", fenvozo.local_strings.getLocalString("Servlet_Context"), name));

								return loadServletContext(name, "/", (string)obj);
							}
						}
					}

					uri = uri.Substring(0, last_slash + 1);
				}
			}
            }
		}


		[MethodImpl(MethodImplOptions.Synchronized)]
		[JavaFlags(0x3C)]


		public static void destroyAllServletContexts()
		{
            lock (typeof(ServletContextManager))
            {

			    java.util.Enumeration contexts = servlet_contexts.elements();

			    while(contexts.hasMoreElements())
			    {

				    ServletContextImpl ctx = (ServletContextImpl)contexts.nextElement();

				    // Each context is removed from the table before its destroy runs, which
				    // unloads its sessions.
				    servlet_contexts.remove(ctx.name);

				    ctx.destroy();
			    }
                }
		}

		[JavaFlags(25)]


		public static java.util.Enumeration getServletContexts()
		{
			return servlet_contexts.elements();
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
