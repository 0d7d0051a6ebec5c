/*
 * Renders and processes the socket-settings admin form, using the same display, dispatch and
 * verify cycle as the session form. displaySocket fills the template's placeholders from the
 * socket data, supplying defaults for absent keys. It turns y/n/dynamic and main/queue/worker
 * values into CHECKED radio markers. doSocket routes help, save, cancel and toolbar actions, and
 * requires verifySocket to pass before a save or a toolbar move. verifySocket normalises the IP
 * address, checks each numeric and choice field, stores the table back under the socket key and
 * succeeds only when context.error_message is empty.
 */
using System;
using System.IO;
using System.Collections;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using velmeren.lang;

namespace velmeren.fenvozo.admin
{
   public sealed partial class AdminSocket
   {
       [JavaFlags(28), JavaThrownExceptions("2;java/io/IOException;javax/servlet/ServletException;")]
       public static void  displaySocket(AdminContext context)
      {
          context.setForm("socket");
          // This method uses the one-argument getSessionData, while verifySocket reads and writes
          // with the explicit socket key.
          java.util.Hashtable data = AdminUtils.getSessionData(context);
          System.String s = AdminUtils.getTemplate(context.template);
          s = DString.replace(s, "%error_message%", context.error_message.ToString());
          
          object v = data.get("ip_address");
          // An absent address shows as *. verifySocket stores a submitted * as an empty string, so
          // a saved wildcard comes back here as an empty field.
          if (v == null) v = "*";
          s = DString.replace(s, "%ip_address%", htmlEncode((System.String) v));
          
          v = data.get("port");
          if (v == null) v = StringImpl.valueOf(Constants.DEFAULT_PORT);
          s = DString.replace(s, "%port%", htmlEncode((System.String) v));

          v = data.get("connections");
          if (v == null) v = StringImpl.valueOf(Constants.DEFAULT_CONNECTIONS);
          s = DString.replace(s, "%connections%", htmlEncode((System.String) v));
          // The connections value, whether stored or default, becomes the fallback for
          // max_connections. Example: connections saved as 50 and no max_connections gives 50 in
          // both fields.
          System.Object default_max_connections = v;
          
          v = data.get("max_connections");
          if (v == null) v = default_max_connections;
          s = DString.replace(s, "%max_connections%", htmlEncode((System.String) v));

          v = data.get("backlog");
          if (v == null) v = StringImpl.valueOf(Constants.DEFAULT_BACKLOG);
          s = DString.replace(s, "%backlog%", htmlEncode((System.String) v));

          v = data.get("server_socket_timeout");
          // -1 is the displayed default for server_socket_timeout and for both buffer sizes; this
          // method gives it no other handling.
          if (v == null) v = StringImpl.valueOf(-1);
          s = DString.replace(s, "%server_socket_timeout%", htmlEncode((System.String) v));
          
          v = data.get("socket_timeout");
          if (v == null) v = StringImpl.valueOf(Constants.DEFAULT_SOCKET_TIMEOUT);
          s = DString.replace(s, "%socket_timeout%", htmlEncode((System.String) v));

          v = data.get("socket_send_buffer_size");
          if (v == null) v = "-1";
          s = DString.replace(s, "%socket_send_buffer_size%", htmlEncode((System.String) v));
          
          v = data.get("socket_receive_buffer_size");
          if (v == null) v = "-1";
          s = DString.replace(s, "%socket_receive_buffer_size%", htmlEncode((System.String) v));

          v = data.get("wait_on_full");
          // wait_on_full defaults to n, while keep_alive below defaults to y.
          if (v == null) v = "n";
          if (StringImpl.equalsIgnoreCase((System.String) v, "y"))
          {
              s = DString.replace(s, "%wait_on_full_n%", "");
              s = DString.replace(s, "%wait_on_full_y%", "CHECKED");
          }
          else
          {
              s = DString.replace(s, "%wait_on_full_y%", "");
              s = DString.replace(s, "%wait_on_full_n%", "CHECKED");
          }

          v = data.get("wait_on_close");
          // This is a three-way radio group. y or n (ignoring case) checks that button, and
          // anything else, including the empty default for a missing key, checks dynamic. Every
          // branch replaces all three placeholders.
          if (v == null) v = "";
          if (StringImpl.equalsIgnoreCase((System.String) v, "y"))
          {
              s = DString.replace(s, "%wait_on_close_n%", "");
              s = DString.replace(s, "%wait_on_close_y%", "CHECKED");
              s = DString.replace(s, "%wait_on_close_dynamic%", "");
          }
          else if (StringImpl.equalsIgnoreCase((System.String) v, "n"))
          {
              s = DString.replace(s, "%wait_on_close_y%", "");
              s = DString.replace(s, "%wait_on_close_n%", "CHECKED");
              s = DString.replace(s, "%wait_on_close_dynamic%", "");
          }
          else
          {
              s = DString.replace(s, "%wait_on_close_y%", "");
              s = DString.replace(s, "%wait_on_close_n%", "");
              s = DString.replace(s, "%wait_on_close_dynamic%", "CHECKED");
          }

          v = data.get("linger");
          if (v == null) v = "";
          s = DString.replace(s, "%linger%", htmlEncode((System.String) v));

          v = data.get("nodelay");
          // nodelay uses the same three-way scheme as wait_on_close, so a value that was never
          // saved shows as dynamic.
          if (v == null) v = "";
          if (StringImpl.equalsIgnoreCase((System.String) v, "y"))
          {
              s = DString.replace(s, "%nodelay_n%", "");
              s = DString.replace(s, "%nodelay_y%", "CHECKED");
              s = DString.replace(s, "%nodelay_dynamic%", "");
          }
          else if (StringImpl.equalsIgnoreCase((System.String) v, "n"))
          {
              s = DString.replace(s, "%nodelay_y%", "");
              s = DString.replace(s, "%nodelay_n%", "CHECKED");
              s = DString.replace(s, "%nodelay_dynamic%", "");
          }
          else
          {
              s = DString.replace(s, "%nodelay_y%", "");
              s = DString.replace(s, "%nodelay_n%", "");
              s = DString.replace(s, "%nodelay_dynamic%", "CHECKED");
          }

          v = data.get("keep_alive");
          if (v == null) v = "y";
          if (StringImpl.equalsIgnoreCase((System.String) v, "y"))
          {
              s = DString.replace(s, "%keep_alive_n%", "");
              s = DString.replace(s, "%keep_alive_y%", "CHECKED");
          }
          else
          {
              s = DString.replace(s, "%keep_alive_y%", "");
              s = DString.replace(s, "%keep_alive_n%", "CHECKED");
          }

          v = data.get("keep_alive_requests");
          // The keep-alive request count and timeout take the MIN_ constants as their displayed
          // defaults.
          if (v == null) v = StringImpl.valueOf(Constants.MIN_KEEP_ALIVE_REQUESTS);
          s = DString.replace(s, "%keep_alive_requests%", htmlEncode((System.String) v));
          
          v = data.get("keep_alive_timeout");
          if (v == null) v = StringImpl.valueOf(Constants.MIN_KEEP_ALIVE_TIMEOUT);
          s = DString.replace(s, "%keep_alive_timeout%", htmlEncode((System.String) v));

          v = data.get("socket_source");
          if (v == null) v = "main";
          System.String socket_source = (System.String) v;

          // socket_source defaults to main, and each of the three branches fills all three
          // placeholders.
          if (StringImpl.equalsIgnoreCase(socket_source, "main"))
          {
              s = DString.replace(s, "%socket_source_main%", "CHECKED");
              s = DString.replace(s, "%socket_source_queue%", "");
              s = DString.replace(s, "%socket_source_worker%", "");
          }
          else if (StringImpl.equalsIgnoreCase(socket_source, "queue"))
          {
              s = DString.replace(s, "%socket_source_main%", "");
              s = DString.replace(s, "%socket_source_queue%", "CHECKED");
              s = DString.replace(s, "%socket_source_worker%", "");
          }
          else if (StringImpl.equalsIgnoreCase(socket_source, "worker"))
          {
              s = DString.replace(s, "%socket_source_main%", "");
              s = DString.replace(s, "%socket_source_queue%", "");
              s = DString.replace(s, "%socket_source_worker%", "CHECKED");
          }
        
          v = data.get("plain_socket_handler");
          if (v == null) v = "";
          System.String plain_socket_handler = (System.String) v;
          // This uses the same class and parameter split as the session store: the first question
          // mark separates the class name from the &-joined parameters, which are shown one per
          // line. Example: my.Handler?a=1&b=2 gives my.Handler, then a=1 and b=2 on separate
          // lines.
          int q = StringImpl.indexOf(plain_socket_handler, '?');
          if (q == -1)
          {
              s = DString.replace(s, "%plain_socket_handler_class_file%", htmlEncode(plain_socket_handler));
              s = DString.replace(s, "%plain_socket_handler_parameters%", "");
          }
          else
          {
              s = DString.replace(s, "%plain_socket_handler_class_file%", htmlEncode(StringImpl.substring(plain_socket_handler, 0, q)));
              System.String parameters = StringImpl.substring(plain_socket_handler, q + 1);
              parameters = DString.replace(parameters, "&", "\n");
              s = DString.replace(s, "%plain_socket_handler_parameters%", htmlEncode(parameters));
          }

          AdminUtils.sendItem(context, s);

      }

