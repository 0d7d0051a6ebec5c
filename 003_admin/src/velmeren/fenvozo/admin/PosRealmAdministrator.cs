using com.ms.vjsharp.cor;
namespace velmeren.fenvozo.admin
{
	
	/// <summary> POS-based realm administrator.
	/// 
	/// Loads and saves the realm administration forms in POS object
	/// stores.
	/// </summary>
	public sealed class PosRealmAdministrator:RealmAdministrator
	{
		/// <summary>
		/// A relative path, so getAbsolutePath resolves it against the working directory.
		/// </summary>
		private const string BASEDIR = "./databases";
		private string acls_object_store;
		private string users_object_store;
		private string groups_object_store;
		private string computers_object_store;
		private string rights_object_store;
		
		/// <summary> Initializes any resources required by this realm administrator for
		/// later loading and saving of the access forms.
		/// 
		/// </summary>
		/// <param name="_parameters">the initialization parameters in a <code>Dictionary</code>
		/// as defined in the access setup definition protocol:<br>
		/// <code>"acls_capacity"</code> - (optional) the max number of entries in the "acls" object store;
		/// default is 1024<br>
		/// <code>"acls_store"</code> - the path and filename to "acls" object store;
		/// default is "./databases/acls.store"<p>
		/// 
		/// <code>"groups_capacity"</code> - (optional) the max number of entries in the "groups" object store;
		/// default is 1024<br>
		/// <code>"groups_store"</code> - the path and filename to "groups" object store;
		/// default is "./databases/groups.store"<p>
		/// 
		/// <code>"computers_capacity"</code> - (optional) the max number of entries in the "computers" object store;
		/// default is 1024<br>
		/// <code>"computers_store"</code> - the path and filename to "computers" object store;
		/// default is "./databases/computers.store"<p>
		/// 
		/// <code>"rights_capacity"</code> - (optional) the max number of entries in the
		/// "rights" object store;
		/// default is 16<br>
		/// <code>"rights_store"</code> - the path and filename to "rights" object store;
		/// default is "./databases/rights.store"<p>
		/// 
		/// <code>"users_capacity"</code> - (optional) the max number of entries in the
		/// "users" object store;
		/// default is 1024<br>
		/// <code>"users_store"</code> - the path and filename to "users" object store;
		/// default is "./databases/users.store"
		/// </param>
		[JavaThrownExceptions("1;java/lang/Exception;")]
		[JavaFlags(0x11)]
		public sealed override void  init(java.util.Hashtable _parameters)
		{
			base.init(_parameters);
			
			long capacity;
			System.Object[] values;
			// Parameter values are String arrays and only the first element is used.
			values = (System.Object[]) _parameters.get("acls_store");
			if (values == null)
				acls_object_store = Utils.concatPaths(BASEDIR, "/acls.store");
			else
				acls_object_store = ((System.String[]) values)[0];
			acls_object_store = Utils.getAbsolutePath(acls_object_store);
			// Capacity is only read when a store is created. An existing store keeps its size, and
			// a later change to acls_capacity has no effect.
			if (!velmeren.xpos.ObjectStore.exists(acls_object_store))
			{
				values = (System.Object[]) _parameters.get("acls_capacity");
				if (values == null)
					capacity = 1024;
				else
				{
					// A non-numeric value throws NumberFormatException, and "0" or a negative
					// value is rejected below. The same rules apply to every store.
					capacity = java.lang.Long.parseLong(((System.String[]) values)[0]);
					if (capacity < 1)
						throw new java.lang.IllegalArgumentException("acls_capacity must be at least 1: " + capacity);
				}
				// Stores are created one after another, so if a later one fails, the stores
				// created before it remain on disk.
				velmeren.xpos.ObjectStore.create(acls_object_store, capacity, - 1, - 1, - 1, 16, 16, false);
			}
			
			values = (System.Object[]) _parameters.get("groups_store");
			if (values == null)
				groups_object_store = Utils.concatPaths(BASEDIR, "/groups.store");
			else
				groups_object_store = ((System.String[]) values)[0];
			groups_object_store = Utils.getAbsolutePath(groups_object_store);
			if (!velmeren.xpos.ObjectStore.exists(groups_object_store))
			{
				values = (System.Object[]) _parameters.get("groups_capacity");
				if (values == null)
					capacity = 1024;
				else
				{
					capacity = java.lang.Long.parseLong(((System.String[]) values)[0]);
					if (capacity < 1)
						throw new java.lang.IllegalArgumentException("groups_capacity must be at least 1: " + capacity);
				}
				velmeren.xpos.ObjectStore.create(groups_object_store, capacity, - 1, - 1, - 1, 16, 16, false);
			}
			
			values = (System.Object[]) _parameters.get("computers_store");
			if (values == null)
				computers_object_store = Utils.concatPaths(BASEDIR, "/computers.store");
			else
				computers_object_store = ((System.String[]) values)[0];
			computers_object_store = Utils.getAbsolutePath(computers_object_store);
			if (!velmeren.xpos.ObjectStore.exists(computers_object_store))
			{
				values = (System.Object[]) _parameters.get("computers_capacity");
				if (values == null)
					capacity = 1024;
				else
				{
					capacity = java.lang.Long.parseLong(((System.String[]) values)[0]);
					if (capacity < 1)
						throw new java.lang.IllegalArgumentException("computers_capacity must be at least 1: " + capacity);
				}
				velmeren.xpos.ObjectStore.create(computers_object_store, capacity, - 1, - 1, - 1, 32, 16, false);
			}
			
			values = (System.Object[]) _parameters.get("rights_store");
			if (values == null)
				rights_object_store = Utils.concatPaths(BASEDIR, "/rights.store");
			else
				rights_object_store = ((System.String[]) values)[0];
			rights_object_store = Utils.getAbsolutePath(rights_object_store);
			if (!velmeren.xpos.ObjectStore.exists(rights_object_store))
			{
				values = (System.Object[]) _parameters.get("rights_capacity");
				if (values == null)
					capacity = 16;
				else
				{
					capacity = java.lang.Long.parseLong(((System.String[]) values)[0]);
					if (capacity < 1)
						throw new java.lang.IllegalArgumentException("rights_capacity must be at least 1: " + capacity);
				}
				velmeren.xpos.ObjectStore.create(rights_object_store, capacity, - 1, - 1, - 1, 8, 1, false);
			}
			
			values = (System.Object[]) _parameters.get("users_store");
			if (values == null)
				users_object_store = Utils.concatPaths(BASEDIR, "/users.store");
			else
				users_object_store = ((System.String[]) values)[0];
			users_object_store = Utils.getAbsolutePath(users_object_store);
			if (!velmeren.xpos.ObjectStore.exists(users_object_store))
			{
				values = (System.Object[]) _parameters.get("users_capacity");
				if (values == null)
					capacity = 1024;
				else
				{
					capacity = java.lang.Long.parseLong(((System.String[]) values)[0]);
					if (capacity < 1)
						throw new java.lang.IllegalArgumentException("users_capacity must be at least 1: " + capacity);
				}
				velmeren.xpos.ObjectStore.create(users_object_store, capacity, - 1, - 1, - 1, 16, 16, false);
			}
		}

