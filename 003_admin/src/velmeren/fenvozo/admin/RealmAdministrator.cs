using com.ms.vjsharp.cor;
namespace velmeren.fenvozo.admin
{
	
    /// <summary> This abstract class defines a standard interface for handling realm
	/// administration actions.
	/// </summary>
	public abstract class RealmAdministrator
	{
		
        /// <summary> The <code>load(String)</code> method loads the objects
		/// associated with a given access form.
		/// 
		/// </summary>
		/// <param name="_form">the unique access form identifier as defined in the
		/// access setup definition protocol; some form identifiers may
		/// refer to non-existent access forms.
		/// </param>
		/// <returns> a <code>Hashtable</code> containing the objects associated
		/// with the access form.
		/// </returns>
		[JavaThrownExceptions("1;java/lang/Exception;")]
		public abstract java.util.Hashtable load(string _form);
		
        /// <summary> The <code>save(String, Hashtable)</code> method saves attributes
		/// given a form name.
		/// 
		/// </summary>
		/// <param name="_form">the unique access form identifier as defined in the
		/// access setup definition protocol; some form identifiers may
		/// refer to non-existent access forms.
		/// </param>
		/// <param name="_ht">a <code>Hashtable</code> containing the objects to be written
		/// out associated with the specified access form.
		/// </param>
		[JavaThrownExceptions("1;java/lang/Exception;")]
		public abstract void save(string _form, java.util.Hashtable _ht);
		
        /// <summary> The <code>init(Hashtable)</code> method is called by the server
		/// to allow initializing any realm administration resources before
		/// any access request is processed.<p>
		/// 
		/// <code>init_parameters</code> is available to subclasses via this
		/// method.
		/// 
		/// </summary>
		/// <param name="_init_parameters">additional realm initialization parameters in a <code>Hashtable</code>.
		/// </param>
		[JavaThrownExceptions("1;java/lang/Exception;")]
		public virtual void  init(java.util.Hashtable _init_parameters)
		{
			// Subclasses that override init should call this base method, or init_parameters stays
			// null, since nothing else here assigns it.
			init_parameters = _init_parameters;
		}
		
        /// <summary> The <code>destroy()</code> method cleans up any resources being
		/// used by this administration realm. The subclass administration realm can override
		/// this method to delete any resources that it is using.
		/// </summary>
		public virtual void  destroy()
		{
			// Do nothing, requester does not wish to complete resource-freeing.
		}
		
		/// <summary>
		/// Null until init runs; after that it holds the same Hashtable the caller passed in, not a
		/// copy.
		/// </summary>
		[JavaFlags(0x0)]
		public java.util.Hashtable init_parameters;
		/// <summary>
		/// A public virtual method of its own that shares a name with Object's protected
		/// MemberwiseClone; callers should expect CloneNotSupportedException, as its attribute
		/// declares.
		/// </summary>
		[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		[JavaFlags(0x408004)]
		public virtual object MemberwiseClone()
		{
			return com.ms.vjsharp.lang.ObjectImpl.clone(this);
		}
		
		/// <summary>
		/// The text comes from the runtime helper, not from the .NET default type name.
		/// </summary>
		[JavaFlags(0x408001)]
		public override string ToString()
		{
			return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
		}
	}
}