       [JavaFlags(28), JavaThrownExceptions("2;java/io/IOException;javax/servlet/ServletException;")]
       public static void  doSocket(AdminContext context)
      {
          context.setForm("socket");
          context.action = AdminUtils.getAction(context);
          // When getAction returns null, the request is handled as save.
          if (context.action == null) context.action = "save";
          if (StringImpl.equals(context.action, "help"))
          {
              AdminUtils.help(context);
              return;
          }
          if (StringImpl.equals(context.action, "save"))
          {
              // A successful save commits through updateAll and calls removeAll on the session
              // before showing the control panel. A failed check redraws this form with the
              // messages gathered in error_message.
              if (verifySocket(context))
              {
                  AdminUtils.updateAll(context);
                  AdminUtils.removeAll(context.session);
                  AdminCPanel.displayCPanel(context);
                  return ;
              }
              displaySocket(context);
              return;
          }
          if (StringImpl.equals(context.action, "cancel"))
          {
              // Cancel skips verification entirely and leaves the stored socket data uncommitted.
              AdminUtils.removeAll(context.session);
              AdminCPanel.displayCPanel(context);
              return ;
          }
          // Toolbar actions run only once the data verifies. Otherwise, or when doToolbar returns
          // false, the form is redrawn.
          if (verifySocket(context))
              if (AdminUtils.doToolbar(context)) return;
          displaySocket(context);

            return;
      }

