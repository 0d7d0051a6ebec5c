/*
 * Holds the data ServletManager caches for one loaded servlet, keyed by name: the name, the
 * initialized servlet object and its merged init parameters, which ServletImpl turns into a config
 * each time the servlet is used.
 */
using System.Collections;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using javax.servlet;

namespace velmeren.fenvozo
{
	public sealed class ServletInstance
	{

		[JavaFlags(4)]


		public string name;


		[JavaFlags(4)]


		public Servlet servlet;


		[JavaFlags(4)]


		public java.util.Hashtable parameters;


		public ServletInstance(string _name, Servlet _servlet, java.util.Hashtable _parameters)
		{
			name = _name;
			servlet = _servlet;
			parameters = _parameters;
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
