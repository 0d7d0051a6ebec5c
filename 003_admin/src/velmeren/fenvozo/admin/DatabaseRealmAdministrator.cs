/*
 * Keeps the realm's users, computers, groups, access rights and ACLs in database tables, using one
 * JDBC connection that init opens and destroy closes. load turns a form name into a two-column
 * query and returns the result from select as a name-to-value table. save hands the edited table
 * to the generic save, which compares it with the stored rows and calls that form's delete, insert
 * and update methods. Text goes into SQL literals through escapeSql, while numeric IDs are
 * appended as read by earlier queries. Each statement runs on its own, so an exception halts a
 * save partway, with the earlier writes already sent.
 */
using System;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using velmeren.lang;

namespace velmeren.fenvozo.admin
{
    public sealed partial class DatabaseRealmAdministrator : RealmAdministrator
    {
        /// <summary>
        /// Set by init and cleared by destroy; every query helper uses it, so nothing here works
        /// before init or after destroy.
        /// </summary>
        [JavaFlags(4)]
        public java.sql.Connection connection;
        [JavaFlags(17)]
        [JavaThrownExceptions((byte[]) null, false, "1;java/lang/Exception;")]
        public sealed override java.util.Hashtable load(string _form)
        {
            // Form names are matched exactly and case-sensitively; anything other than these five
            // throws.
            if (StringImpl.equals(_form, "users"))
            {
                return this.loadUsers();
            }
            if (StringImpl.equals(_form, "computers"))
            {
                return this.loadComputers();
            }
            if (StringImpl.equals(_form, "groups"))
            {
                return this.loadGroups();
            }
            if (StringImpl.equals(_form, "rights"))
            {
                return this.loadRights();
            }
            if (StringImpl.equals(_form, "acls"))
            {
                return this.loadACLs();
            }
            throw new java.lang.Exception(AdminServlet.local_strings.getLocalString("err.invalid_form_name", _form));
        }

        [JavaThrownExceptions((byte[]) null, false, "1;java/lang/Exception;")]
        [JavaFlags(17)]
        public sealed override void save(string _form, java.util.Hashtable _ht)
        {
            // Same five names as load; the table passed in is the whole wanted state of the form,
            // not a list of changes.
            if (StringImpl.equals(_form, "users"))
            {
                this.saveUsers(_ht);
            }
            else
            {
                if (StringImpl.equals(_form, "computers"))
                {
                    this.saveComputers(_ht);
                }
                else
                {
                    if (StringImpl.equals(_form, "groups"))
                    {
                        this.saveGroups(_ht);
                    }
                    else
                    {
                        if (StringImpl.equals(_form, "rights"))
                        {
                            this.saveRights(_ht);
                        }
                        else
                        {
                            if (StringImpl.equals(_form, "acls"))
                            {
                                this.saveACLs(_ht);
                            }
                            else
                            {
                                throw new java.lang.Exception(AdminServlet.local_strings.getLocalString("err.invalid_form_name", _form));
                            }
                        }
                    }
                }
            }
        }

