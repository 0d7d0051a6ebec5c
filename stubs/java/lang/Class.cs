// Stand-in for J#'s java.lang.Class: a .NET Type seen as a Java class (forName over the loaded assemblies, newInstance, resources).
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace java.lang
{
    public sealed class Class
    {
        private static readonly ConcurrentDictionary<global::System.Type, Class> classes = new ConcurrentDictionary<global::System.Type, Class>();

        private readonly global::System.Type type;

        private Class(global::System.Type type)
        {
            this.type = type;
        }

        /// <summary>The one Class of a .NET type.</summary>
        public static Class FromType(global::System.Type type)
        {
            if (type == null)
                throw new NullPointerException();
            return classes.GetOrAdd(type, t => new Class(t));
        }

        /// <summary>
        /// The class of that full Java name ("velmeren.fenvozo.FileRealm", nested classes as "Outer$Inner"),
        /// looked up in the loaded assemblies and then in those the program references; runs its static initializer.
        /// </summary>
        public static Class forName(string className)
        {
            if (className == null)
                throw new NullPointerException();
            global::System.Type type = findType(className.Replace('$', '+'));
            if (type == null)
                throw new ClassNotFoundException(className);
            global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(type.TypeHandle);
            return FromType(type);
        }

        private static global::System.Type findType(string name)
        {
            foreach (Assembly assembly in global::System.AppDomain.CurrentDomain.GetAssemblies())
            {
                global::System.Type type = assembly.GetType(name, false);
                if (type != null)
                    return type;
            }
            Assembly entry = Assembly.GetEntryAssembly();
            if (entry == null)
                return null;
            foreach (AssemblyName reference in entry.GetReferencedAssemblies())
            {
                try
                {
                    global::System.Type type = Assembly.Load(reference).GetType(name, false);
                    if (type != null)
                        return type;
                }
                catch (global::System.IO.IOException)
                {
                }
                catch (global::System.BadImageFormatException)
                {
                }
            }
            return null;
        }

        /// <summary>A new object made by the public no-argument constructor; its exceptions come through unwrapped.</summary>
        public object newInstance()
        {
            if (type.IsAbstract || type.IsInterface || type.ContainsGenericParameters)
                throw new InstantiationException(javaName(type));
            if (type.IsValueType)
                return global::System.Activator.CreateInstance(type);
            ConstructorInfo constructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, global::System.Type.EmptyTypes, null);
            if (constructor == null)
                throw new InstantiationException(javaName(type));
            if (!constructor.IsPublic || !type.IsVisible)
                throw new IllegalAccessException(javaName(type));
            try
            {
                return constructor.Invoke(null);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        /// <summary>The Java name: namespace and type name, with '$' before nested class names.</summary>
        internal static string javaName(global::System.Type type) => (type.FullName ?? type.Name).Replace('+', '$');

        /// <summary>
        /// A resource of the class: "/a/b/c.properties" is absolute, "c.properties" is beside the class's namespace.
        /// Looked for among the assembly's embedded resources (by that path, or with '.' for '/'), then as a file
        /// under the program's directory. Null when there is none.
        /// </summary>
        public java.io.InputStream getResourceAsStream(string name)
        {
            if (name == null)
                throw new NullPointerException();
            string path;
            if (name.StartsWith("/", global::System.StringComparison.Ordinal))
                path = name.Substring(1);
            else if (string.IsNullOrEmpty(type.Namespace))
                path = name;
            else
                path = type.Namespace.Replace('.', '/') + "/" + name;

            Assembly assembly = type.Assembly;
            string dotted = path.Replace('/', '.');
            foreach (string resource in assembly.GetManifestResourceNames())
            {
                if (resource == path || resource == dotted || resource.EndsWith("." + dotted, global::System.StringComparison.Ordinal))
                    return new java.io.DotNetInputStream(assembly.GetManifestResourceStream(resource));
            }
            foreach (string directory in new[] { global::System.AppContext.BaseDirectory, Path.GetDirectoryName(assembly.Location) })
            {
                if (string.IsNullOrEmpty(directory))
                    continue;
                string file = Path.Combine(directory, path.Replace('/', Path.DirectorySeparatorChar));
                if (File.Exists(file))
                    return new java.io.DotNetInputStream(File.OpenRead(file));
            }
            return null;
        }
    }
}
