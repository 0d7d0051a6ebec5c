/*
 * Decides user and computer access from database tables over one JDBC connection, which init opens
 * from the driver, url, user and password parameters. authenticateUser first checks the password
 * in Users and then walks the comma-separated ACL list. The first entry that matches the caller
 * and has a row in Select_ACL decides the result, through canAccess looking up that ACL's rights.
 * authenticateComputer does the same walk with hostname, ip_address and ip_range entries and no
 * password step. The query helpers are synchronized on the realm, so they take turns on the shared
 * connection, and destroy closes it under the same monitor.
 */
using System;
using System.Runtime.CompilerServices;
using velmeren.lang;
using java.lang;
using java.security;
using java.sql;
using java.util;
using velmeren.sql;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
namespace velmeren.fenvozo {
    /// <summary>
    /// This is a database realm class used for enforcing authentication and authorization
    /// rules. It extracts acl information, user, group, and computer, from a database.
    /// </summary>
    /// 
    /// <see cref="Realm">
    /// </see>
    public sealed partial class DatabaseRealm : Realm {
        
        private java.sql.Connection connection;
        
        [JavaFlags(17)]
        [JavaThrownExceptions("1;java/lang/Exception;")]
        public sealed override bool authenticateUser(System.String _acls, System.String _username, System.String _password, System.String _method) {
            // A wrong password or unknown username fails here, before any ACL is looked at.
            if (!isValid(_username, _password))
                return false;
            System.String token;
            int acl_id;
            int num_acls = DString.dcount(_acls, ',');
            // Entries are counted and taken with DString.dcount and DString.extract using ',' as
            // the delimiter, and each one is trimmed.
            for (int i = 0; i < num_acls; i++) {
                token = StringImpl.trim(DString.extract(_acls, ',', i));
                acl_id = checkACL(token, _username);
                // The first matching entry decides: for "user.ann, group.staff", if user.ann maps
                // to an ACL granting only GET, a POST is refused without trying group.staff.
                if (acl_id != - 1) {
                    return (canAccess(acl_id, _method));
                }
            }
            // No matching entry, including an empty list, denies access.
            return (false);
        }
        
        [JavaFlags(17)]
        [JavaThrownExceptions("1;java/lang/Exception;")]
        public sealed override bool authenticateComputer(System.String _acls, System.String _hostname, System.String _ip_address, System.String _method) {
            System.String token;
            int acl_id;
            int num_acls = DString.dcount(_acls, ',');
            for (int i = 0; i < num_acls; i++) {
                token = StringImpl.trim(DString.extract(_acls, ',', i));
                acl_id = checkACL(token, _hostname, _ip_address);
                if (acl_id != - 1) {
                    return (canAccess(acl_id, _method));
                }
            }
            return (false);
        }
        
        [JavaFlags(17)]
        public sealed override java.security.Principal getPrincipal(System.String username) {
            // Builds a principal from the name alone, without checking that the user exists.
            return new PrincipalImpl(username);
        }
        
        [JavaFlags(17)]
        [JavaThrownExceptions("1;java/lang/Exception;")]
        public sealed override void init(Hashtable _init_parameters) {
            base.init(_init_parameters);
            connection = connect(_init_parameters);
        }
        
        /// <summary>A connection to the database the parameters driver, url, user and password name; DatabaseRealmAdministrator uses it too.</summary>
        [JavaThrownExceptions("1;java/lang/Exception;")]
        internal static java.sql.Connection connect(Hashtable _parameters) {
            Properties info = new Properties();
            // user and password are added to the connection properties only when they are given.
            System.String user = getParameter(_parameters, "user", null);
            if (user != null)
                info.put("user", user);
            System.String password = getParameter(_parameters, "password", null);
            if (password != null)
                info.put("password", password);
            // Loads the driver class by name before asking DriverManager for a connection, the
            // usual JDBC way for a driver to register itself.
            Class.forName(getParameter(_parameters, "driver", null));
            return DriverManager.getConnection(getParameter(_parameters, "url", null), info);
        }
        
        [JavaFlags(17)]
        public override void destroy() {
            // lock(this) is the same monitor the Synchronized helpers use, so closing waits for a
            // running query; close errors are ignored, and a second call returns early.
            lock (this) {
                if (connection == null)
                    return;
                try  {
                    connection.close();
                }
                catch (SQLException) {
                }
                connection = null;
            }
        }
        
        [JavaFlags(26)]
        private static System.String getParameter(Hashtable _parameters, System.String _name, System.String _default) {
            // Parameter values are String arrays of which only the first element is used; a
            // missing name yields _default.
            object value = _parameters.get(_name);
            if (value == null)
                return _default;
            return ((System.String[]) value)[0];
        }
        
        [JavaFlags(18)]
        [JavaThrownExceptions("1;java/sql/SQLException;")]
        [MethodImpl(MethodImplOptions.Synchronized)]
        private bool isValid(System.String _username, System.String _password) {
            Statement statement = connection.createStatement();
            try  {
                // The username is embedded after escapeSql; no row means the user is unknown and
                // the check fails.
                ResultSet resultSet = statement.executeQuery("SELECT Password FROM Users WHERE Username = '" + escapeSql(_username) + "'");
                if (!resultSet.next())
                    return false;
                // The supplied password is compared with the stored column by exact string
                // equality.
                return StringImpl.equals(_password, resultSet.getString(1));
            }
            finally {
                statement.close();
            }
        }
        
