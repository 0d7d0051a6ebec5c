using System;
using System.Text;
using java.io;
using java.util;
using velmeren.lang;

namespace velmeren.fenvozo.admin
{

/**
* ACLs management handler class.
*/
public sealed class AdminACLs
{
    /// <summary>
    /// Each export or import line holds type, name and access right, in that order.
    /// </summary>
    private const int FIELD_COUNT = 3;
    
    private const int TYPE_LENGTH = 15;
    // the name may be a computer (AdminComputers.COMPUTER_LENGTH): 15 cut IP ranges short in fixed-length exports
    private const int NAME_LENGTH = 128;
    private const int ACCESS_RIGHT_LENGTH = 15;
    
    /*
    * displayACLs
    * Builds and displays the access control lists form.
    * @param context the admin context
    */
    public static void  displayACLs(AdminContext context)
    {
        context.setForm("acls");
        
        AdminUtils.displayList(context);
    }
    
    /*
    * doACLs
    * Performs the action indicated by the active form.
    * @param context the admin context
    */
    public static void  doACLs(AdminContext context)
    {
        // determine active form
        context.setForm("acls");
        
        // perform list form actions
        if (AdminUtils.doListAction(context))
            return ;
        
        // branch into the action
        if (context.action.Equals("add"))
        {
            // add a new record
            
            // the data is transferred between the forms through the
            // AdminContext from the access control list to its entry form
            // with the added record data cleared
            displayACLEntry(context);
        }
        else if (context.action.Equals("edit"))
        {
            // edit an entry
            
            //verify the selection
            if (AdminUtils.doEdit(context))
            {
                // setup the entry data
                parseACLEntry(context);
                // the data is transferred between the forms through the
                // AdminContext from the access control list to its entry form
                // with the selected record data loaded
                displayACLEntry(context);
            }
        }
        else if (context.action.Equals("change"))
        {
            // change realms
            
            // record the realm change
            AdminUtils.changeRealm(context);
            // display the list
            AdminUtils.displayList(context);
        }
        else
            // display the form (default 'ok' action)
            AdminUtils.displayList(context);
    }
    
