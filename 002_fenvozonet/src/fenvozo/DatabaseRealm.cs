using System;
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
            if (!isValid(_username, _password))
                return false;
            System.String token;
            int acl_id;
            int num_acls = DString.dcount(_acls, ',');
            for (int i = 0; i < num_acls; i++) {
                token = StringImpl.trim(DString.extract(_acls, ',', i));
                acl_id = checkACL(token, _username);
                if (acl_id != - 1) {
                    return (canAccess(acl_id, _method));
                }
            }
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
                    return ((canAccess(acl_id, _method) ? true : false));
                }
            }
            return (false);
        }
        
        [JavaFlags(17)]
        public sealed override java.security.Principal getPrincipal(System.String username) {
            return new PrincipalImpl(username);
        }
        
        public DatabaseRealm() {
            connection = null;
        }
    }
}