        [JavaFlags(18)]
        [JavaThrownExceptions((byte[]) null, false, "1;java/lang/Exception;")]
        private void insertACL(string _key, string _entry)
        {
            // The key has the form "type.name" and is split at the first dot: "user.alice" gives
            // type "user" and name "alice", and the name may itself contain dots. A key without a
            // dot makes substring throw.
            int dot = StringImpl.indexOf(_key, '.');
            string type = StringImpl.substring(_key, 0, dot);
            string name = StringImpl.substring(_key, dot + 1);
            java.lang.StringBuffer stringBuffer = new java.lang.StringBuffer("SELECT ID FROM Types WHERE Type = '");
            stringBuffer.append(escapeSql(type));
            stringBuffer.append("'");
            // The type must exist in Types before any row is written, so an unknown type fails
            // with nothing inserted.
            string typeId = this.getID(stringBuffer.ToString());
            if (typeId == null)
            {
                throw new java.lang.Exception(AdminServlet.local_strings.getLocalString("err.was_not_found", "Type", type));
            }
            stringBuffer.setLength(0);
            string entityId;
            string entityLabel;
            // The type picks the table that holds the entity: Groups, Users, or Computers for the
            // three address types. This check ignores case, while the Types lookup above uses the
            // text as given.
            if (StringImpl.equalsIgnoreCase(type, "group"))
            {
                stringBuffer.append("SELECT ID FROM Groups WHERE Groupname = '");
                stringBuffer.append(escapeSql(name));
                stringBuffer.append("'");
                entityLabel = "Group";
                entityId = this.getID(stringBuffer.ToString());
            }
            else
            {
                if (StringImpl.equalsIgnoreCase(type, "user"))
                {
                    stringBuffer.append("SELECT ID FROM Users WHERE Username = '");
                    stringBuffer.append(escapeSql(name));
                    stringBuffer.append("'");
                    entityLabel = "User";
                    entityId = this.getID(stringBuffer.ToString());
                }
                else
                {
                    if (StringImpl.equalsIgnoreCase(type, "hostname") || StringImpl.equalsIgnoreCase(type, "ip_address") || StringImpl.equalsIgnoreCase(type, "ip_range"))
                    {
                        stringBuffer.append("SELECT ID FROM Computers WHERE Computer = '");
                        stringBuffer.append(escapeSql(name));
                        stringBuffer.append("'");
                        entityLabel = "Computer";
                        entityId = this.getID(stringBuffer.ToString());
                    }
                    else
                    {
                        throw new java.lang.Exception(AdminServlet.local_strings.getLocalString("err.is_not_valid", "Type", type));
                    }
                }
            }
            if (entityId == null)
            {
                throw new java.lang.Exception(AdminServlet.local_strings.getLocalString("err.was_not_found", entityLabel, name));
            }
            stringBuffer.setLength(0);
            // The new ACL row ties the type to the entity; its ID is not read back from the
            // insert.
            stringBuffer.append("INSERT INTO ACL (Type_ID, Entity_ID) VALUES (");
            stringBuffer.append(typeId);
            stringBuffer.append(", ");
            stringBuffer.append(entityId);
            stringBuffer.append(")");
            this.executeUpdate(stringBuffer.ToString());
            stringBuffer.setLength(0);
            // The ACL's ID is found instead through Select_ACL by the full key, so that view must
            // show the row just inserted as "type.name".
            stringBuffer.append("SELECT ID FROM Select_ACL WHERE ACL = '");
            stringBuffer.append(escapeSql(_key));
            stringBuffer.append("'");
            string aclId = this.getID(stringBuffer.ToString());
            if (aclId == null)
            {
                throw new java.lang.Exception(AdminServlet.local_strings.getLocalString("err.was_not_found", "Access Control List", _key));
            }
            string right;
            string rightId;
            int i;
            // Each comma-separated right is trimmed and looked up, so an entry "read, write" adds
            // two ACLRights rows. A right missing from AccessRights throws after the ACL row and
            // any earlier rights have been written.
            int count = DString.dcount(_entry, ',');
            for (i = 0; i < count; i++)
            {
                right = StringImpl.trim(DString.extract(_entry, ',', i));
                stringBuffer.setLength(0);
                stringBuffer.append("SELECT ID FROM AccessRights WHERE Access_Right = '");
                stringBuffer.append(escapeSql(right));
                stringBuffer.append("'");
                rightId = this.getID(stringBuffer.ToString());
                if (rightId == null)
                {
                    throw new java.lang.Exception(AdminServlet.local_strings.getLocalString("err.was_not_found", "Access Right", right));
                }
                stringBuffer.setLength(0);
                stringBuffer.append("INSERT INTO ACLRights (ACL_ID, AccessRight_ID) VALUES (");
                stringBuffer.append(aclId);
                stringBuffer.append(", ");
                stringBuffer.append(rightId);
                stringBuffer.append(")");
                this.executeUpdate(stringBuffer.ToString());
            }
        }

