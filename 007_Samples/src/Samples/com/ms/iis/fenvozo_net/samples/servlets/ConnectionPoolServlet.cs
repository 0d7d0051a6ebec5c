using javax.servlet;
using javax.servlet.http;
using java.io;
using velmeren.fenvozo.util;
using com.ms.vjsharp.cor;
using velmeren.fenvozo;
using java.sql;
namespace com.ms.iis.fenvozo_net.samples.servlets
{
	public class ConnectionPoolServlet : BaseServlet
	{
		
		public ConnectionPoolServlet():base()
		{
		}
	}
}
