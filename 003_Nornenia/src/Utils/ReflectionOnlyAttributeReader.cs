/*
 * Reads custom attributes from an assembly by loading it reflection-only inside a separate
 * AppDomain, then rebuilds real attribute objects in the calling domain. The constructors create
 * the child domain, create RemoteAttributeFinder inside it through a proxy, and load the assembly
 * there. Queries then go through the proxy, which returns serializable AttributeArguments holding
 * constructor values and named field or property values. CreateInstance turns those back into
 * Attribute instances with Activator and reflection. Dispose unloads the child domain, so a reader
 * can only be queried between construction and disposal.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Nornenia.Utils
{
    /// <summary>
    /// Reads CustomAttributes from an assembly without loading the referenced
    /// assemblies into the AppDomain
    /// </summary>
    public class ReflectionOnlyAttributeReader : IDisposable
    {
        /// <summary>
        /// Child domain that holds the reflection-only assembly; assigned only after the load
        /// succeeded, and unloaded and cleared by Dispose.
        /// </summary>
        private AppDomain appDomain;
        /// <summary>
        /// Proxy to the finder living in the child domain; every query crosses the domain boundary
        /// through it.
        /// </summary>
        private RemoteAttributeFinder attributeFinder;

        public ReflectionOnlyAttributeReader(String assemblyFile)
        {
            var setup = new AppDomainSetup();
            var currentSetup = AppDomain.CurrentDomain.SetupInformation;
            // The child domain's base directory is the assembly's own folder, so dependencies are
            // probed next to it; the configuration file is taken from the current domain.
            setup.ApplicationBase = Path.GetDirectoryName(assemblyFile);
            setup.ConfigurationFile = currentSetup.ConfigurationFile;

            // Declared outside the try so the catch can unload a partly built domain before
            // rethrowing, which leaves this.appDomain unset on failure.
            AppDomain temp = null;
            try
            {
                temp = AppDomain.CreateDomain(assemblyFile, null, setup);
                var t = typeof(RemoteAttributeFinder);
                // RemoteAttributeFinder derives from MarshalByRefObject, so it is created inside
                // the child domain and the caller only receives a proxy to it.
                attributeFinder = temp.CreateInstanceAndUnwrap(t.Assembly.FullName, t.FullName) as RemoteAttributeFinder;
                // Loading by file path also records that file's folder as the base path used to
                // resolve dependencies.
                attributeFinder.LoadAssembly(assemblyFile);
            }
            catch (Exception ex)
            {
                AppDomain.Unload(temp);
                throw ex;
            }

            this.appDomain = temp;
        }

        /// <summary>
        /// Locates the assembly by name inside a directory instead of by full file path.
        /// </summary>
        public ReflectionOnlyAttributeReader(String directory, String assemblyName)
        {
            var setup = new AppDomainSetup();
            var currentSetup = AppDomain.CurrentDomain.SetupInformation;
            setup.ApplicationBase = directory;
            setup.ConfigurationFile = currentSetup.ConfigurationFile;
            // Probing path for the child domain: with directory "plugins" and a current private
            // bin path "lib" it becomes "plugins\lib"; with no current private bin path it is just
            // "plugins".
            setup.PrivateBinPath = String.IsNullOrEmpty(currentSetup.PrivateBinPath) ?
                                     directory :
                                     directory + "\\" + currentSetup.PrivateBinPath;

            AppDomain temp = null;
            try
            {
                temp = AppDomain.CreateDomain(assemblyName, null, setup);
                var t = typeof(RemoteAttributeFinder);
                attributeFinder = temp.CreateInstanceAndUnwrap(t.Assembly.FullName, t.FullName) as RemoteAttributeFinder;
                attributeFinder.LoadAssembly(assemblyName, directory);
            }
            catch (Exception ex)
            {
                AppDomain.Unload(temp);
                throw ex;
            }

            this.appDomain = temp;
        }

        // creates an instance and initiates it with the data.
        private Attribute CreateInstance(Type type, AttributeArguments args)
        {
            // Constructor values are passed in their recorded order and Activator picks the
            // matching constructor; each named argument is then applied to the public field or
            // property of that name, and names that are not found are skipped without error.
            var att = (Attribute)Activator.CreateInstance(type, args.ConstructorArguments);
            List<NamedArgument> namedArgs = args.NamedArguments;
            if (namedArgs != null)
            {
                if (namedArgs.Count > 0)
                {
                    foreach (NamedArgument arg in namedArgs)
                    {
                        if (arg.IsField)
                        {
                            FieldInfo field = type.GetField(arg.Name);
                            if (field != null)
                            {
                                field.SetValue(att, arg.Value);
                            }
                        }
                        else
                        {
                            PropertyInfo prop = type.GetProperty(arg.Name);
                            if (prop != null)
                            {
                                prop.SetValue(att, arg.Value);
                            }
                        }
                    }
                }
            }

            return att;
        }

        /// <summary>
        /// An empty className is rejected here because the internal lookup treats it as a request
        /// for assembly-level attributes, which the parameterless overload covers.
        /// </summary>
        public T FindCustomAttribute<T>(string className) where T : Attribute
        {
            if (string.IsNullOrEmpty(className))
            {
                throw new ArgumentNullException("className");
            }

            return this.FindCustomAttributeAny<T>(className);
        }

        /// <summary>
        /// Null className makes the finder read the attributes declared on the assembly itself.
        /// </summary>
        public T FindCustomAttribute<T>() where T : Attribute
        {
            return this.FindCustomAttributeAny<T>(null);
        }

        public IList<Attribute> GetCustomAttributes(string className)
        {
            if (string.IsNullOrEmpty(className))
            {
                throw new ArgumentNullException("className");
            }

            return GetCustomAttributesAny(className);
        }

        public IList<Attribute> GetCustomAttributes()
        {
            return GetCustomAttributesAny(null);
        }

        private T FindCustomAttributeAny<T>(string className)
            where T : Attribute
        {
            // The finder returns null when no attribute with T's full name is present, giving a
            // null result here.
            AttributeArguments args = attributeFinder.GetCustomAttributesData<T>(className);
            if (args != null)
            {
                return (T)CreateInstance(typeof(T), args);
            }
            return default(T);
        }

        private IList<Attribute> GetCustomAttributesAny(string className)
        {
            // Each tuple pairs an attribute type's assembly-qualified name with its recorded
            // arguments.
            IList<ValueTuple<string, AttributeArguments>> argsList = attributeFinder.GetAllCustomAttributesData(className);
            var attrs = new List<Attribute>(argsList.Count);
            foreach (var args in argsList)
            {
                // The type is resolved in the calling domain; attribute types that cannot be
                // loaded here are skipped, so the result can hold fewer entries than argsList.
                Type t = Type.GetType(args.Item1);
                if (t != null)
                {
                    attrs.Add(CreateInstance(t, args.Item2));
                }
            }

            return attrs;
        }

        /// <summary>
        /// finds the first attribute that matches the attribute type of the type T
        /// </summary>
        /// <typeparam name="T">the type of the attribute to find</typeparam>
        /// <param name="assemblyFile">the file name of the assembly, including it's path</param>
        /// <param name="className">the name of the class on which to find the attribute</param>
        /// <returns>the attribute or null if no matching attribute was found</returns>
        public static T FindAttribute<T>(string assemblyFile, string className)
            where T : Attribute
        {
            // The using block unloads the child domain even when the lookup throws, for example a
            // KeyNotFoundException for an unknown class name.
            using (var reader = new ReflectionOnlyAttributeReader(assemblyFile))
            {
                return reader.FindCustomAttribute<T>(className);
            }
        }

        /// <summary>
        /// finds the first attribute that matches the attribute type of the type T
        /// </summary>
        /// <typeparam name="T">the type of the attribute to find</typeparam>
        /// <param name="directory">the directory in which to look for the assembly</param>
        /// <param name="assemblyName">the name of the assembly, doesn't include path and file extension</param>
        /// <param name="className">the name of the class on which to find the attribute</param>
        /// <returns>the attribute or null if no matching attribute was found</returns>
        public static T FindAttribute<T>(string directory, String assemblyName, String className)
            where T : Attribute
        {
            using (var reader = new ReflectionOnlyAttributeReader(directory, assemblyName))
            {
                return reader.FindCustomAttribute<T>(className);
            }
        }

        /// <summary>
        /// The proxy is dropped before the domain is unloaded; clearing appDomain afterwards makes
        /// repeated Dispose calls do nothing, and exceptions from unloading are discarded.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            attributeFinder = null;
            try
            {
                if (this.appDomain != null)
                {
                    AppDomain.Unload(this.appDomain);
                    this.appDomain = null;
                }
            }
            catch (Exception)
            {
            }
        }

        ~ReflectionOnlyAttributeReader()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            // The domain is already unloaded at this point, so the finalizer has nothing left to
            // do.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Serializable so these values are copied into the calling domain rather than handed over
        /// as proxies.
        /// </summary>
        [Serializable]
        private class NamedArgument
        {
            public string Name;
            public bool IsField;
            public object Value;
        }

        /// <summary>
        /// Everything CreateInstance needs to rebuild one attribute: constructor values in order
        /// plus named field or property settings.
        /// </summary>
        [Serializable]
        private class AttributeArguments
        {
            public object[] ConstructorArguments;
            public List<NamedArgument> NamedArguments;
        }

        /// <summary>
        /// Lives inside the child domain and does the reflection-only work there; the parent only
        /// sees plain, serializable results.
        /// </summary>
        private class RemoteAttributeFinder : MarshalByRefObject
        {
            private String basePath;
            private Assembly assembly;

            public override object InitializeLifetimeService()
            {
                // The proxy stays valid for the lifetime of the child domain.
                return null;
            }

            public RemoteAttributeFinder()
            {
                // Registered at construction so that dependencies requested while reading
                // attribute data are loaded from basePath; until a LoadAssembly call sets basePath
                // the handler returns null.
                AppDomain.CurrentDomain.ReflectionOnlyAssemblyResolve += AppDomain_ReflectionOnlyAssemblyResolve;
            }

            ~RemoteAttributeFinder()
            {
                AppDomain.CurrentDomain.ReflectionOnlyAssemblyResolve -= AppDomain_ReflectionOnlyAssemblyResolve;
            }

            public void LoadAssembly(String assemblyName, String directory)
            {
                // basePath is set before loading so that the resolve handler can already use it
                // while the assembly itself is loaded.
                basePath = directory;
                assembly = LoadAssemblyByName(assemblyName);
            }

            public void LoadAssembly(String assemblyFile)
            {
                basePath = Path.GetDirectoryName(assemblyFile);
                assembly = Assembly.ReflectionOnlyLoadFrom(assemblyFile);
            }

            private IList<CustomAttributeData> GetCustomAttributesData(string className)
            {
                // No class name means the assembly-level attributes are returned.
                if (string.IsNullOrEmpty(className))
                {
                    return assembly.GetCustomAttributesData();
                }

                // An assembly-qualified name such as "My.Ns.Widget, My.Lib" is cut to
                // "My.Ns.Widget"; idx > 0 leaves a name that starts with a comma unchanged.
                int idx = className.IndexOf(',');
                if (idx > 0)
                {
                    // The class name contains an assembly name
                    className = className.Substring(0, idx);
                }

                Type t = assembly.GetType(className);
                if (t == null)
                {
                    // The exception travels back across the domain boundary to the caller of the
                    // query.
                    throw new KeyNotFoundException("Couldn't find the type '" +
                        className + "' in the Assembly '" + assembly.FullName + "'.");
                }

                return t.GetCustomAttributesData();
            }

            public AttributeArguments GetCustomAttributesData<T>(string className)
                where T : Attribute
            {
                IList<CustomAttributeData> atts = GetCustomAttributesData(className);
                // Matching is by full name, because reflection-only types are different Type
                // objects from typeof(T) in the calling domain; only the first match is returned.
                string t = typeof(T).FullName;

                foreach (CustomAttributeData att in atts)
                {
                    if (string.Equals(att.AttributeType.FullName, t))
                    {
                        return new AttributeArguments()
                        {
                            ConstructorArguments = GetConstructorArgs(att),
                            NamedArguments = GetNamedArguments(att)
                        };
                    }
                }

                return null;
            }

            public IList<ValueTuple<string, AttributeArguments>> GetAllCustomAttributesData(String className)
            {
                IList<CustomAttributeData> atts = GetCustomAttributesData(className);
                var results = new List<ValueTuple<string, AttributeArguments>>();

                foreach (CustomAttributeData att in atts)
                {
                    // Each attribute is converted on its own, so one that throws, for example
                    // because its type or an argument type cannot be resolved, is left out while
                    // the rest are kept.
                    try
                    {
                        var args = new AttributeArguments
                        {
                            ConstructorArguments = GetConstructorArgs(att),
                            NamedArguments = GetNamedArguments(att)
                        };
                        // The assembly-qualified name lets the calling domain find the type with
                        // Type.GetType.
                        results.Add(new ValueTuple<string, AttributeArguments>(att.AttributeType.AssemblyQualifiedName, args));
                    }
                    catch (Exception)
                    {
                        // the type can't be loaded....
                    }

                }

                return results;

            }

            private List<NamedArgument> GetNamedArguments(CustomAttributeData att)
            {
                var namedArgs = new List<NamedArgument>();

                foreach (CustomAttributeNamedArgument namedArg in att.NamedArguments)
                {
                    var arg = new NamedArgument
                    {
                        IsField = namedArg.IsField,
                        Name = namedArg.MemberName,
                        Value = ConvertTypedArgument(namedArg.TypedValue)
                    };
                    namedArgs.Add(arg);
                }

                return namedArgs;
            }

            private object[] GetConstructorArgs(CustomAttributeData att)
            {
                var args = new List<object>(att.ConstructorArguments.Count);
                foreach (CustomAttributeTypedArgument arg in att.ConstructorArguments)
                {
                    args.Add(ConvertTypedArgument(arg));
                }

                return args.ToArray();
            }

            /// <summary>
            /// Turns a recorded attribute argument into a plain value that can be serialized,
            /// choosing a conversion by the declared parameter type.
            /// </summary>
            private object ConvertTypedArgument(CustomAttributeTypedArgument arg)
            {
                object val = null;
                // Nulls and values already of the declared type, such as an int for an int
                // parameter, are kept as they are.
                if (arg.Value == null || arg.Value.GetType() == arg.ArgumentType)
                {
                    val = arg.Value;
                }
                else if (arg.ArgumentType.IsArray)
                {
                    // An array argument arrives as a list of typed arguments; each item is
                    // converted recursively into a typed array, so string[] {"a","b"} becomes a
                    // string[2].
                    var items = (IList<CustomAttributeTypedArgument>)arg.Value;
                    var arr = Array.CreateInstance(arg.ArgumentType.GetElementType(), items.Count);
                    for (int i = 0; i < items.Count; i++)
                    {
                        arr.SetValue(ConvertTypedArgument(items[i]), i);
                    }
                    val = arr;
                }
                else if (arg.Value is Type || arg.ArgumentType == typeof(object))
                {
                    val = arg.Value;
                }
                else if (arg.ArgumentType.IsEnum)
                {
                    // An enum argument is recorded as its underlying integral value, for example
                    // 2, and Enum.ToObject turns it into the enum value 2.
                    val = Enum.ToObject(arg.ArgumentType, arg.Value);
                }
                else
                {
                    // the argument is some object
                    // we create an instance of the type and pass the value as a parameter.
                    val = Activator.CreateInstance(arg.ArgumentType, arg.Value);
                }

                return val;
            }

            private Assembly LoadAssemblyByName(String assemblyName)
            {
                var asmName = new AssemblyName(assemblyName);
                var path = Path.Combine(basePath, asmName.Name);

                if (File.Exists(path + ".exe"))
                {
                    return Assembly.ReflectionOnlyLoadFrom(path + ".exe");
                }
                else if (File.Exists(path + ".dll"))
                {
                    return Assembly.ReflectionOnlyLoadFrom(path + ".dll");
                }
                else
                {
                    return Assembly.ReflectionOnlyLoad(assemblyName);
                }
            }

            private Assembly AppDomain_ReflectionOnlyAssemblyResolve(object sender, ResolveEventArgs args)
            {
                // Without a base path there is no folder to probe, so null lets the runtime report
                // the assembly as not found.
                if (string.IsNullOrEmpty(this.basePath))
                {
                    return null;
                }
                return LoadAssemblyByName(args.Name);
            }
        }
    }
}