		/// <summary>
		/// Each call opens the store, copies every entry into a new Hashtable and closes the store,
		/// even on failure. The entries come back in no particular order.
		/// </summary>
		[JavaFlags(0x11)]
		[JavaThrownExceptions("1;java/lang/Exception;")]
		public sealed override java.util.Hashtable load(string _form)
		{
			string filename = getFilename(_form);
			
			velmeren.xpos.ObjectStoreReference reference = velmeren.xpos.ObjectStore.open(filename, false);
			try
			{
				java.util.Hashtable dictionary = new java.util.Hashtable();
				// any objects associated with the form
				System.Object _key, _value;

				velmeren.pos.ObjectStoreEnumeration enumeration = reference.keys();
				while (enumeration.hasMoreElements())
				{
					_key = enumeration.nextElement();
					_value = reference.get(_key);
					dictionary.put(_key, _value);
				}
				return dictionary;
			}
			finally
			{
				reference.close();
			}
		}

		[JavaThrownExceptions("1;java/lang/Exception;")]
		[JavaFlags(0x11)]
		public sealed override void  save(string _form, java.util.Hashtable _ht)
		{
			string filename = getFilename(_form);
			
			velmeren.xpos.ObjectStoreReference reference = velmeren.xpos.ObjectStore.open(filename, false);
			try
			{
				// Saving replaces the whole form, so entries missing from _ht are removed from the
				// store.
				reference.clear();
				System.Object _key, _value;
				java.util.Enumeration enumeration = _ht.keys();
				while (enumeration.hasMoreElements())
				{
					_key = enumeration.nextElement();
					_value = _ht.get(_key);
					reference.put(_key, _value);
				}
			}
			finally
			{
				reference.close();
			}
		}
		[JavaThrownExceptions("1;java/lang/Exception;")]
		[JavaFlags(0x12)]
		private System.String getFilename(System.String _form)
		{
			// Form names must match exactly, including case. The paths are only set after init has
			// run.
			if (com.ms.vjsharp.lang.StringImpl.equals(_form, "users"))
				return users_object_store;
			else if (com.ms.vjsharp.lang.StringImpl.equals(_form, "computers"))
				return computers_object_store;
			else if (com.ms.vjsharp.lang.StringImpl.equals(_form, "groups"))
				return groups_object_store;
			else if (com.ms.vjsharp.lang.StringImpl.equals(_form, "rights"))
				return rights_object_store;
			else if (com.ms.vjsharp.lang.StringImpl.equals(_form, "acls"))
				return acls_object_store;
			// Any other name, such as "User", throws with the localized err.invalid_form_name
			// text.
			throw new java.lang.Exception(AdminServlet.local_strings.getLocalString("err.invalid_form_name", _form));
		}
	}
}