    /**
    * displayACLEntry
    * Displays details of an access control list and provides
    * a method of deletion
    * @param context the admin context
    */
    public static void  displayACLEntry(AdminContext context)
    {
        // set the active form
        context.setForm("acl_entry");
        
        // setup the access control list data
        Hashtable data = context.data;
        
        // make output item
        String item = AdminUtils.getTemplate(context.template);
        
        // replace error message
        item = DString.replace(item, "%error_message%", String.Concat(context.error_message));
        
        // setup access control list
        Object obj = data.get("access_list");
        // A missing access_list becomes empty. No option value is empty, because each is prefixed
        // or dot-joined, so nothing is SELECTED.
        if (obj == null)
            obj = "";
        String access_list = (String) obj;
        
        // setup access control list options
        
        //  setup access control lists
        AdminContext local_context = new AdminContext(context.request, context.response);
        local_context.setForm("groups");
        Hashtable session_data = AdminUtils.getSessionData(local_context);
        String[] groups = new String[session_data.size()];
        // item_buffer keeps the fixed `<option value = "` prefix. item_length marks its end, so
        // each option truncates back to the prefix after it is stored.
        StringBuilder item_buffer = new StringBuilder("<option value = \"");
        int item_length = item_buffer.Length;
        Enumeration keys = session_data.keys();
        while (keys.hasMoreElements())
        {
            // setup item
            String key = "group." + (String) keys.nextElement();
            // The option value is the prefixed key, such as "group.staff", which is the same form
            // stored as access_list.
            String text = key;
            // Only the label is clipped to 50 characters; the value keeps the full key, so
            // matching and saving still use it. Clipping happens before encoding, so no entity is
            // cut in half.
            if (text.Length > 50)
                text = text.Substring(0, 50);
            
            // append ID parameter
            item_buffer.Append(htmlEncode(key));
            
            // append select parameter
            if (key.Equals(access_list))
                item_buffer.Append("\" SELECTED>");
            else
                item_buffer.Append("\">");
            
            // append label
            item_buffer.Append(htmlEncode(text));
            
            groups = AdminUtils.insert(groups, item_buffer.ToString());
            item_buffer.Length = item_length;
        }
        
        //  aggregate all the ACL options
        StringBuilder access_lists = new StringBuilder();
        foreach (String group in groups)
        {
            access_lists.Append(group);
            access_lists.Append('\n');
        }
        
        // setup users
        local_context = new AdminContext(context.request, context.response);
        local_context.setForm("users");
        session_data = AdminUtils.getSessionData(local_context);
        String[] users = new String[session_data.size()];
        keys = session_data.keys();
        while (keys.hasMoreElements())
        {
            // setup item
            String key = "user." + (String) keys.nextElement();
            String text = key;
            if (text.Length > 50)
                text = text.Substring(0, 50);
            
            // append ID parameter
            item_buffer.Append(htmlEncode(key));
            
            // append select parameter
            if (key.Equals(access_list))
                item_buffer.Append("\" SELECTED>");
            else
                item_buffer.Append("\">");
            
            // append label
            item_buffer.Append(htmlEncode(text));
            
            users = AdminUtils.insert(users, item_buffer.ToString());
            item_buffer.Length = item_length;
        }
        
        // aggregate users
        foreach (String user in users)
        {
            access_lists.Append(user);
            access_lists.Append('\n');
        }
        
        // setup computers
        local_context = new AdminContext(context.request, context.response);
        local_context.setForm("computers");
        session_data = AdminUtils.getSessionData(local_context);
        String[] computers = new String[session_data.size()];
        keys = session_data.keys();
        while (keys.hasMoreElements())
        {
            // setup item
            String key = (String) keys.nextElement();
            // A computer option is built as the stored value, a dot, then the computer key.
            key = (String) session_data.get(key) + '.' + key;
            String text = key;
            if (text.Length > 50)
                text = text.Substring(0, 50);
            
            // append ID parameter
            item_buffer.Append(htmlEncode(key));
            
            // append select parameter
            if (key.Equals(access_list))
                item_buffer.Append("\" SELECTED>");
            else
                item_buffer.Append("\">");
            
            // append label
            item_buffer.Append(htmlEncode(text));
            
            computers = AdminUtils.insert(computers, item_buffer.ToString());
            item_buffer.Length = item_length;
        }
        
        // aggregate computers
        foreach (String computer in computers)
        {
            access_lists.Append(computer);
            access_lists.Append('\n');
        }
        
        // replace the access control list options
        item = DString.replace(item, "%access_lists%", access_lists.ToString());
        
        // setup access rights
        obj = data.get("access_rights");
        if (obj == null)
            obj = "";
        String access_rights = (String) obj;
        
        // setup access right options
        local_context = new AdminContext(context.request, context.response);
        local_context.setForm("rights");
        session_data = AdminUtils.getSessionData(local_context);
        String[] rights = new String[session_data.size()];
        keys = session_data.keys();
        while (keys.hasMoreElements())
        {
            // setup item
            String key = (String) keys.nextElement();
            String text = key;
            if (text.Length > 50)
                text = text.Substring(0, 50);
            
            // append ID parameter
            item_buffer.Append(htmlEncode(key));
            
            // append select parameter
            int index = DString.find(access_rights, ',', key);
            if (index == - 1)
                item_buffer.Append("\">");
            else
                item_buffer.Append("\" SELECTED>");
            
            // append label
            item_buffer.Append(htmlEncode(text));
            
            rights = AdminUtils.insert(rights, item_buffer.ToString());
            item_buffer.Length = item_length;
        }
        
        // aggregate all the access right options
        access_lists.Length = 0;
        foreach (String right in rights)
        {
            access_lists.Append(right);
            access_lists.Append('\n');
        }
        
        // replace the access rights options
        item = DString.replace(item, "%access_rights%", access_lists.ToString());
        
        // setup the hidden data for update
        obj = data.get("key");
        if (obj == null)
            obj = "";
        // The key goes into a hidden field, and is encoded so that a quote in it cannot end the
        // attribute.
        item = DString.replace(item, "%key%", htmlEncode((String) obj));
        
        // send item
        AdminUtils.sendItem(context, item);
    }
    
