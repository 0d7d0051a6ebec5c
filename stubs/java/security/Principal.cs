// Stand-in for J#'s java.security.Principal: an authenticated user, as returned by Realm.getPrincipal.
namespace java.security
{
    public interface Principal
    {
        /// <summary>The name of the principal (the user name).</summary>
        string getName();
    }
}
