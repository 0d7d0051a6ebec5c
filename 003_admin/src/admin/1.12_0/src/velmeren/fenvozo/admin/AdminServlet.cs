namespace velmeren.fenvozo.admin
{
using velmeren.io;
using velmeren.lang;
using velmeren.fenvozo.realm;
using velmeren.fenvozo.filter;
using velmeren.fenvozo.pojo;
using velmeren.fenvozo.proxy.connection.pool;
using velmeren.fenvozo.cache;
using velmeren.fenvozo.servlet;
using velmeren.fenvozo.request;
using velmeren.fenvozo.response;
using velmeren.fenvozo.util;
using java.util;

using javax.servlet;
using javax.servlet.http;
using com.ms.vjsharp.lang;
using com.ms.vjsharp.util;

public sealed class AdminServlet : HttpServlet
{
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    public sealed override void  destroy() 
		{
			try {
				admin_shutdown = true;
				AdminMonitor.destroy();
				AdminUtils.destroyAdminRealms();
			}
			finally {
				base.destroy();
			}
		}
    
    public static readonly LocalStrings local_strings = null;

	private const string DEFAULT_TEMP_DIR = "./temp";
	private const string DEFAULT_ARCHIVES_DIR = "./archives";
	private const string DEFAULT_TEMPLATES_DIR = "./admin";

    // variables
    public static bool admin_shutdown = false;
    public static string monitor_template = null;
    public static string[][] servers = null;
    public static Hashtable admin_realms = null;
    public static string tempdir = null;
    public static string archivesdir = null;
    public static string templatesdir = null;
}
}
