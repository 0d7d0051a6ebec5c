/*
 * Renders and processes the session-settings admin form. displaySession fills an HTML template's
 * %placeholders% from the stored session data. It substitutes a default for each absent value and
 * escapes text through htmlEncode. doSession dispatches the submitted action (help, save, cancel
 * or a toolbar move) and calls verifySession first wherever the data must be valid. verifySession
 * checks each field, writes the data back with putSessionData and succeeds only when
 * context.error_message is empty, so a failed save redisplays the form with the errors and the
 * submitted values.
 */
using System;
using System.IO;
using System.Collections;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using velmeren.lang;

namespace velmeren.fenvozo.admin
{
   public sealed partial class AdminSession
   {
       [JavaFlags(28), JavaThrownExceptions("2;java/io/IOException;javax/servlet/ServletException;")]
       public static void  displaySession(AdminContext context)
      {
          context.setForm("session");
          // Every lookup below casts the stored value to String, so a non-string value in this
          // table would throw InvalidCastException.
          java.util.Hashtable data = AdminUtils.getSessionData(context);
          System.String s = AdminUtils.getTemplate(context.template);
          // The error text goes in without htmlEncode, so anything appended to error_message must
          // already be HTML-safe.
          s = DString.replace(s, "%error_message%", context.error_message.ToString());

          // Each setting follows the same steps: read it, substitute a default when the key is
          // absent, escape it, and replace its placeholder.
          object v = data.get("timeout");
          if (v == null) v = StringImpl.valueOf(30);
          s = DString.replace(s, "%timeout%", htmlEncode((System.String) v));
          
          v = data.get("interval");
          if (v == null) v = StringImpl.valueOf(5);
          s = DString.replace(s, "%interval%", htmlEncode((System.String) v));

          v = data.get("source");
          if (v == null) v = "cookie";
          // In each radio pair one placeholder gets CHECKED and the other is replaced with an
          // empty string, so no raw placeholder is left in the page. The match ignores case, and
          // any value other than url selects cookie.
          if (StringImpl.equalsIgnoreCase((System.String) v, "url"))
          {
              s = DString.replace(s, "%source_cookie%", "");
              s = DString.replace(s, "%source_url%", "CHECKED");
          }
          else
          {
              s = DString.replace(s, "%source_url%", "");
              s = DString.replace(s, "%source_cookie%", "CHECKED");
          }
          
          v = data.get("name");
          if (v == null) v = Constants.DEFAULT_SESSION_ID;
          s = DString.replace(s, "%name%", htmlEncode((System.String) v));

          v = data.get("comment");
          if (v == null) v = "";
          s = DString.replace(s, "%comment%", htmlEncode((System.String) v));

          v = data.get("domain");
          if (v == null) v = "";
          s = DString.replace(s, "%domain%", htmlEncode((System.String) v));

          v = data.get("path");
          if (v == null) v = "";
          s = DString.replace(s, "%path%", htmlEncode((System.String) v));

          v = data.get("max_age");
          if (v == null) v = StringImpl.valueOf(Constants.DEFAULT_SESSION_MAX_AGE);
          s = DString.replace(s, "%max_age%", htmlEncode((System.String) v));
          
          v = data.get("secure");
          // secure, check_ip_address and check_session_source default to y when absent; any other
          // value (compared ignoring case) checks the n button.
          if (v == null) v = "y";
          if (StringImpl.equalsIgnoreCase((System.String) v, "y"))
          {
              s = DString.replace(s, "%secure_n%", "");
              s = DString.replace(s, "%secure_y%", "CHECKED");
          }
          else
          {
              s = DString.replace(s, "%secure_y%", "");
              s = DString.replace(s, "%secure_n%", "CHECKED");
          }

          v = data.get("check_ip_address");
          if (v == null) v = "y";
          if (StringImpl.equalsIgnoreCase((System.String) v, "y"))
          {
              s = DString.replace(s, "%check_ip_address_n%", "");
              s = DString.replace(s, "%check_ip_address_y%", "CHECKED");
          }
          else
          {
              s = DString.replace(s, "%check_ip_address_y%", "");
              s = DString.replace(s, "%check_ip_address_n%", "CHECKED");
          }
          
          v = data.get("check_session_source");
          if (v == null) v = "y";
          if (StringImpl.equalsIgnoreCase((System.String) v, "y"))
          {
              s = DString.replace(s, "%check_session_source_n%", "");
              s = DString.replace(s, "%check_session_source_y%", "CHECKED");
          }
          else
          {
              s = DString.replace(s, "%check_session_source_y%", "");
              s = DString.replace(s, "%check_session_source_n%", "CHECKED");
          }

          v = data.get("session_store");
          if (v == null) v = "";
          System.String session_store = (System.String) v;
          // session_store holds a class name, optionally followed by parameters after a question
          // mark, and is split at the first one only. Example: pkg.Store?dir=x&size=10 shows
          // class_file pkg.Store, and the parameters dir=x and size=10 appear on separate lines
          // because every & becomes a newline.
          int q = StringImpl.indexOf(session_store, '?');
          if (q == -1)
          {
              s = DString.replace(s, "%class_file%", htmlEncode(session_store));
              s = DString.replace(s, "%parameters%", "");
          }
          else
          {
              s = DString.replace(s, "%class_file%", htmlEncode(StringImpl.substring(session_store, 0, q)));
              System.String parameters = StringImpl.substring(session_store, q + 1);
              parameters = DString.replace(parameters, "&", "\n");
              s = DString.replace(s, "%parameters%", htmlEncode(parameters));
          }

          AdminUtils.sendItem(context, s);

      }

