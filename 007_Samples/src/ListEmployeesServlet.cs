using javax.servlet;
using velmeren.fenvozo;

public class ListEmployeesServlet: BaseServlet
{
   public java.sql.Connection connection;

   public ListEmployeesServlet()
   {
      connection = null;
   }  /// Class constructor
}