    /// <summary>
    /// Escapes the characters that could end an attribute value or open markup. Null yields "".
    /// </summary>
    private static String htmlEncode(String s)
    {
        if (s == null)
            return "";
        StringBuilder sb = new StringBuilder(s.Length);
        foreach (char c in s)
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
    
    /**
    * doACLEntry
    * Performs the action indicated by the active form.
    * @param context the admin context
    */
    public static void  doACLEntry(AdminContext context)
    {
        // identify the active form
        context.setForm("acl_entry");
        
        // get the action for the active form
        String action = AdminUtils.getAction(context);
        // A request without an action is handled as "ok".
        if (action == null)
            action = "ok";
        
        // branch into the action
        if (action.Equals("help"))
        {
            // provide help for the active form
            AdminUtils.help(context, "acls", "#entry");
        }
        else if (action.Equals("ok"))
        {
            // verify the form data
            if (verifyACLEntry(context))
            {
                // update the access control list entry
                updateACLEntry(context);
                // display the access control lists
                displayACLs(context);
            }
            else
                // the verification failed, redisplay the form
                displayACLEntry(context);
        }
        else if (action.Equals("cancel"))
        {
            // display the access control lists
            displayACLs(context);
        }
        else
            // display the active form (default 'ok' action)
            displayACLEntry(context);
    }
    
    /*
    * verifyACLEntry
    * Performs validation of the active form data.
    * @param context the admin context
    * @return <code>true</code> if the data pass the form requirements,
    * otherwise <code>false</code>  
    */
    public static bool  verifyACLEntry(AdminContext context)
    {
        // get original ACL
        Hashtable entry = getACLEntry(context, AdminUtils.getFormData(context, "acls"));
        
        // clear the error message
        context.error_message.setLength(0);
        
        // access context data table
        Hashtable data = context.data;
        
        // verify access control list name
        String new_key = null;
        // key stays empty when the request carries none, which happens when adding a record.
        String key = "";
        Object obj = context.request.getParameter("key");
        if (obj != null)
        {
            key = (String) obj;
            data.put("key", key);
        }
        obj = context.request.getParameter("access_list");
        if (obj == null)
        {
            context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_required", "Access Control List"));
            // After an error, the previously stored name is restored so the form redisplays it.
            obj = entry.get("access_list");
            if (obj != null)
                data.put("access_list", obj);
        }
        else
        {
            String access_list = ((String) obj).Trim();
            if (access_list.Length == 0)
            {
                context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.is_required", "Access Control List"));
                obj = entry.get("access_list");
                if (obj != null)
                    data.put("access_list", obj);
            }
            else
                new_key = access_list;
        }
        if (new_key != null)
        {
            // An unchanged name skips the duplicate check, because the entry under it is the one
            // being edited.
            if (new_key.Equals(key))
                data.put("access_list", new_key);
            else if (AdminUtils.getFormEntry(context, "acls", new_key) != null)
            {
                context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.already_exists", "Access Control List", htmlEncode(new_key)));
                obj = entry.get("access_list");
                if (obj != null)
                    data.put("access_list", obj);
            }
            else
                data.put("access_list", new_key);
        }
        
        // verify access rights
        obj = context.request.getParameterValues("access_rights");
        // Selecting no rights stores an empty string, not null.
        if (obj == null)
            data.put("access_rights", "");
        else
        {
            String[] access_array = (String[]) obj;
            if ((access_array.Length) == 0)
                data.put("access_rights", "");
            else
            {
                String access_rights = AdminUtils.array_to_string(access_array);
                data.put("access_rights", access_rights);
            }
        }
        
        // if error, return false
        if (context.error_message.length() > 0)
            return false;

        // return true
        return true;
    }

    
    /*
    * updateACLEntry
    * Performs the change to the session data based on the form action.
    * @param context the admin context
    */
    public static void  updateACLEntry(AdminContext context)
    {
        // access context data
        Hashtable data = context.data;
        
        // access original entry info
        Object key = data.get("key");
        
        // access new entry info
        String access_list = (String) data.get("access_list");
        Object access_rights = data.get("access_rights");
        if (access_rights == null)
            access_rights = "";
        String access_rights_entry = (String) access_rights;

        // remove any previous entry
        Hashtable session_data = AdminUtils.getSessionData(context, "acls");
        // A null key means a new record. Removing before the put lets a rename drop the old name,
        // and an unchanged name is simply overwritten.
        if (key != null)
            session_data.remove(key);
        
        // insert new/changed entry
        session_data.put(access_list, access_rights_entry);
        AdminUtils.putSessionData(context, "acls", session_data);
    }
    
    /**
    * parseACLEntry
    * Sets up the entry data from the selected access control list.
    * @param context the admin context
    */
    public static void  parseACLEntry(AdminContext context)
    {
        // access context data
        Hashtable data = context.data;
        
        // get selected access control list
        data = getACLEntry(context, data);
    }
    
    /**
    * getACLEntry
    * Sets up the ACL entry fields from the key and the stored entry.
    * @param context the admin context
    * @param ht the entry data table
    */
    public static Hashtable getACLEntry(AdminContext context, Hashtable ht)
    {
        // make sure an ACL is there
        Object obj = ht.get("key");
        // Without a key the table is returned unchanged.
        if (obj == null)
            return ht;
        String keyEntry = (String) obj;
        ht.put("key", keyEntry);
        ht.put("acl", keyEntry);
        ht.put("access_list", keyEntry);
        
        // access access rigths from original data
        String access_rights_entry = (String) ht.get("entry");
        
        // reset the rights
        ht.put("access_rights", access_rights_entry);
        
        return ht;
    }
    
    /*
    * exportACLs
    * Exports ACLs session data to a flat file,
    * @param context the administration context
    * @param file_format the format of the data to be exported
    * @param headers flag to suggest whether to include headers
    * @return the number of data items exported
    */
    public static int exportACLs(AdminContext context, String file_format, bool headers)
    {
        // determine active form
        context.setForm("acls");
        
        // get the file export parameters
        String filedir = fenvozo.getWorkDirectory(
                Utils.concatPaths(AdminServlet.tempdir, "./exports")
            );
        
        // create the directory
        File f_filedir = new File(new File(filedir).getCanonicalPath());
        f_filedir.mkdirs();
        
        // setup the export file
        File file = new File(f_filedir, "acls.txt");
        
        // make the output writer
        PrintWriter outwriter = new PrintWriter(new OutputStreamWriter(new BufferedOutputStream(new FileOutputStream(file)), fenvozo.getFileEncoding()));
        
        // The try starts after the writer exists, so a failure opening the file leaves nothing to
        // close.
        try
        {
            // setup field length parameter
            int[] lengths = new int[FIELD_COUNT];
            lengths[0] = TYPE_LENGTH;
            lengths[1] = NAME_LENGTH;
            lengths[2] = ACCESS_RIGHT_LENGTH;
            
            // get values
            String[] values = new String[FIELD_COUNT];
            
            // print headers if specified
            if (headers)
            {
                // setup values
                values[0] = "Type";
                values[1] = "Name";
                values[2] = "Access_Right";
                
                // make the output line
                String output = AdminRealms.buildLine(file_format, values, lengths);

                // make the output
                outwriter.println(output);
            }

            // print the entries
            Hashtable session_data = AdminUtils.getSessionData(context);
            Hashtable ht = new Hashtable();
            int count = 0;
            Enumeration keys = session_data.keys();
            while (keys.hasMoreElements())
            {
                String key = (String) keys.nextElement();
                ht.put("key", key);
                String value = (String) session_data.get(key);
                ht.put("entry", value);
                ht = getACLEntry(context, ht);
                String data = (String) ht.get("acl");
                // ACL names are "<type>.<name>", split at the first dot, so "group.staff" gives
                // "group" and "staff". Names without a dot are skipped and not counted.
                int index = data.IndexOf('.');
                if (index == - 1)
                    continue ;
                
                // setup values
                values[0] = data.Substring(0, index);
                values[1] = data.Substring(index + 1);
                String access_rights = (String) ht.get("access_rights");
                
                //for each access right, build export line
                int token_count = DString.dcount(access_rights, ',');
                for (int i = 0; i < token_count; i++)
                {
                    values[2] = DString.extract(access_rights, ',', i).Trim();
                
                    // make the output line
                    String output = AdminRealms.buildLine(file_format, values, lengths);

                    // make the output
                    outwriter.println(output);
                    ++count;
                }
                
                // clear the data hashtable
                ht.clear();
            }
            
            return count;
        }
        
        finally
        {
            // close the output writer
            outwriter.close();
        }
    }
    
    /**
    * importACL
    * Performs the change to the session data based on the form action.
    * @param context the admin context
    */
    public static bool  importACL(AdminContext context, String file_format, String line, bool overwrite)
    {
        // parse the input form data into the context table
        String[] field_names = new String[FIELD_COUNT];
        field_names[0] = "type";
        field_names[1] = "name";
        field_names[2] = "access_right";
        int[] field_lengths = new int[FIELD_COUNT];
        field_lengths[0] = TYPE_LENGTH;
        field_lengths[1] = NAME_LENGTH;
        field_lengths[2] = ACCESS_RIGHT_LENGTH;
        
        if (!AdminRealms.parseLine(context, file_format, line, field_names, field_lengths))
            return false;
        
        // get the entry type
        Object obj = context.data.get("type");
        if (obj == null)
        {
            context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.was_not_found", "type", line));
            return false;
        }
        String key = ((String) obj).Trim();
        if (key.Length == 0)
        {
            context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.was_not_found", "type", line));
            return false;
        }
        
        // get the entry name
        obj = context.data.get("name");
        if (obj == null)
        {
            context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.was_not_found", "name", line));
            return false;
        }
        String name = ((String) obj).Trim();
        if (name.Length == 0)
        {
            context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.was_not_found", "name", line));
            return false;
        }
        // Rebuilds the same "<type>.<name>" form that export splits apart.
        key = key + '.' + name;
        
        // get the entry value
        obj = context.data.get("access_right");
        if (obj == null)
        {
            context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.was_not_found", "access_right", line));
            return false;
        }
        String access_right = ((String) obj).Trim();
        if (access_right.Length == 0)
        {
            context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.was_not_found", "access_right", line));
            return false;
        }
        
        // perform some mode-based checks here
        if (AdminUtils.getFormEntry(context, "acls", key) != null && !overwrite)
        {
            context.error_message.append(AdminServlet.local_strings.getLocalString("html_err.already_exists", "acl", key));
            return false;
        }
        
        //  check if previous entry is in cache
        String last_key = (String) context.data.get("key");
        String last_value = (String) context.data.get("value");
        if (key.Equals(last_key))
            access_right = last_value + ',' + access_right;
        else
        {
            //  save the access_right if not part of a list
            if (last_key.Length > 0)
            {
                // updateACLEntry also reads "key", which still holds last_key here. It removes and
                // re-puts the same name, replacing the stored entry.
                context.data.put("access_list", last_key);
                context.data.put("access_rights", last_value);
                updateACLEntry(context);
            }
        }
        
        //  cache access_right
        context.data.put("key", key);
        context.data.put("value", access_right);
        return true;
    }
    
    /**
    * importLastACL
    * Performs the change to the session data based on the form action.
    * @param context the admin context
    */
    public static void  importLastACL(AdminContext context, String file_format)
    {
        //  check if previous entry is in cache
        Object obj = context.data.get("key");
        if (obj == null)
            return ;
        String key = ((String) obj).Trim();
        if (key.Length == 0)
            return ;
        context.data.put("access_list", key);
        context.data.put("access_rights", context.data.get("value"));
        updateACLEntry(context);
    }
}

} // namespace velmeren.fenvozo.admin