       /// <summary>
       /// Same escaping as the other admin forms: &amp; &lt; &gt; and both quote characters become
       /// entities, and null is returned as null.
       /// </summary>
       private static System.String htmlEncode(System.String value)
      {
          if (value == null) return null;
          System.Text.StringBuilder sb = new System.Text.StringBuilder(value.Length);
          foreach (char c in value)
          {
              switch (c)
              {
                  case '&': sb.Append("&amp;"); break;
                  case '<': sb.Append("&lt;"); break;
                  case '>': sb.Append("&gt;"); break;
                  case '"': sb.Append("&quot;"); break;
                  case '\'': sb.Append("&#39;"); break;
                  default: sb.Append(c); break;
              }
          }
          return sb.ToString();
      }

       [JavaFlags(4227076), JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
       public System.Object MemberwiseClone()
      {
            ObjectImpl.clone(this);
           return base.MemberwiseClone();
      }

       [JavaFlags(4227073)]
       public override System.String ToString()
      {
          return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
      }

       [JavaFlags(28), JavaThrownExceptions("2;java/io/IOException;javax/servlet/ServletException;")]
       public static bool verifySocket(AdminContext context)
      {
          // The table is read and later written under the socket key, so each verification works
          // on the data kept from earlier requests.
          java.util.Hashtable data = AdminUtils.getSessionData(context, "socket");
          // The IP address is read straight from the request rather than through a verify helper.
          // It is trimmed, and a lone * is stored as an empty string, so an input of " * " saves
          // as empty. When the parameter is absent, the stored value is left as it was.
          System.String ip_address = context.request.getParameter("ip_address");
          if (ip_address != null)
          {
              ip_address = StringImpl.trim(ip_address);
              data.put("ip_address", StringImpl.equals(ip_address, "*") ? "" : ip_address);
          }
          AdminUtils.verifyInteger(context, data, "port", "Port", true);
          // These fields share one integer check and use their own key as the label in any error
          // message.
          System.String[] numbers = {"connections", "max_connections", "backlog", "server_socket_timeout", "socket_timeout",
              "socket_send_buffer_size", "socket_receive_buffer_size", "keep_alive_requests", "keep_alive_timeout"};
          for (int i = 0; i < numbers.Length; i++)
              AdminUtils.verifyInteger(context, data, numbers[i], numbers[i], true);
          // linger is the only integer here checked with false as the last argument.
          AdminUtils.verifyInteger(context, data, "linger", "linger", false);
          AdminUtils.verifyChoice(context, data, "wait_on_full", "wait_on_full", new System.String[] {"y", "n"});
          AdminUtils.verifyChoice(context, data, "wait_on_close", "wait_on_close", new System.String[] {"y", "n", "dynamic"});
          AdminUtils.verifyChoice(context, data, "nodelay", "nodelay", new System.String[] {"y", "n", "dynamic"});
          AdminUtils.verifyChoice(context, data, "keep_alive", "keep_alive", new System.String[] {"y", "n"});
          AdminUtils.verifyChoice(context, data, "socket_source", "socket_source", new System.String[] {"main", "queue", "worker"});
          // verifyService receives the stored key plus the two form field names that displaySocket
          // fills from it.
          AdminUtils.verifyService(context, data, "plain_socket_handler", "plain_socket_handler_class_file", "plain_socket_handler_parameters");
          // The table is stored back before the result is returned, so a failed save still
          // redisplays what was submitted.
          AdminUtils.putSessionData(context, "socket", data);
          // error_message is not cleared in this method, so text already in it also makes the
          // result false.
          return context.error_message.length() == 0;
      }
   }
}
