using System;
using com.ms.vjsharp.cor;
namespace velmeren.fenvozo
{
	/// <summary>
	/// The authenticated user of a request, as the realms hand it to Request.getUserPrincipal().
	/// </summary>
	[JavaInterfaces("1;java/security/Principal;")]
	public sealed class PrincipalImpl : java.security.Principal
	{
		private String name;

		public PrincipalImpl(String _name)
		{
			name = _name;
		}

		public String getName()
		{
			return name;
		}

		/// <summary>
		/// Equality is by name only, against any Principal, so same-named principals compare equal
		/// and two null names are equal.
		/// </summary>
		public override bool Equals(Object obj)
		{
			return obj is java.security.Principal && String.Equals(name, ((java.security.Principal) obj).getName());
		}

		public override int GetHashCode()
		{
			return name == null ? 0 : name.GetHashCode();
		}

		public override String ToString()
		{
			return name;
		}
	}
}
