/*
 * Lists employees over one database connection that the servlet takes from a named pool in init,
 * holds for its whole life and closes in destroy. Each request locks that shared connection while
 * the employee list is fetched, then prints the list as HTML through helpers of
 * ConnectionPoolServlet.
 */
using javax.servlet;
using velmeren.fenvozo;
using com.ms.iis.fenvozo_net.samples.servlets;

public class ListEmployeesServlet: BaseServlet
{
   public java.sql.Connection connection;

   public ListEmployeesServlet()
   {
      connection = null;
   }  /// Class constructor

   // Takes a connection of the pool named by the init parameter "connection_pool" (dbpools.ini) for the servlet's life.
   public override void init(ServletConfig _config)
   {
      base.init(_config);
      string name = getInitParameter("connection_pool");
      velmeren.sql.ConnectionPool pool = velmeren.fenvozo.fenvozo.getConnectionPool(name);
      if (pool == null)
         throw new ServletException("connection pool " + name + " was not found");
      connection = pool.getConnection();
      if (connection == null)
         throw new UnavailableException(this, "connection pool " + name + " is exhausted");
   }

   public override void destroy()
   {
      // Closing is skipped if init never got a connection, and the field is cleared either way.
      if (connection != null)
         connection.close();
      connection = null;
   }

   public override void service(
                 velmeren.fenvozo.Request _request,
                 velmeren.fenvozo.Response _response)
   {
      java.io.PrintWriter writer = _response.getWriter();
      java.util.Vector employees;
      // Requests can run at once on this single connection, so only the fetch is serialised on it;
      // printing happens after the lock is released.
      lock (connection)
      {
         employees = ConnectionPoolServlet.listEmployees(connection);
      }
      writer.println("<html>");
      writer.println("<head><title>List Employees Servlet</title></head>");
      writer.println("<body>");
      ConnectionPoolServlet.printEmployees(writer, employees);
      writer.println("</body>");
      writer.println("</html>");
   }
}
