/*
 * Manages a named list of templates in the admin interface: a list page, an entry form for adding
 * or editing one template, and the checks and update that store it. doTemplates passes list
 * actions to AdminUtils and opens the entry form for add or edit. doTemplateEntry routes help, ok
 * and cancel from that form. The entry fields live in context.data as key (the name before
 * editing), name and template. getTemplateEntry maps a stored row, whose key and entry hold the
 * name and text, into that shape. updateTemplateEntry writes the result into the templates session
 * table, replacing the old key on a rename.
 */
using System;
using System.IO;
using System.Collections;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using velmeren.lang;

namespace velmeren.fenvozo.admin
{
   public sealed class AdminTemplates
   {
       [JavaFlags(28), JavaThrownExceptions("2;java/io/IOException;javax/servlet/ServletException;")]
       public static void  displayTemplates(AdminContext context)
      {
          context.setForm("templates");
          AdminUtils.displayList(context);

            return;
      }

       [JavaFlags(28), JavaThrownExceptions("2;java/io/IOException;javax/servlet/ServletException;")]
       public static void  doTemplates(AdminContext context)
      {
            context.setForm("templates");
          // When doListAction returns true, the request is finished. Otherwise add opens the entry
          // form on context.data as it is, edit opens a filled form, and any other action redraws
          // the list.
          if (AdminUtils.doListAction(context))
                return;
            if (StringImpl.equals(context.action, "add"))
                displayTemplateEntry(context);
            else if (StringImpl.equals(context.action, "edit"))
            {
                // For edit, doEdit must return true; parseTemplateEntry then turns key and entry
                // in context.data into the name and template fields the form shows. When doEdit
                // returns false, nothing more is sent from here.
                if (AdminUtils.doEdit(context))
                {
                    parseTemplateEntry(context);
                    displayTemplateEntry(context);
                }
            }
            else
                AdminUtils.displayList(context);

            return;
      }

       [JavaFlags(28), JavaThrownExceptions("2;java/io/IOException;javax/servlet/ServletException;")]
       public static void  displayTemplateEntry(AdminContext context)
      {
          context.setForm("template_entry");
          // Values come from context.data rather than session data, so the form shows whatever
          // verifyTemplateEntry or parseTemplateEntry last placed there.
          java.util.Hashtable data = context.data;
          System.String s = AdminUtils.getTemplate(context.template);
          s = DString.replace(s, "%error_message%", context.error_message.ToString());
          
          object v = data.get("name");
          if (v == null) v = "";
          s = DString.replace(s, "%name%", htmlEncode((System.String) v));

          v = data.get("template");
          if (v == null) v = "";
          s = DString.replace(s, "%template%", htmlEncode((System.String) v));

          // key is the name the entry had when editing began; it is shown empty when context.data
          // has none.
          v = data.get("key");
          if (v == null) v = "";
          s = DString.replace(s, "%key%", htmlEncode((System.String) v));
          
          AdminUtils.sendItem(context, s);

            return;
      }

       [JavaFlags(28), JavaThrownExceptions("2;java/io/IOException;javax/servlet/ServletException;")]
       public static void  doTemplateEntry(AdminContext context)
      {
            context.setForm("template_entry");
            System.String action = AdminUtils.getAction(context);
            // When getAction returns null, the request is handled as ok.
            if (action == null)
                action = "ok";
            if (StringImpl.equals(action, "help"))
            {
                AdminUtils.help(context, "templates", "#entry");
                return;
            }
            if (StringImpl.equals(action, "ok"))
            {
                // A failed ok falls through to the redisplay at the end, as does any unrecognised
                // action, so the user sees the messages together with the values entered.
                if (verifyTemplateEntry(context))
                {
                    updateTemplateEntry(context);
                    displayTemplates(context);
                    return;
                }
            }
            else if (StringImpl.equals(action, "cancel"))
            {
                // Cancel returns to the list without storing anything.
                displayTemplates(context);
                return;
            }
            displayTemplateEntry(context);
         
            return;
      }