        [JavaThrownExceptions((byte[]) null, false, "1;java/lang/Exception;")]
        [JavaFlags(18)]
        private void updateACL(string _id, string _entry)
        {
            // The rights of the ACL are replaced outright: all are deleted, then the entry's list
            // is inserted again.
            java.lang.StringBuffer stringBuffer = new java.lang.StringBuffer("DELETE FROM ACLRights WHERE ACL_ID = ");
            stringBuffer.append(_id);
            this.executeUpdate(stringBuffer.ToString());
            stringBuffer.setLength(0);
            string right;
            string rightId;
            int i;
            int count = DString.dcount(_entry, ',');
            for (i = 0; i < count; i++)
            {
                right = StringImpl.trim(DString.extract(_entry, ',', i));
                stringBuffer.append("SELECT ID FROM AccessRights WHERE Access_Right = '");
                stringBuffer.append(escapeSql(right));
                stringBuffer.append("'");
                rightId = this.getID(stringBuffer.ToString());
                if (rightId == null)
                {
                    throw new java.lang.Exception(AdminServlet.local_strings.getLocalString("err.was_not_found", "Access Right", right));
                }
                stringBuffer.setLength(0);
                stringBuffer.append("INSERT INTO ACLRights (ACL_ID, AccessRight_ID) VALUES (");
                stringBuffer.append(_id);
                stringBuffer.append(", ");
                stringBuffer.append(rightId);
                stringBuffer.append(")");
                this.executeUpdate(stringBuffer.ToString());
                // The buffer must be emptied at the end of each pass, since the next pass appends
                // its SELECT to whatever is left in it.
                stringBuffer.setLength(0);
            }
        }

        [JavaFlags(18)]
        [JavaThrownExceptions((byte[]) null, false, "1;java/sql/SQLException;")]
        private void deleteACL(string _id)
        {
            // The rights go before the ACL row, so no ACLRights row is left pointing at a removed
            // ACL.
            java.lang.StringBuffer stringBuffer = new java.lang.StringBuffer("DELETE FROM ACLRights WHERE ACL_ID = ");
            stringBuffer.append(_id);
            this.executeUpdate(stringBuffer.ToString());
            stringBuffer.setLength(0);
            stringBuffer.append("DELETE FROM ACL WHERE ID = ");
            stringBuffer.append(_id);
            this.executeUpdate(stringBuffer.ToString());
        }

        [JavaThrownExceptions((byte[]) null, false, "1;java/lang/Exception;")]
        [JavaFlags(18)]
        private void insertGroup(string _key, string _entry)
        {
            // Inserts the group, then reads its ID back by name to link the members listed in the
            // entry, such as "alice, bob".
            java.lang.StringBuffer stringBuffer = new java.lang.StringBuffer("INSERT INTO Groups (Groupname) VALUES ('");
            stringBuffer.append(escapeSql(_key));
            stringBuffer.append("')");
            this.executeUpdate(stringBuffer.ToString());
            stringBuffer.setLength(0);
            stringBuffer.append("SELECT ID FROM Groups WHERE Groupname = '");
            stringBuffer.append(escapeSql(_key));
            stringBuffer.append("'");
            string groupId = this.getID(stringBuffer.ToString());
            if (groupId == null)
            {
                throw new java.lang.Exception(AdminServlet.local_strings.getLocalString("err.was_not_found", "Group", _key));
            }
            stringBuffer.setLength(0);
            string username;
            string userId;
            int i;
            int count = DString.dcount(_entry, ',');
            for (i = 0; i < count; i++)
            {
                username = StringImpl.trim(DString.extract(_entry, ',', i));
                stringBuffer.append("SELECT ID FROM Users WHERE Username = '");
                stringBuffer.append(escapeSql(username));
                stringBuffer.append("'");
                userId = this.getID(stringBuffer.ToString());
                // An unknown user throws after the group row and any earlier members have been
                // stored.
                if (userId == null)
                {
                    throw new java.lang.Exception(AdminServlet.local_strings.getLocalString("err.was_not_found", "User", username));
                }
                stringBuffer.setLength(0);
                stringBuffer.append("INSERT INTO GroupMembers (Group_ID, User_ID) VALUES (");
                stringBuffer.append(groupId);
                stringBuffer.append(", ");
                stringBuffer.append(userId);
                stringBuffer.append(")");
                this.executeUpdate(stringBuffer.ToString());
                stringBuffer.setLength(0);
            }
        }