        [JavaFlags(18)]
        [JavaThrownExceptions("1;java/lang/Exception;")]
        [MethodImpl(MethodImplOptions.Synchronized)]
        private int checkACL(System.String _acl, System.String _username) {
            int dot = StringImpl.indexOf(_acl, '.');
            if (dot == - 1)
                return - 1;
            System.String type = StringImpl.substring(_acl, 0, dot);
            System.String name = StringImpl.substring(_acl, dot + 1);
            // User entry types and names are compared case-sensitively, unlike in the computer
            // variant.
            if (StringImpl.equals(type, "group")) {
                if (!checkGroup(name, _username))
                    return - 1;
            }
            else if (StringImpl.equals(type, "user")) {
                if (!StringImpl.equals(name, _username))
                    return - 1;
            }
            else {
                return - 1;
            }
            // The whole entry, prefix included, is the key looked up in Select_ACL.
            return getACL(_acl);
        }
        
        [JavaFlags(18)]
        [JavaThrownExceptions("1;java/lang/Exception;")]
        [MethodImpl(MethodImplOptions.Synchronized)]
        private int checkACL(System.String _acl, System.String _hostname, System.String _ip_address) {
            int dot = StringImpl.indexOf(_acl, '.');
            if (dot == - 1)
                return - 1;
            System.String type = StringImpl.substring(_acl, 0, dot);
            System.String name = StringImpl.substring(_acl, dot + 1);
            // Type and name comparisons here ignore case.
            if (StringImpl.equalsIgnoreCase(type, "hostname")) {
                if (!StringImpl.equalsIgnoreCase(name, _hostname))
                    return - 1;
            }
            else if (StringImpl.equalsIgnoreCase(type, "ip_address")) {
                if (!StringImpl.equalsIgnoreCase(name, _ip_address))
                    return - 1;
            }
            else if (StringImpl.equalsIgnoreCase(type, "ip_range")) {
                // Range matching is left to Realm.checkRange.
                if (!Realm.checkRange(name, _ip_address))
                    return - 1;
            }
            else {
                return - 1;
            }
            return getACL(_acl);
        }
        
        [JavaFlags(18)]
        [JavaThrownExceptions("1;java/sql/SQLException;")]
        [MethodImpl(MethodImplOptions.Synchronized)]
        private int getACL(System.String _acl) {
            Statement statement = connection.createStatement();
            try  {
                // Returns the ID of the first matching Select_ACL row, or -1 when there is none.
                ResultSet resultSet = statement.executeQuery("SELECT ID FROM Select_ACL WHERE ACL = '" + escapeSql(_acl) + "'");
                if (!resultSet.next())
                    return - 1;
                return resultSet.getInt(1);
            }
            finally {
                statement.close();
            }
        }
        
        [JavaFlags(18)]
        [JavaThrownExceptions("1;java/sql/SQLException;")]
        [MethodImpl(MethodImplOptions.Synchronized)]
        private bool canAccess(int _acl_id, System.String _method) {
            Statement statement = connection.createStatement();
            try  {
                // The ACL id is an int, so it is concatenated directly; the join yields every
                // right linked to that ACL.
                ResultSet resultSet = statement.executeQuery("SELECT AccessRights.Access_Right FROM ACLRights, AccessRights WHERE ACLRights.ACL_ID = " + _acl_id + " AND ACLRights.AccessRight_ID = AccessRights.ID");
                while (resultSet.next()) {
                    System.String right = StringImpl.trim(resultSet.getString(1));
                    // "*" grants any method; otherwise trimmed rights are compared ignoring case,
                    // so a stored "get" matches "GET".
                    if (StringImpl.equals(right, "*") || StringImpl.equalsIgnoreCase(right, _method))
                        return true;
                }
                return false;
            }
            finally {
                statement.close();
            }
        }
        
        [JavaFlags(17)]
        [JavaThrownExceptions("1;java/lang/Exception;")]
        [MethodImpl(MethodImplOptions.Synchronized)]
        public sealed override bool checkGroup(System.String _groupname, System.String _username) {
            Statement statement = connection.createStatement();
            try  {
                // A row comes back only when the group exists and the user is listed among its
                // members.
                ResultSet resultSet = statement.executeQuery("SELECT Users.ID FROM Users, Groups, GroupMembers WHERE Groups.Groupname = '" + escapeSql(_groupname) + "' AND GroupMembers.Group_ID = Groups.ID AND GroupMembers.User_ID = Users.ID AND Users.Username = '" + escapeSql(_username) + "'");
                return resultSet.next();
            }
            finally {
                statement.close();
            }
        }
        
        private static System.String escapeSql(System.String _value) {
            // Doubles each single quote, so O'Brien becomes O''Brien; null stays null, and C#
            // string concatenation then puts an empty string into the query.
            return _value == null ? null : _value.Replace("'", "''");
        }
        
        /// <summary>
        /// connection stays null until init; destroy checks for that.
        /// </summary>
        public DatabaseRealm() {
            connection = null;
        }
    }
}
