using javax.servlet;
using javax.servlet.http;
using java.io;
using java.util;
using com.ms.vjsharp.cor;
using velmeren.fenvozo;
namespace com.ms.iis.fenvozo_net.samples.servlets
{
	public class FileUploadServlet : BaseServlet
	{
		private const int KB = 1024;
		private const int DEFAULT_MAX_CONTENT_LENGTH = KB * KB; // 1 MB
		private static int max_content_length;
	}
}