        [JavaFlags(18)]
        [JavaThrownExceptions((byte[]) null, false, "1;java/lang/Exception;")]
        private void updateGroup(string _id, string _entry)
        {
            // Membership is replaced: all member rows go, then the listed users are added back.
            java.lang.StringBuffer stringBuffer = new java.lang.StringBuffer("DELETE FROM GroupMembers WHERE Group_ID =");
            stringBuffer.append(_id);
            this.executeUpdate(stringBuffer.ToString());
            stringBuffer.setLength(0);
            string username;
            string userId;
            int i;
            int count = DString.dcount(_entry, ',');
            for (i = 0; i < count; i++)
            {
                username = StringImpl.trim(DString.extract(_entry, ',', i));
                stringBuffer.append("SELECT ID FROM Users WHERE Username = '");
                stringBuffer.append(escapeSql(username));
                stringBuffer.append("'");
                userId = this.getID(stringBuffer.ToString());
                if (userId == null)
                {
                    throw new java.lang.Exception(AdminServlet.local_strings.getLocalString("err.was_not_found", "User", username));
                }
                stringBuffer.setLength(0);
                stringBuffer.append("INSERT INTO GroupMembers (Group_ID, User_ID) VALUES (");
                stringBuffer.append(_id);
                stringBuffer.append(", ");
                stringBuffer.append(userId);
                stringBuffer.append(")");
                this.executeUpdate(stringBuffer.ToString());
                stringBuffer.setLength(0);
            }
        }

        [JavaThrownExceptions((byte[]) null, false, "1;java/sql/SQLException;")]
        [JavaFlags(18)]
        private void deleteGroup(string _id)
        {
            // Members are removed first, then the group row.
            java.lang.StringBuffer stringBuffer = new java.lang.StringBuffer("DELETE FROM GroupMembers WHERE Group_ID = ");
            stringBuffer.append(_id);
            this.executeUpdate(stringBuffer.ToString());
            stringBuffer.setLength(0);
            stringBuffer.append("DELETE FROM Groups WHERE ID = ");
            stringBuffer.append(_id);
            this.executeUpdate(stringBuffer.ToString());
        }

        [JavaThrownExceptions((byte[]) null, false, "1;java/sql/SQLException;")]
        [JavaFlags(18)]
        private void insertRight(string _key)
        {
            // Rights carry only their name, so no entry is needed here.
            java.lang.StringBuffer stringBuffer = new java.lang.StringBuffer("INSERT INTO AccessRights (Access_Right) VALUES ('");
            stringBuffer.append(escapeSql(_key));
            stringBuffer.append("')");
            this.executeUpdate(stringBuffer.ToString());
        }

        [JavaThrownExceptions((byte[]) null, false, "1;java/sql/SQLException;")]
        [JavaFlags(18)]
        private void deleteRight(string _id)
        {
            java.lang.StringBuffer stringBuffer = new java.lang.StringBuffer("DELETE FROM AccessRights WHERE ID = ");
            stringBuffer.append(_id);
            this.executeUpdate(stringBuffer.ToString());
        }

        [JavaThrownExceptions((byte[]) null, false, "1;java/sql/SQLException;")]
        [JavaFlags(18)]
        private void insertUser(string _key, string _entry)
        {
            // The key is the username and the entry is the password, written as given.
            java.lang.StringBuffer stringBuffer = new java.lang.StringBuffer("INSERT INTO Users (Username, Password) VALUES ('");
            stringBuffer.append(escapeSql(_key));
            stringBuffer.append("', '");
            stringBuffer.append(escapeSql(_entry));
            stringBuffer.append("')");
            this.executeUpdate(stringBuffer.ToString());
        }

        [JavaFlags(18)]
        [JavaThrownExceptions((byte[]) null, false, "1;java/sql/SQLException;")]
        private void updateUser(string _id, string _entry)
        {
            // Only the password changes, since users are matched by name and a changed name
            // arrives as a delete plus an insert.
            java.lang.StringBuffer stringBuffer = new java.lang.StringBuffer("UPDATE Users SET Password = '");
            stringBuffer.append(escapeSql(_entry));
            stringBuffer.append("' WHERE ID = ");
            stringBuffer.append(_id);
            this.executeUpdate(stringBuffer.ToString());
        }

        [JavaThrownExceptions((byte[]) null, false, "1;java/sql/SQLException;")]
        [JavaFlags(18)]
        private void deleteUser(string _id)
        {
            java.lang.StringBuffer stringBuffer = new java.lang.StringBuffer("DELETE FROM Users WHERE ID = ");
            stringBuffer.append(_id);
            this.executeUpdate(stringBuffer.ToString());
        }