       [JavaFlags(28), JavaThrownExceptions("2;java/io/IOException;javax/servlet/ServletException;")]
       public static void  doSession(AdminContext context)
      {
          context.setForm("session");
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
              // On success the data is committed through updateAll, and removeAll runs on the
              // session before the control panel is shown, the same step that cancel takes. On
              // failure the form is drawn again with the messages verifySession collected.
              if (verifySession(context))
              {
                  AdminUtils.updateAll(context);
                  AdminUtils.removeAll(context.session);
                  AdminCPanel.displayCPanel(context);
                  return ;
              }
              displaySession(context);
              return;
          }
          if (StringImpl.equals(context.action, "cancel"))
          {
              AdminUtils.removeAll(context.session);
              AdminCPanel.displayCPanel(context);
              return ;
          }
          // Any other action, such as a toolbar button, reaches doToolbar only after the form
          // verifies. If verification fails or doToolbar returns false, the form is redrawn.
          if (verifySession(context))
              if (AdminUtils.doToolbar(context)) return;
          displaySession(context);

            return;
      }

       /// <summary>
       /// Escapes &amp; &lt; &gt; double quote and single quote as entities and leaves every other
       /// character unchanged; null input returns null. Example: Tom's &lt;b&gt; becomes
       /// Tom&amp;#39;s &amp;lt;b&amp;gt;.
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
       public static bool verifySession(AdminContext context)
      {
          // error_message is not cleared here, so text already in it makes the result false even
          // when every field passes.
          java.util.Hashtable data = AdminUtils.getSessionData(context);
          AdminUtils.verifyInteger(context, data, "timeout", "Timeout", true);
          AdminUtils.verifyInteger(context, data, "interval", "Interval", true);
          AdminUtils.verifyChoice(context, data, "source", "Source", new System.String[] {"cookie", "url"});
          AdminUtils.verifyField(context, data, "name", "Name", true);
          AdminUtils.verifyField(context, data, "comment", "Comment", false);
          AdminUtils.verifyField(context, data, "domain", "Domain", false);
          AdminUtils.verifyField(context, data, "path", "Path", false);
          AdminUtils.verifyInteger(context, data, "max_age", "Max Age", true);
          AdminUtils.verifyChoice(context, data, "secure", "Secure", new System.String[] {"y", "n"});
          AdminUtils.verifyChoice(context, data, "check_ip_address", "Check IP Address", new System.String[] {"y", "n"});
          AdminUtils.verifyChoice(context, data, "check_session_source", "Check Session Source", new System.String[] {"y", "n"});
          // verifyService receives the stored key plus the two form field names that
          // displaySession fills from it.
          AdminUtils.verifyService(context, data, "session_store", "class_file", "parameters");
          // The data is stored back before the result is known, so rejected input is still what
          // displaySession shows next.
          AdminUtils.putSessionData(context, data);
          return context.error_message.length() == 0;
      }
   }
}
