using System;
namespace Syriren.Options.Lang {
    
    
    /// <summary>
    ///   A strongly typed resource class for looking up localized strings.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("DMKSoftware.CodeGenerators.Tools.StronglyTypedResourceBuilderEx", "2.3.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class Strings
    {
        private static global::System.Resources.ResourceManager _resourceManager;
        private static global::System.Globalization.CultureInfo _resourceCulture;
        private static object _internalSyncObject;
        public Strings()
        {
        }
        /// <summary>
        ///   Returns the cached <see cref="ResourceManager" /> instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(_resourceManager, null))
                {
                    lock (InternalSyncObject)
                    {
                        if (object.ReferenceEquals(_resourceManager, null))
                        {
                            System.Threading.Interlocked.Exchange(ref _resourceManager, new global::System.Resources.ResourceManager("Syriren.Options.Lang.Strings", typeof(global::Syriren.Options.Lang.Strings).Assembly));
                        }
                    }
                }
                return _resourceManager;
            }
        }
        public static object InternalSyncObject
        {
            get
            {
                if (object.ReferenceEquals(_internalSyncObject, null))
                {
                    System.Threading.Interlocked.CompareExchange(ref _internalSyncObject, new global::System.Object(), null);
                }
                return _internalSyncObject;
            }
        }
        public static string active
        {
            get
            {
                return ResourceManager.GetString("active", _resourceCulture);
            }
        }
        public static string add
        {
            get
            {
                return ResourceManager.GetString("add", _resourceCulture);
            }
        }
        public static string delete
        {
            get
            {
                return ResourceManager.GetString("delete", _resourceCulture);
            }
        }
        public static string error_format
        {
            get
            {
                return ResourceManager.GetString("error_format", _resourceCulture);
            }
        }
        public static string error_ip
        {
            get
            {
                return ResourceManager.GetString("error_ip", _resourceCulture);
            }
        }
        public static string localIp
        {
            get
            {
                return ResourceManager.GetString("localIp", _resourceCulture);
            }
        }
        public static string port
        {
            get
            {
                return ResourceManager.GetString("port", _resourceCulture);
            }
        }
        public static string portsMap
        {
            get
            {
                return ResourceManager.GetString("portsMap", _resourceCulture);
            }
        }
        public static string refresh
        {
            get
            {
                return ResourceManager.GetString("refresh", _resourceCulture);
            }
        }
        public static string remoteIp
        {
            get
            {
                return ResourceManager.GetString("remoteIp", _resourceCulture);
            }
        }
        public static string remotePort
        {
            get
            {
                return ResourceManager.GetString("remotePort", _resourceCulture);
            }
        }
        public static string setting
        {
            get
            {
                return ResourceManager.GetString("setting", _resourceCulture);
            }
        }
        public static string valid
        {
            get
            {
                return ResourceManager.GetString("valid", _resourceCulture);
            }
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return _resourceCulture;
            }
            set
            {
                _resourceCulture = value;
            }
        }
        public class ResourceNames
        {
            public const string active = "active";
            public const string add = "add";
            public const string delete = "delete";
            public const string error_format = "error_format";
            public const string error_ip = "error_ip";
            public const string localIp = "localIp";
            public const string port = "port";
            public const string portsMap = "portsMap";
            public const string refresh = "refresh";
            public const string remoteIp = "remoteIp";
            public const string remotePort = "remotePort";
            public const string setting = "setting";
            public const string valid = "valid";
        }
    }
}