        [JavaThrownExceptions((byte[]) null, false, "1;java/lang/Exception;")]
        [JavaFlags(18)]
        private void insertComputer(string _key, string _entry)
        {
            // For computers the entry is the type name, which must exist in Types; the key is the
            // computer's name or address.
            java.lang.StringBuffer stringBuffer = new java.lang.StringBuffer("SELECT ID FROM Types WHERE Type = '");
            stringBuffer.append(escapeSql(_entry));
            stringBuffer.append("'");
            string typeId = this.getID(stringBuffer.ToString());
            if (typeId == null)
            {
                throw new java.lang.Exception(AdminServlet.local_strings.getLocalString("err.was_not_found", "Type", _entry));
            }
            stringBuffer.setLength(0);
            stringBuffer.append("INSERT INTO Computers (Computer, Type_ID) VALUES ('");
            stringBuffer.append(escapeSql(_key));
            stringBuffer.append("', ");
            stringBuffer.append(typeId);
            stringBuffer.append(")");
            this.executeUpdate(stringBuffer.ToString());
        }

        [JavaFlags(18)]
        [JavaThrownExceptions((byte[]) null, false, "1;java/lang/Exception;")]
        private void updateComputer(string _id, string _entry)
        {
            java.lang.StringBuffer stringBuffer = new java.lang.StringBuffer("SELECT ID FROM Types WHERE Type = '");
            stringBuffer.append(escapeSql(_entry));
            stringBuffer.append("'");
            string typeId = this.getID(stringBuffer.ToString());
            if (typeId == null)
            {
                throw new java.lang.Exception(AdminServlet.local_strings.getLocalString("err.was_not_found", "Type", _entry));
            }
            stringBuffer.setLength(0);
            // Only the type of an existing computer changes.
            stringBuffer.append("UPDATE Computers SET Type_ID = ");
            stringBuffer.append(typeId);
            stringBuffer.append(" WHERE ID = ");
            stringBuffer.append(_id);
            this.executeUpdate(stringBuffer.ToString());
        }

        [JavaThrownExceptions((byte[]) null, false, "1;java/sql/SQLException;")]
        [JavaFlags(18)]
        private void deleteComputer(string _id)
        {
            java.lang.StringBuffer stringBuffer = new java.lang.StringBuffer("DELETE FROM Computers WHERE ID = ");
            stringBuffer.append(_id);
            this.executeUpdate(stringBuffer.ToString());
        }

        private static string escapeSql(string _value)
        {
            // Doubles each single quote so that the value stays inside its SQL string literal:
            // O'Neil becomes O''Neil. Null is returned as null.
            return _value == null ? null : _value.Replace("'", "''");
        }

        public DatabaseRealmAdministrator() : base()
        {
            // Null until init connects.
            this.connection = null;
        }

        /// <summary>Opens the connection with the realm's parameters: driver, url, user, password (as DatabaseRealm).</summary>
        [JavaFlags(17)]
        [JavaThrownExceptions((byte[]) null, false, "1;java/lang/Exception;")]
        public sealed override void init(java.util.Hashtable _init_parameters)
        {
            base.init(_init_parameters);
            this.connection = DatabaseRealm.connect(_init_parameters);
        }

        [JavaFlags(17)]
        public override void destroy()
        {
            // The lock and the null check let destroy run more than once: the first call closes
            // and clears the connection, and later calls return at once. Close errors are ignored.
            lock (this)
            {
                if (this.connection == null)
                {
                    return;
                }
                try
                {
                    this.connection.close();
                }
                catch (java.sql.SQLException)
                {
                }
                this.connection = null;
            }
        }

