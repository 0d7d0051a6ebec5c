/*
 * Lists the Employees table through a connection borrowed from a named pool, and reports that
 * pool's counters as an HTML page. service borrows a connection, then reads the rows and the
 * in-use count while holding it. It closes the connection in a finally block before writing any
 * output, so the close happens even when the query throws. listEmployees and printEmployees are
 * public and static, so other servlets can reuse the query and the table markup.
 */
using javax.servlet;
using javax.servlet.http;
using java.io;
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

		// Per request: a connection from the pool that the init parameter "connection_pool" names (dbpools.ini), given back at the end.
		[JavaThrownExceptions("2;javax/servlet/ServletException;java/io/IOException;")]
		public override void service(Request _request, Response _response)
		{
			string name = getInitParameter("connection_pool");
			velmeren.sql.ConnectionPool pool = velmeren.fenvozo.fenvozo.getConnectionPool(name);
			if (pool == null)
				throw new ServletException("connection pool " + name + " was not found");
			velmeren.sql.Connection connection = pool.getConnection();
			if (connection == null)
				throw new UnavailableException("connection pool " + name + " is exhausted", 10);
			java.util.Vector employees;
			int in_use;
			try
			{
				// Sampled while this request still holds its connection, so it includes this
				// request; the later inUse figure is read after close, and the two differ by this
				// connection unless other requests change the pool in between.
				in_use = pool.inUse();
				employees = listEmployees(connection);
			}
			finally
			{
				connection.close();
			}

			PrintWriter writer = _response.getWriter();
			writer.println("<html>");
			writer.println("<head><title>Connection Pool Servlet</title></head>");
			writer.println("<body>");
			printEmployees(writer, employees);
			writer.println("<h2>Connection pool " + escape(name) + "</h2>");
			writer.println("<p>url = " + escape(pool.url()) + "<br>");
			writer.println("in use while listing = " + in_use + "<br>");
			writer.println("in use = " + pool.inUse() + "<br>");
			writer.println("size = " + pool.size() + "<br>");
			writer.println("available = " + pool.available() + "<br>");
			writer.println("capacity = " + pool.capacity() + "</p>");
			writer.println("</body>");
			writer.println("</html>");
		}

		/// <summary>The rows of the Employees table as Employee beans; ListEmployeesServlet uses it too.</summary>
		public static java.util.Vector listEmployees(java.sql.Connection connection)
		{
			java.util.Vector employees = new java.util.Vector();
			Statement statement = connection.createStatement();
			try
			{
				ResultSet result = statement.executeQuery(
					"SELECT email_address, first_name, middle_initial, last_name, title, telephone_number FROM Employees ORDER BY last_name, first_name");
				while (result.next())
					employees.addElement(new Employee(result.getString(1), result.getString(2), result.getString(3),
					                                  result.getString(4), result.getString(5), result.getString(6)));
			}
			finally
			{
				statement.close();
			}
			return employees;
		}

		public static void printEmployees(PrintWriter writer, java.util.Vector employees)
		{
			writer.println("<h1>Employees</h1>");
			writer.println("<table border=\"1\">");
			writer.println("<tr><th>Name</th><th>Title</th><th>E-mail</th><th>Telephone</th></tr>");
			for (int i = 0; i < employees.size(); i++)
			{
				Employee employee = (Employee) employees.elementAt(i);
				// The middle initial and its period are dropped when null, e.g. "Ann", null, "Lee"
				// gives "Ann Lee" while "B" gives "Ann B. Lee"; the joined name is escaped once as
				// a whole.
				writer.println("<tr><td>" + escape(employee.first_name + " " + (employee.middle_initial != null ? employee.middle_initial + ". " : "") + employee.last_name)
				               + "</td><td>" + escape(employee.title) + "</td><td>" + escape(employee.email_address)
				               + "</td><td>" + escape(employee.telephone_number) + "</td></tr>");
			}
			writer.println("</table>");
		}

		private static string escape(string value)
		{
			// Null becomes an empty cell instead of the text "null"; SecurityElement.Escape turns
			// &, <, >, double quotes and apostrophes into XML entities.
			return value == null ? "" : System.Security.SecurityElement.Escape(value);
		}
	}
}
