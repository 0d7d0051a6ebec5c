// Stand-in for J#'s java.security.Principal: an authenticated user, as returned by Realm.getPrincipal.
namespace java.security
{
    public interface Principal
    {
        /// <summary>The name of the principal (the user name).</summary>
        string getName();

        /// <summary>As Java: principals are equal when they name the same entity.</summary>
        bool Equals(object another);

        int GetHashCode();

        string ToString();
    }
}
