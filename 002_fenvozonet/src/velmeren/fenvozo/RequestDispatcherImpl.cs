namespace velmeren.fenvozo
{
	using System;
	using javax.servlet;
	
	[com.ms.vjsharp.cor.JavaInterfaces("1;javax/servlet/RequestDispatcher;")]
	public sealed class RequestDispatcherImpl: RequestDispatcher
	{
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public string raw_request_uri;
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public string request_uri;
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public string path_info;
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public string script_name;
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public string query_string;
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public ServletImpl servlet_instance;
		[com.ms.vjsharp.cor.JavaFlags(17)]
		[com.ms.vjsharp.cor.JavaThrownExceptions("2;javax/servlet/ServletException;java/io/IOException;")]
		public void  forward(ServletRequest _request, ServletResponse _response)
		{
			// Both casts require this container's own request and response objects.
			Request request = (Request) _request;
			Response response = (Response) _response;
			
			/**
			 * In servlet chaining, the resources chained to can 
			 * only use the forward method (because of spec description).
			 */
			if (response.handler.in_servlet_chain)
			{
				// Inside a servlet chain the response is reset instead of refused. Outside one,
				// forwarding after the writer or output stream was taken throws
				// IllegalStateException.
				response.reset ();
			}
			else if (response.whichOutputStream != Response.NONE)
			{
				throw new java.lang.IllegalStateException(fenvozo.local_strings.getLocalString("err.unable_to_use"));
			}
			
			dispatcher(request, response);
		}
		
		[com.ms.vjsharp.cor.JavaFlags(17)]
		[com.ms.vjsharp.cor.JavaThrownExceptions("2;javax/servlet/ServletException;java/io/IOException;")]
		public void  include(ServletRequest _request, ServletResponse _response)
		{
			Request request = (Request) _request;
			Response response = (Response) _response;
			
			// The outer headers and content length are kept so they can be restored and combined
			// after the include.
			java.util.Hashtable headers = response.headers;
			int content_length = response.getContentLength();

			// the included servlet can write data directly to output stream
			response.flush ();
			int saveWhichWriter = response.whichOutputStream;
			java.io.PrintWriter savePrintWriter = response.responseWriter;

			// Clears the output choice so the included servlet may call getWriter or
			// getOutputStream, whichever the caller used. Both are restored in finally.
			response.whichOutputStream = Response.NONE;
			response.responseWriter = null;
			
			// hide the header of the included servlet
			// If I don't hide the header, the client will
			// get a IOExceptin (warp view)
			try
			{
				// The included servlet writes headers into a throwaway table, so it cannot change
				// the outer response headers.
				response.headers = new java.util.Hashtable ();
				dispatcher(request, response);
			}
			finally
			{
				response.flush();
				response.whichOutputStream = saveWhichWriter;
				response.responseWriter = savePrintWriter;
				int mylen = response.getContentLength();
				response.headers = headers;
				// Lengths are added only when both are known: outer 100 plus included 40 gives
				// 140. If either is -1, the outer headers stay as they were.
				if (mylen > -1 && content_length > -1)
				{
					response.setContentLength(content_length + mylen);
				}
			}
			
			
		}
		
		[com.ms.vjsharp.cor.JavaThrownExceptions("2;javax/servlet/ServletException;java/io/IOException;")]
		[com.ms.vjsharp.cor.JavaFlags(17)]
		public void  dispatcher(Request request, Response response)
		{
			// The request URI fields and parameters are restored in finally, so the caller sees
			// its own values even when the target throws.
			string save_raw_request_uri = request.raw_request_uri;
			string save_request_uri = request.request_uri;
			string save_path_info = request.path_info;
			string save_script_name = request.script_name;
			string save_query_string = request.query_string;
			java.util.Hashtable save_params = request.@params;
			
			// flush client data that might already have been written to the
			// response stream...
			// otherwise its gonna be at the WRONG place in the response!!
			if (response.whichOutputStream != Response.NONE)
			response.flush();
			int saveWhichWriter = response.whichOutputStream;
			java.io.PrintWriter savePrintWriter = response.responseWriter;
			
			// A null request_uri means a named dispatch, which leaves the request's paths
			// unchanged.
			if (this.request_uri != null)
			{
			request.raw_request_uri = this.raw_request_uri;
			request.request_uri = this.request_uri;
			request.path_info = this.path_info;
			request.script_name = this.script_name;
			request.query_string = this.query_string;
			// Clearing the parameters makes parseParams parse again against the new query string.
			request.@params = null;
			}
			
			try
			{
				// the locking semantics of the single/multi-threaded servlets
				// is enforced here since this dispatcher is applicable for
				// both the regular and the named dispatchers.
				
				if (servlet_instance.servlet is SingleThreadModel)
				{
					// Servlets that implement SingleThreadModel are serialised by locking on the
					// instance.
					lock (servlet_instance.servlet)
					{
						servlet_instance.servlet.service(request, response);
					}
				}
				else
				{
					servlet_instance.servlet.service(request, response);
				}
			}
			catch (UnavailableException ex)
			{
				// registers a delay period for an servlet that is
				// marked as unavailable	
				string servlet_name = servlet_instance.config.name;
				int delay = ex.getUnavailableSeconds();

				// The delay is recorded under the servlet's configured name. A permanent failure
				// also unloads the servlet.
				ServletManager.unavailable_servlets.put(servlet_name, new Delay(delay));
				
				if (ex.isPermanent())
				{
					ServletManager.unloadServlet(servlet_instance.config.context, servlet_name);
				}
				
				// Only the message is kept in the rethrown ServletException.
				throw new ServletException(ex.getMessage());
			}
			finally
			{
				request.raw_request_uri = save_raw_request_uri;
				request.request_uri = save_request_uri;
				request.path_info = save_path_info;
				request.script_name = save_script_name;
				request.query_string = save_query_string;
				request.@params = save_params;
			}
		}
		
		public RequestDispatcherImpl()
		{
		}

		#region Nachtraeglich eingefuegt
		[com.ms.vjsharp.cor.JavaFlags(4227076)]
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		public System.Object MemberwiseClone()
		{
			com.ms.vjsharp.lang.ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}
		[com.ms.vjsharp.cor.JavaFlags(4227073)]
		public  override System.String ToString()
		{
			return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
		}
		#endregion
	}
}
