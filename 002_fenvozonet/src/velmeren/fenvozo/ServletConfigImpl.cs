/*
 * Servlet configuration handed to Servlet.init, exposing the servlet's name, its
 * ServletContextImpl and its init parameters, all set once by the constructor.
 */
using System.Collections;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using javax.servlet;

namespace velmeren.fenvozo
{
	[JavaInterfaces("1;javax/servlet/ServletConfig;")]


	public sealed class ServletConfigImpl: ServletConfig
	{
		[JavaFlags(4)]


		public string name;


		[JavaFlags(4)]


		public ServletContextImpl context;


		/// <summary>
		/// Maps each parameter name to a string array of its values; the getters cast entries to
		/// string[].
		/// </summary>
		[JavaFlags(4)]


		public java.util.Hashtable args;


		public ServletConfigImpl(string _name, ServletContextImpl _context, java.util.Hashtable _args)
		{
			name = _name;
			context = _context;
			args = _args;
		}


		[JavaFlags(0x11)]


		public string getInitParameter(string name)
		{
			object obj = args.get(name);

			// Only the first value is returned, and an absent name yields null rather than an
			// exception.
			return obj != null ? ((string[])obj)[0] : null;
		}


		[JavaFlags(0x11)]


		public string[] getInitParameterValues(string name)
		{
			return (string[])args.get(name);
		}


		[JavaFlags(17)]
		public java.util.Enumeration getInitParameterNames()
		{
			return args.keys();
		}

        [JavaFlags(17)]
        public java.util.Hashtable getInitParameters()
        {
            // Returns the live table, so a caller's changes are seen by every getter.
            return args;
        }

		[JavaFlags(0x11)]


		public ServletContext getServletContext()
		{
			return context;
		}


		[JavaFlags(0x11)]


		public string getServletName()
		{
			return name;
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
