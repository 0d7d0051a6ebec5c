/*
 * Per-use pairing of a servlet object with a fresh ServletConfigImpl; ServletManager builds a new
 * one on every load, so the shared servlet can be handed out with whichever context asks for it.
 */
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;

namespace velmeren.fenvozo
{
	public sealed class ServletImpl
	{
		[JavaFlags(4)]


		public javax.servlet.Servlet servlet;


		[JavaFlags(4)]


		public ServletConfigImpl config;


		public ServletImpl(ServletInstance servlet_instance, ServletContextImpl _context)
		{
			servlet = servlet_instance.servlet;
			config = new ServletConfigImpl(servlet_instance.name, _context, servlet_instance.parameters);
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