        /// <summary>The rows of a two-column query as column 1 = column 2; rows of one key are joined with commas.</summary>
        [JavaThrownExceptions((byte[]) null, false, "1;java/sql/SQLException;")]
        private java.util.Hashtable select(string _sql)
        {
            // For example, rows (admins, alice), (admins, bob) and (guests, NULL) give admins =
            // "alice,bob" and guests = "".
            java.util.Hashtable ht = new java.util.Hashtable();
            java.sql.Statement statement = connection.createStatement();
            try
            {
                java.sql.ResultSet resultSet = statement.executeQuery(_sql);
                while (resultSet.next())
                {
                    string key = resultSet.getString(1);
                    string value = resultSet.getString(2);
                    // A NULL second column becomes "", which is how a group with no members or an
                    // ACL with no rights still appears in the table.
                    if (value == null)
                    {
                        value = "";
                    }
                    string old = (string) ht.get(key);
                    // An empty earlier value is replaced rather than joined, so no leading comma
                    // appears.
                    if (old != null && StringImpl.length(old) > 0)
                    {
                        value = old + "," + value;
                    }
                    ht.put(key, value);
                }
                return ht;
            }
            finally
            {
                // Closing the statement in finally also releases its result set, whether or not
                // the loop throws.
                statement.close();
            }
        }

        private java.util.Hashtable loadUsers()
        {
            return this.select("SELECT Username, Password FROM Users");
        }

        private java.util.Hashtable loadComputers()
        {
            // The inner join leaves out any computer whose Type_ID matches no row in Types.
            return this.select("SELECT Computers.Computer, Types.Type FROM Computers JOIN Types ON Types.ID = Computers.Type_ID");
        }

        private java.util.Hashtable loadGroups()
        {
            // The left joins keep groups without members, and the ORDER BY sorts each group's
            // member list by name. save compares an edited entry with this joined text, so the
            // same members listed in another order count as changed.
            return this.select("SELECT Groups.Groupname, Users.Username FROM Groups LEFT JOIN GroupMembers ON GroupMembers.Group_ID = Groups.ID LEFT JOIN Users ON Users.ID = GroupMembers.User_ID ORDER BY Groups.Groupname, Users.Username");
        }

        private java.util.Hashtable loadRights()
        {
            // The constant second column gives every right the value "", since rights carry no
            // data.
            return this.select("SELECT Access_Right, '' FROM AccessRights");
        }

        private java.util.Hashtable loadACLs()
        {
            // The rights within each ACL come in ID order, which is the text that save compares
            // against.
            return this.select("SELECT Select_ACL.ACL, AccessRights.Access_Right FROM Select_ACL LEFT JOIN ACLRights ON ACLRights.ACL_ID = Select_ACL.ID LEFT JOIN AccessRights ON AccessRights.ID = ACLRights.AccessRight_ID ORDER BY Select_ACL.ACL, AccessRights.ID");
        }

        /// <summary>Removes the ACLs (and their rights) of one user, group or computer.</summary>
        [JavaThrownExceptions((byte[]) null, false, "1;java/sql/SQLException;")]
        private void deleteACLs(string _types, string _id)
        {
            // _types is a ready SQL list of quoted type names, such as "'user'", and is inserted
            // as given. ACL rows are matched by both the entity ID and the types, because the same
            // Entity_ID value can belong to a user, a group or a computer.
            java.lang.StringBuffer stringBuffer = new java.lang.StringBuffer("DELETE FROM ACLRights WHERE ACL_ID IN (SELECT ACL.ID FROM ACL JOIN Types ON Types.ID = ACL.Type_ID WHERE Types.Type IN (");
            stringBuffer.append(_types);
            stringBuffer.append(") AND ACL.Entity_ID = ");
            stringBuffer.append(_id);
            stringBuffer.append(")");
            this.executeUpdate(stringBuffer.ToString());
            stringBuffer.setLength(0);
            // The rights are removed before the ACL rows they point at.
            stringBuffer.append("DELETE FROM ACL WHERE Entity_ID = ");
            stringBuffer.append(_id);
            stringBuffer.append(" AND Type_ID IN (SELECT ID FROM Types WHERE Type IN (");
            stringBuffer.append(_types);
            stringBuffer.append("))");
            this.executeUpdate(stringBuffer.ToString());
        }

        private void saveUsers(java.util.Hashtable _ht)
        {
            // A removed user is first taken out of every group and every user ACL, then its row is
            // deleted. Password changes are found by comparing with loadUsers.
            this.save(_ht, "SELECT Username, ID FROM Users", this.loadUsers(), false, id =>
            {
                this.executeUpdate("DELETE FROM GroupMembers WHERE User_ID = " + id);
                this.deleteACLs("'user'", id);
                this.deleteUser(id);
            }, this.insertUser, this.updateUser);
        }