       [JavaFlags(28), JavaThrownExceptions("2;java/io/IOException;javax/servlet/ServletException;")]
       public static bool verifyTemplateEntry(AdminContext context)
      {
          // old holds the template's current values, mapped from the templates form data by
          // getTemplateEntry. Any field that fails validation is restored from it, so the form
          // keeps a usable value.
          java.util.Hashtable old = getTemplateEntry(context, AdminUtils.getFormData(context, "templates"));
            // Errors are cleared first, so only this request's problems decide the result.
            context.error_message.setLength(0);
          java.util.Hashtable data = context.data;
          System.String s;
          System.String key = "";
            // When present, key is the entry's original name. Otherwise it stays empty, which
            // never equals a trimmed non-empty name, so a new entry always gets the duplicate
            // check.
            System.Object param = context.request.getParameter("key");
            if (param != null)
            {
                key = (System.String) param;
                data.put("key", key);
            }
            param = context.request.getParameter("name");
            if (param == null)
            {
                context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_required", "Name"));
                param = old.get("name");
                if (param != null)
                    data.put("name", param);
            }
            else
            {
                // The trimmed name is accepted when it equals key (the entry kept its name) or
                // when no other entry has it. Otherwise the duplicate error carries the
                // HTML-escaped name. Example: editing key common and submitting common passes,
                // while renaming it to a name already in the list fails.
                s = StringImpl.trim((System.String) param);
                if (StringImpl.length(s) == 0)
                {
                    context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_required", "Name"));
                    param = old.get("name");
                    if (param != null)
                        data.put("name", param);
                }
                else if (StringImpl.equals(key, s))
                    data.put("name", s);
                else if (AdminUtils.getFormEntry(context, "templates", s) != null)
                {
                    context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.already_exists", "Access Log Template", htmlEncode(s)));
                    param = old.get("name");
                    if (param != null)
                        data.put("name", param);
                }
                else
                    data.put("name", s);
            }
            param = context.request.getParameter("template");
            if (param == null)
            {
                context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_required", "Template"));
                param = old.get("template");
                if (param != null)
                    data.put("template", param);
            }
            else
            {
                // The blank test uses the trimmed text, but the untrimmed text is what gets
                // stored; updateTemplateEntry trims it when saving.
                s = StringImpl.trim((System.String) param);
                if (StringImpl.length(s) == 0)
                {
                    context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_required", "Template"));
                    param = old.get("template");
                    if (param != null)
                        data.put("template", param);
                }
                else
                    data.put("template", param);
            }
            if (context.error_message.length() > 0)
                return false;
            return true;
         
      }

       [JavaFlags(28), JavaThrownExceptions("2;java/io/IOException;javax/servlet/ServletException;")]
       public static void  updateTemplateEntry(AdminContext context)
      {
          // Expects name and template to be set in context.data, as a passing verifyTemplateEntry
          // leaves them.
          java.util.Hashtable data = context.data;
          object okey = data.get("key");
          System.String name = (System.String) data.get("name");
          System.String template = StringImpl.trim((System.String) data.get("template"));
          data = AdminUtils.getSessionData(context, "templates");
          // Removing the old key before putting the new name makes a rename replace the entry: key
          // a with name b leaves only b. When key equals name, the same entry is simply
          // overwritten.
          if (okey != null)
              data.remove(okey);
          data.put(name, template);

            AdminUtils.putSessionData(context, "templates", data);
         
            return;
      }

       [JavaFlags(28)]
       public static void  parseTemplateEntry(AdminContext context)
      {
          java.util.Hashtable data = context.data;
          // getTemplateEntry fills context.data in place, so its return value is not needed here.
          getTemplateEntry(context, data);

            return;
      }

       [JavaFlags(28)]
       public static java.util.Hashtable getTemplateEntry(AdminContext context, java.util.Hashtable ht)
      {
            // A table without key is returned unchanged. With one, name is set to the key and
            // template is copied from entry, both in the same table. Example: key common with
            // entry abc gives name common and template abc.
            System.Object value = ht.get("key");
            if (value == null)
                return ht;
            System.String key = (System.String) value;
            ht.put("key", key);
            ht.put("name", key);
            System.String template = (System.String) ht.get("entry");
            ht.put("template", template);
            return ht;
         
      }

       /// <summary>
       /// Same escaping as the other admin forms. It is used both for field values and for the name
       /// placed inside the duplicate-name error.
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
   }
}
