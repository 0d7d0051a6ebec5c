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
      if (connection != null)
         connection.close();
      connection = null;
   }

   public override void service(
                 velmeren.fenvozo.Request _request,
                 velmeren.fenvozo.Response _response)
   {
      java.io.PrintWriter writer = _response.getWriter();
      java.util.Vector employees = new java.util.Vector();
      lock (connection)
      {
         java.sql.Statement statement = connection.createStatement();
         try
         {
            java.sql.ResultSet result = statement.executeQuery(
               "SELECT email_address, first_name, middle_initial, last_name, title, telephone_number FROM Employees ORDER BY last_name, first_name");
            while (result.next())
               employees.addElement(new Employee(result.getString(1), result.getString(2), result.getString(3),
                                                 result.getString(4), result.getString(5), result.getString(6)));
         }
         finally
         {
            statement.close();
         }
      }

      writer.println("<html>");
      writer.println("<head><title>List Employees Servlet</title></head>");
      writer.println("<body>");
      writer.println("<h1>Employees</h1>");
      writer.println("<table border=\"1\">");
      writer.println("<tr><th>Name</th><th>Title</th><th>E-mail</th><th>Telephone</th></tr>");
      for (int i = 0; i < employees.size(); i++)
      {
         Employee employee = (Employee) employees.elementAt(i);
         writer.println("<tr><td>" + escape(employee.first_name + " " + (employee.middle_initial != null ? employee.middle_initial + ". " : "") + employee.last_name)
                        + "</td><td>" + escape(employee.title) + "</td><td>" + escape(employee.email_address)
                        + "</td><td>" + escape(employee.telephone_number) + "</td></tr>");
      }
      writer.println("</table>");
      writer.println("</body>");
      writer.println("</html>");
   }

   private static string escape(string value)
   {
      return value == null ? "" : System.Security.SecurityElement.Escape(value);
   }
}
