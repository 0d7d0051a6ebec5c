/*
 * Keeps a shared cache of realm instances keyed by realm name, and maps request URIs to the realm
 * configured for them. loadRealm returns a cached instance, or builds one from the fenvozo.realms
 * entry for that name: a class name, optionally followed by '?' and a parameter string. The new
 * instance is created by reflection, given its parameters through init, then cached. unloadRealm
 * removes an instance and calls its destroy. findRealm and getRealm walk a URI up through its
 * parent paths until fenvozo.resources has an entry for it.
 */
using System;
using java.lang;
using java.util;
using java.net;
using javax.servlet;
using javax.servlet.http;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
namespace velmeren.fenvozo
{
	public sealed class RealmManager
	{
		[JavaFlags(12)]
		public static Hashtable realms;
		[JavaThrownExceptions("1;java/lang/Exception;")]
		[JavaFlags(25)]
		public static velmeren.fenvozo.Realm loadRealm(String name)
		{{
			System.Object obj;
			// Lookup, creation and caching all happen under one lock, so concurrent loadRealm
			// calls for a name create and init only one instance.
			lock(realms)
			{{
				Hashtable parameters;
				obj = realms.get(name);
				if (obj != null)
				{{
					return (velmeren.fenvozo.Realm) obj;
				}}
				obj = fenvozo.realms.get(name);
				if (obj == null)
				{{
					return null;
				}}
				// Example: the entry " a.B ?x=1" splits at '?' into the parameter text "x=1" and
				// the class name " a.B", which is trimmed to "a.B". Without '?', an empty
				// parameter table is used.
				String key = (String) obj;
				int i = com.ms.vjsharp.lang.StringImpl.indexOf(key, '?');
				if (i == (- 1))
				{{
					parameters = new Hashtable();
				}}
				else
				{{
					parameters = Utils.parseParameters(com.ms.vjsharp.lang.StringImpl.substring(key, i + 1));
					key = com.ms.vjsharp.lang.StringImpl.substring(key, 0, i);
				}}
				key = com.ms.vjsharp.lang.StringImpl.trim(key);
				Class realm_class = Class.forName(key);
				velmeren.fenvozo.Realm realm = (velmeren.fenvozo.Realm) realm_class.newInstance();
				realm.init(parameters);
				// The instance is cached only after init succeeds, so a failing init leaves the
				// name unloaded and the next call tries again.
				realms.put(name, realm);
				obj = realm;
			}}
			return (velmeren.fenvozo.Realm) obj;
		}}
		[JavaThrownExceptions("1;java/lang/Exception;")]
		[JavaFlags(25)]
		public static void unloadRealm(String name)
		{{
			System.Object obj;
			// A name that is not loaded is ignored. A loaded one is dropped from the cache before
			// destroy runs.
			obj = realms.remove(name);
			if (obj == null)
			{{
				return ;
			}}
			velmeren.fenvozo.Realm realm = (velmeren.fenvozo.Realm) obj;
			realm.destroy();
		}}
		[JavaFlags(25)]
		public static bool isRealmLoaded(String name)
		{{
			return realms.containsKey(name);
		}}
		[JavaFlags(28)]
		public static String findRealm(String uri)
		{{
			while (true)
			{{
				System.Object obj;
				obj = fenvozo.resources.get(uri);
				if (obj != null)
				{{
					return uri;
				}}
				if (com.ms.vjsharp.lang.StringImpl.endsWith(uri, "/"))
				{{
					uri = com.ms.vjsharp.lang.StringImpl.substring(uri, 0, com.ms.vjsharp.lang.StringImpl.length(uri) - 1);
				}}
				else
				{{
					int i = com.ms.vjsharp.lang.StringImpl.lastIndexOf(uri, '/');
					if (i == (- 1))
					{{
						return null;
					}}
					uri = com.ms.vjsharp.lang.StringImpl.substring(uri, 0, i + 1);
				}}
			}}
		}}
		[JavaFlags(28)]
		public static String getRealm(String uri)
		{{
			while (true)
			{{
				System.Object obj;
				obj = fenvozo.resources.get(uri);
				if (obj != null)
				{{
					return (String) obj;
				}}
				if (com.ms.vjsharp.lang.StringImpl.endsWith(uri, "/"))
				{{
					uri = com.ms.vjsharp.lang.StringImpl.substring(uri, 0, com.ms.vjsharp.lang.StringImpl.length(uri) - 1);
				}}
				else
				{{
					int i = com.ms.vjsharp.lang.StringImpl.lastIndexOf(uri, '/');
					if (i == (- 1))
					{{
						return null;
					}}
					uri = com.ms.vjsharp.lang.StringImpl.substring(uri, 0, i + 1);
				}}
			}}
		}}
		public RealmManager()
		{}
		[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		[JavaFlags(4227076)]
		public new System.Object MemberwiseClone()
		{{
			com.ms.vjsharp.lang.ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}}
		[JavaFlags(4227073)]
		public override String ToString()
		{{
			return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
		}}
	}
}
