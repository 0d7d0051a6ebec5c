/*
 * Accepts multipart file uploads and shows what arrived above a fresh upload form. init reads the
 * size limit once per servlet instance from the max_content_length init parameter and defaults to
 * 1 MB. service parses POST bodies against that limit; if parsing fails, it answers with an HTTP
 * error instead of the page. Any other method skips parsing and only shows the form.
 */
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
		private int max_content_length;

		[JavaThrownExceptions("1;javax/servlet/ServletException;")]
		public override void init(ServletConfig _config)
		{
			// The base init runs first so that the config is stored before the parameter is read.
			base.init(_config);

			string value = _config.getInitParameter("max_content_length");
			// parseInt throws NumberFormatException for a non-numeric value, and that exception
			// propagates out of init.
			max_content_length = value == null ? DEFAULT_MAX_CONTENT_LENGTH : java.lang.Integer.parseInt(value);
		}

		[JavaThrownExceptions("2;javax/servlet/ServletException;java/io/IOException;")]
		public override void  service(Request _request, Response _response)
		{
			Hashtable form = null;
			if (_request.getMethod() == "POST")
			{
				try
				{
					form = MultiPartForm.parse(_request, null, max_content_length, _response.getCharacterEncoding());
				}
				catch (java.lang.Exception e)
				{
					// A body larger than the limit gets 413 (payload too large); any other failure
					// gets 400 with the exception message. E.g. with the 1 MB limit of 1,048,576
					// bytes, a 2,000,000-byte upload that fails gets 413.
					_response.sendError(_request.getContentLength() > max_content_length ? 413 : 400, e.getMessage());
					return;
				}
			}

			PrintWriter writer = _response.getWriter();

			writer.println("<html>");
			writer.println("<head><title>File Upload Servlet</title></head>");
			writer.println("<body>");

			if (form != null)
			{
				writer.println("<h1>Uploaded:</h1>");
				writer.println("<lit>");
				Enumeration names = form.keys();
				while (names.hasMoreElements())
				{
					string name = (string) names.nextElement();
					// Each field maps to a Vector because a field can repeat; file parts are
					// FileUpload objects and all other parts are strings.
					Vector values = (Vector) form.get(name);
					for (int i = 0; i < values.size(); i++)
					{
						object value = values.elementAt(i);
						if (value is FileUpload)
						{
							FileUpload upload = (FileUpload) value;
							writer.println(htmlEncode(name) + " = file [" + htmlEncode(upload.getRemoteFilePath()) + "] type ["
								+ htmlEncode(upload.getContentType()) + "] " + upload.getBuffer().Length + " bytes<br>");
						}
						else
							writer.println(htmlEncode(name) + " = [" + htmlEncode((string) value) + "]<br>");
					}
				}
				writer.println("</lit>");
			}

			writer.println("<form action=\"./fileupload.html\" method=\"POST\" enctype=\"multipart/form-data\">");
			writer.println("Description: <input type=\"text\" name=\"description\"><br>");
			writer.println("File: <input type=\"file\" name=\"file\"><br>");
			// The limit is shown in whole KB through integer division, e.g. 1,048,576 / 1024 =
			// 1024 KB.
			writer.println("<input type=\"submit\" value=\"Upload\"> (at most " + max_content_length / KB + " KB)");
			writer.println("</form>");
			writer.println("</body>");
			writer.println("</html>");
		}

		private static string htmlEncode(string s)
		{
			return s == null ? null : System.Security.SecurityElement.Escape(s);
		}
	}
}