        private void saveComputers(java.util.Hashtable _ht)
        {
            // Computer type names are compared ignoring case, so a change of letter case alone is
            // no update. A removed computer loses its ACLs of all three address types.
            this.save(_ht, "SELECT Computer, ID FROM Computers", this.loadComputers(), true, id =>
            {
                this.deleteACLs("'hostname', 'ip_address', 'ip_range'", id);
                this.deleteComputer(id);
            }, this.insertComputer, this.updateComputer);
        }

        private void saveGroups(java.util.Hashtable _ht)
        {
            // A removed group loses its group ACLs before its row is deleted.
            this.save(_ht, "SELECT Groupname, ID FROM Groups", this.loadGroups(), false, id =>
            {
                this.deleteACLs("'group'", id);
                this.deleteGroup(id);
            }, this.insertGroup, this.updateGroup);
        }

        private void saveRights(java.util.Hashtable _ht)
        {
            // With no old table there are never updates, which is why the update delegate can be
            // null. A removed right is first detached from every ACL.
            this.save(_ht, "SELECT Access_Right, ID FROM AccessRights", null, false, id =>
            {
                this.executeUpdate("DELETE FROM ACLRights WHERE AccessRight_ID = " + id);
                this.deleteRight(id);
            }, (key, entry) => this.insertRight(key), null);
        }

        private void saveACLs(java.util.Hashtable _ht)
        {
            // Select_ACL supplies each ACL key with its ID, and the ACL methods do the rest.
            this.save(_ht, "SELECT ACL, ID FROM Select_ACL", this.loadACLs(), false, this.deleteACL, this.insertACL, this.updateACL);
        }

        /// <summary>Writes _ht over the rows that the query _ids lists (name, ID): deletes the rows _ht has not, inserts
        /// its new entries and updates those that differ from _old (none when _old is null).</summary>
        [JavaThrownExceptions((byte[]) null, false, "1;java/lang/Exception;")]
        private void save(java.util.Hashtable _ht, string _ids, java.util.Hashtable _old, bool _ignore_case, System.Action<string> _delete, System.Action<string, string> _insert, System.Action<string, string> _update)
        {
            // IDs are read once, before any change. Names are matched exactly, including case, in
            // both passes.
            java.util.Hashtable ids = this.select(_ids);
            java.util.Enumeration enumeration = ids.keys();
            // First pass: each stored name missing from _ht is deleted before anything is
            // inserted, so a renamed entry becomes a delete of the old name and an insert of the
            // new one.
            while (enumeration.hasMoreElements())
            {
                string key = (string) enumeration.nextElement();
                if (_ht.get(key) == null)
                {
                    _delete((string) ids.get(key));
                }
            }
            enumeration = _ht.keys();
            while (enumeration.hasMoreElements())
            {
                string key = (string) enumeration.nextElement();
                string entry = (string) _ht.get(key);
                // Second pass: names without an ID are inserted; for the rest, an update runs only
                // when _old is given and its value differs. Example: _ht {alice: pw2}, ids {alice:
                // 1, bob: 2} and _old {alice: pw1, bob: x} delete ID 2 and update ID 1 with pw2.
                if (ids.get(key) == null)
                {
                    _insert(key, entry);
                }
                else if (_old != null && !(_ignore_case ? StringImpl.equalsIgnoreCase(entry, (string) _old.get(key)) : StringImpl.equals(entry, _old.get(key))))
                {
                    _update((string) ids.get(key), entry);
                }
            }
        }

        [JavaThrownExceptions((byte[]) null, false, "1;java/lang/Exception;")]
        private string getID(string _sql)
        {
            java.sql.Statement statement = connection.createStatement();
            try
            {
                java.sql.ResultSet resultSet = statement.executeQuery(_sql);
                // Returns column 1 of the first row, or null when there is no row; any further
                // rows are ignored.
                return resultSet.next() ? resultSet.getString(1) : null;
            }
            finally
            {
                statement.close();
            }
        }

        [JavaThrownExceptions((byte[]) null, false, "1;java/lang/Exception;")]
        private void executeUpdate(string _sql)
        {
            // Each update gets its own statement, which is closed even when the update throws.
            java.sql.Statement statement = connection.createStatement();
            try
            {
                statement.executeUpdate(_sql);
            }
            finally
            {
                statement.close();
            }
        }
    }
}
