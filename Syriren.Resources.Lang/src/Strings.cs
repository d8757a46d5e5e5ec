#pragma warning disable 1591

namespace Syriren.Resources.Lang
{
	
	/// <summary>
	///   A strongly-typed resource class, for looking up localized strings, etc.
	/// </summary>
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("DMKSoftware.CodeGenerators.Tools.StronglyTypedResourceBuilderEx", "2.6.0.0")]
	public class Strings
	{
		
		/// <summary>
		/// This is created once on first use and shared by every property and Format method.
		/// </summary>
		private static global::System.Resources.ResourceManager _resourceManager;
		
		/// <summary>
		/// This is the lock guarding creation of _resourceManager. It is created lazily by
		/// InternalSyncObject and never replaced afterwards.
		/// </summary>
		private static object _internalSyncObject;
		
		/// <summary>
		/// When this is null, lookups fall back to the calling thread's CurrentUICulture. The
		/// Format methods then use the thread's CurrentCulture for number and date formatting,
		/// which can differ.
		/// </summary>
		private static global::System.Globalization.CultureInfo _resourceCulture;
		
		/// <summary>
		/// Every member is static, so an instance carries no state. The constructor only exists so
		/// the type can be created.
		/// </summary>
		[global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		public Strings()
		{
		}
		
		/// <summary>
		///   Returns an object that can be used to synchronize access to the
		///   internal Resource Manager.
		/// </summary>
		public static object InternalSyncObject
		{
			get
			{
				if (object.ReferenceEquals(_internalSyncObject, null))
				{
					object newObject = new object();
					// When several threads race here, only the first CompareExchange stores its
					// object and the others' objects are dropped. Returning the field rather than
					// newObject gives every caller the same lock.
					global::System.Threading.Interlocked.CompareExchange(ref _internalSyncObject, newObject, null);
				}
				return _internalSyncObject;
			}
		}
		
		/// <summary>
		///   Returns the cached ResourceManager instance used by this class.
		/// </summary>
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public static global::System.Resources.ResourceManager ResourceManager
		{
			get
			{
				// This first check skips the lock on every call after the first. Once the field is
				// set it is never cleared, so a non-null read can be returned as is.
				bool notNull = !object.ReferenceEquals(_resourceManager, null);
				
				if (!notNull)
				{
					global::System.Threading.Monitor.Enter(InternalSyncObject);
					
					try
					{
						// This second check is needed because another thread may have created the
						// manager between the unlocked check and acquiring the lock. Without it,
						// two managers could be built and the first one discarded.
						notNull = !object.ReferenceEquals(_resourceManager, null);
						
						if (!notNull)
						{
							// The base name must match the manifest name of the embedded
							// .resources file, namespace included. If the namespace or file is
							// renamed without it, the first GetString call throws
							// MissingManifestResourceException. Exchange publishes the finished
							// instance with a full fence, so a thread reading the field outside
							// the lock sees a fully constructed manager.
							global::System.Threading.Interlocked.Exchange(ref _resourceManager, new global::System.Resources.ResourceManager("Syriren.Resources.Lang.Strings", typeof(Strings).Assembly));
						}
					}
					finally
					{
						// Exit sits in finally so the lock is released even if the ResourceManager
						// constructor throws. Enter and Exit read InternalSyncObject separately,
						// and both get the same object because it never changes once set.
						global::System.Threading.Monitor.Exit(InternalSyncObject);
					}
				}
				return _resourceManager;
			}
		}
		
		/// <summary>
		///   Overrides the current thread's CurrentUICulture property for all
		///   resource lookups using this strongly typed resource class.
		/// </summary>
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public static global::System.Globalization.CultureInfo Culture
		{
			// A null result means no override is set, and lookups follow the thread's UI culture.
			get
			{
				return _resourceCulture;
			}
			set
			{
				// This is a plain static field with no lock. Setting it changes lookups and
				// formatting for every thread from then on, not only the caller's.
				_resourceCulture = value;
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to 访问模式.
		/// </summary>
		public static string accessgate
		{
			get
			{
				// GetString returns null when the key exists in neither the requested culture nor
				// the neutral resources. Each property key must equal its ResourceNames constant
				// exactly.
				return ResourceManager.GetString("accessgate", _resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to 如果登录界面未出现在PC机屏幕中间，请将其拖到中间。.
		/// </summary>
		public static string accountTip
		{
			get
			{
				return ResourceManager.GetString("accountTip", _resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to 自动登录.
		/// </summary>
		public static string autoLogin
		{
			get
			{
				return ResourceManager.GetString("autoLogin", _resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to 取消.
		/// </summary>
		public static string cancel
		{
			// cancel and cancelButton are separate keys with the same neutral text. Each culture
			// can therefore give them different wording.
			get
			{
				return ResourceManager.GetString("cancel", _resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to 取消.
		/// </summary>
		public static string cancelButton
		{
			get
			{
				return ResourceManager.GetString("cancelButton", _resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to CD-ROM.
		/// </summary>
		public static string cdROM
		{
			get
			{
				return ResourceManager.GetString("cdROM", _resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to 关闭.
		/// </summary>
		public static string close
		{
			get
			{
				return ResourceManager.GetString("close", _resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to 确认.
		/// </summary>
		public static string confirm
		{
			get
			{
				return ResourceManager.GetString("confirm", _resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to 创建文件夹.
		/// </summary>
		public static string createFolderF
		{
			get
			{
				return ResourceManager.GetString("createFolderF", _resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to 下载.
		/// </summary>
		public static string downloadBT
		{
			get
			{
				return ResourceManager.GetString("downloadBT", _resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to 错误.
		/// </summary>
		public static string error
		{
			get
			{
				return ResourceManager.GetString("error", _resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to 文件.
		/// </summary>
		public static string file
		{
			get
			{
				return ResourceManager.GetString("file", _resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to 本地文件.
		/// </summary>
		public static string fileStatus
		{
			get
			{
				return ResourceManager.GetString("fileStatus", _resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to 固定磁盘.
		/// </summary>
		public static string fixDrive
		{
			get
			{
				return ResourceManager.GetString("fixDrive", _resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to 文件夹.
		/// </summary>
		public static string folder
		{
			get
			{
				return ResourceManager.GetString("folder", _resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to 文件夹已存在.
		/// </summary>
		public static string folderExist
		{
			get
			{
				return ResourceManager.GetString("folderExist", _resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to 密码
		///请输入密码.
		/// </summary>
		public static string inputPasswd
		{
			get
			{
				return ResourceManager.GetString("inputPasswd", _resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to 请输入一个名字.
		/// </summary>
		public static string inputString
		{
			get
			{
				return ResourceManager.GetString("inputString", _resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to 登录.
		/// </summary>
		public static string loginButton2
		{
			get
			{
				return ResourceManager.GetString("loginButton2", _resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to 登录失败.
		/// </summary>
		public static string loginFail
		{
			get
			{
				return ResourceManager.GetString("loginFail", _resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to 连接服务器超时...
		///1. 请确认本地网络连接正常，如果使用代理上网，请取消代理
		///2. 请确认访问地址正确.
		/// </summary>
		public static string loginFailT1
		{
			get
			{
				return ResourceManager.GetString("loginFailT1", _resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to 账号或密码错误,请核对账号和密码并登录.
		/// </summary>
		public static string LoginFailT10
		{
			get
			{
				// Keys are matched case-sensitively, so the capital L here must stay in step with
				// the resource file and ResourceNames.LoginFailT10.
				return ResourceManager.GetString("LoginFailT10", _resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to 账号在连接到服务器之前被其他用户登录过.
		/// </summary>
		public static string loginFailT11
		{
			get
			{
				return ResourceManager.GetString("loginFailT11", _resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to 连接地址错误，请确认登录地址是否正确，或网络连接正常...
		/// </summary>
		public static string loginFailT2
		{
			get
			{
				return ResourceManager.GetString("loginFailT2", _resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to 本地网络连接失败，网络故障...
		/// </summary>
		public static string loginFailT3
		{
			get
			{
				return ResourceManager.GetString("loginFailT3", _resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to 服务器地址不匹配...
		/// </summary>
		public static string loginFailT4
		{
			get
			{
				return ResourceManager.GetString("loginFailT4", _resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to 您的控制端网络连接异常.
		/// </summary>
		public static string loginFailT5
		{
			get
			{
				return ResourceManager.GetString("loginFailT5", _resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to 连接服务器失败，请确认
		///1. 登录地址正确
		///2. 本地网络正常
		///3. 网络连接正常 ERROR:{0}.
		/// </summary>
		public static string loginFailT6
		{
			get
			{
				// This returns the raw text with the {0} placeholder still in it. Use
				// loginFailT6Format to show it with the error filled in.
				return ResourceManager.GetString("loginFailT6", _resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to 服务器连接断开
		///请确认
		///1. 服务器连接正确
		///2. 网络正常
		///3. 当前网络状态良好.
		/// </summary>
		public static string loginFailT7
		{
			get
			{
				return ResourceManager.GetString("loginFailT7", _resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to 您的账号没有主机访问授权，请联系管理员分配control类型主机.
		/// </summary>
		public static string loginFailT8
		{
			get
			{
				return ResourceManager.GetString("loginFailT8", _resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to 您的账号权限不足.
		/// </summary>
		public static string loginFailT9
		{
			get
			{
				return ResourceManager.GetString("loginFailT9", _resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to 第一次登录，正在初始化，请等待.
		/// </summary>
		public static string loginTip1
		{
			get
			{
				return ResourceManager.GetString("loginTip1", _resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to 开机特权
		///将把登录账号记录在开机策略中，下次开机无需登录，直接自动登录远程控制管理系统
		///使用账号 {0}.
		/// </summary>
		public static string loginTip2
		{
			get
			{
				return ResourceManager.GetString("loginTip2", _resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to 该连接当前为单用户连接，如果连接其他远程主机，该主机将被切断连接，如果远程主机正在被其他账号连接，该账号将被切断连接.
		/// </summary>
		public static string loginTip3
		{
			get
			{
				return ResourceManager.GetString("loginTip3", _resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to  确认删除会话?.
		/// </summary>
		public static string loginTip4
		{
			get
			{
				return ResourceManager.GetString("loginTip4", _resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to  是否允许端口连接?.
		/// </summary>
		public static string loginTip5
		{
			get
			{
				return ResourceManager.GetString("loginTip5", _resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to  请删除失效会话?.
		/// </summary>
		public static string loginTip6
		{
			get
			{
				return ResourceManager.GetString("loginTip6", _resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to 修改时间.
		/// </summary>
		public static string modifyTime
		{
			get
			{
				return ResourceManager.GetString("modifyTime", _resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to 计算机.
		/// </summary>
		public static string myComputer
		{
			get
			{
				return ResourceManager.GetString("myComputer", _resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to 名称.
		/// </summary>
		public static string name
		{
			get
			{
				return ResourceManager.GetString("name", _resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to 问题发生在文件 {0} 大小 {1} 路径 {2}.
		/// </summary>
		public static string nameSizeTip1
		{
			get
			{
				return ResourceManager.GetString("nameSizeTip1", _resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to 文件{0} 大小 {1} 路径 {2}.
		/// </summary>
		public static string nameSizeUrlTip
		{
			get
			{
				return ResourceManager.GetString("nameSizeUrlTip", _resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to 名称:{0} 时间 {1}.
		/// </summary>
		public static string nameTime1
		{
			get
			{
				return ResourceManager.GetString("nameTime1", _resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to 名字格式不对,请重个检查一遍 问题发生在文件 {0}.
		/// </summary>
		public static string nameTip1
		{
			get
			{
				return ResourceManager.GetString("nameTip1", _resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to 名字格式不对,请重个检查一遍 文件{0} 路径 {1}.
		/// </summary>
		public static string nameUrlTip
		{
			get
			{
				return ResourceManager.GetString("nameUrlTip", _resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to 该操作需要授权访问，请输入控制端访问密码.
		/// </summary>
		public static string needControlPasswd
		{
			get
			{
				return ResourceManager.GetString("needControlPasswd", _resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to 该操作需要授权访问，请点击&quot;授权访问&quot;并在本地点击 确认/ 继续.
		/// </summary>
		public static string needControlPasswdT1
		{
			get
			{
				return ResourceManager.GetString("needControlPasswdT1", _resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to New folder.
		/// </summary>
		public static string newFolder
		{
			get
			{
				return ResourceManager.GetString("newFolder", _resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to >.
		/// </summary>
		public static string nextWin
		{
			get
			{
				return ResourceManager.GetString("nextWin", _resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to 确定.
		/// </summary>
		public static string okButton
		{
			get
			{
				return ResourceManager.GetString("okButton", _resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to 第{0}个，共{1}个.
		/// </summary>
		public static string oneOfTwoImage
		{
			get
			{
				return ResourceManager.GetString("oneOfTwoImage", _resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to 网站在线人员.
		/// </summary>
		public static string onlineUsers
		{
			get
			{
				return ResourceManager.GetString("onlineUsers", _resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to 请输入控制端授权密码.
		/// </summary>
		public static string openFileDlgT1
		{
			get
			{
				return ResourceManager.GetString("openFileDlgT1", _resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to 之所以使用授权密码是为了防止系统的不授权或滥用被控的主机,其工作原理为防止病毒运行时操作系统被破坏提升.
		/// </summary>
		public static string openFileDlgT2
		{
			get
			{
				return ResourceManager.GetString("openFileDlgT2", _resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to 这只是授权密码（用于系统运行）跟登录时所用密码不一样（不安装授权密码系统无法运行）.
		/// </summary>
		public static string passwdTip
		{
			get
			{
				return ResourceManager.GetString("passwdTip", _resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to RAM磁盘.
		/// </summary>
		public static string ramDisk
		{
			get
			{
				return ResourceManager.GetString("ramDisk", _resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to 注册.
		/// </summary>
		public static string register
		{
			get
			{
				return ResourceManager.GetString("register", _resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to 记住登录密码.
		/// </summary>
		public static string rememberPass
		{
			get
			{
				return ResourceManager.GetString("rememberPass", _resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to 网络驱动器.
		/// </summary>
		public static string remoteDrive
		{
			get
			{
				return ResourceManager.GetString("remoteDrive", _resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to 可移动磁盘.
		/// </summary>
		public static string removableDrive
		{
			get
			{
				return ResourceManager.GetString("removableDrive", _resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to 保存密码失败，请选择 允许使用保存的密码.
		/// </summary>
		public static string savePasswdFail
		{
			get
			{
				return ResourceManager.GetString("savePasswdFail", _resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to 选择 {0} 项.
		/// </summary>
		public static string selectT
		{
			get
			{
				return ResourceManager.GetString("selectT", _resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to 发送文件.
		/// </summary>
		public static string sendFile
		{
			get
			{
				return ResourceManager.GetString("sendFile", _resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to 大小.
		/// </summary>
		public static string size
		{
			get
			{
				return ResourceManager.GetString("size", _resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to 提交.
		/// </summary>
		public static string submitButton
		{
			get
			{
				return ResourceManager.GetString("submitButton", _resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to 超时.
		/// </summary>
		public static string timeOut
		{
			get
			{
				return ResourceManager.GetString("timeOut", _resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to 提示.
		/// </summary>
		public static string tip
		{
			get
			{
				return ResourceManager.GetString("tip", _resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to 警告.
		/// </summary>
		public static string warn
		{
			get
			{
				return ResourceManager.GetString("warn", _resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to 大小.
		/// </summary>
		public static string winSize
		{
			get
			{
				// winSize and size share neutral text but are looked up under their own keys.
				// Changing one does not change the other.
				return ResourceManager.GetString("winSize", _resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to 授权密码错误，请正确输入控制端访问密码.
		/// </summary>
		public static string wrongPasswd
		{
			get
			{
				return ResourceManager.GetString("wrongPasswd", _resourceCulture);
			}
		}
		
		/// <summary>
		///   Looks up a localized string similar to 连接服务器失败，请确认
		///1. 登录地址正确
		///2. 本地网络正常
		///3. 网络连接正常 ERROR:{0}.
		/// </summary>
		public static string loginFailT6Format(object arg0)
		{
			// If a culture's text uses a placeholder index higher than the arguments given,
			// string.Format throws FormatException. If GetString returns null, it throws
			// ArgumentNullException instead.
			return string.Format(_resourceCulture, ResourceManager.GetString("loginFailT6", _resourceCulture), arg0);
		}
		
		/// <summary>
		///   Looks up a localized string similar to 开机特权
		///将把登录账号记录在开机策略中，下次开机无需登录，直接自动登录远程控制管理系统
		///使用账号 {0}.
		/// </summary>
		public static string loginTip2Format(object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("loginTip2", _resourceCulture), arg0);
		}
		
		/// <summary>
		///   Looks up a localized string similar to 问题发生在文件 {0} 大小 {1} 路径 {2}.
		/// </summary>
		public static string nameSizeTip1Format(object arg0, object arg1, object arg2)
		{
			// Arguments fill {0}, {1} and {2} in order: file name, size, then path. Their order in
			// a translation may change, but the indices must not exceed 2.
			return string.Format(_resourceCulture, ResourceManager.GetString("nameSizeTip1", _resourceCulture), arg0, arg1, arg2);
		}
		
		/// <summary>
		///   Looks up a localized string similar to 文件{0} 大小 {1} 路径 {2}.
		/// </summary>
		public static string nameSizeUrlTipFormat(object arg0, object arg1, object arg2)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("nameSizeUrlTip", _resourceCulture), arg0, arg1, arg2);
		}
		
		/// <summary>
		///   Looks up a localized string similar to 名称:{0} 时间 {1}.
		/// </summary>
		public static string nameTime1Format(object arg0, object arg1)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("nameTime1", _resourceCulture), arg0, arg1);
		}
		
		/// <summary>
		///   Looks up a localized string similar to 名字格式不对,请重个检查一遍 问题发生在文件 {0}.
		/// </summary>
		public static string nameTip1Format(object arg0)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("nameTip1", _resourceCulture), arg0);
		}
		
		/// <summary>
		///   Looks up a localized string similar to 名字格式不对,请重个检查一遍 文件{0} 路径 {1}.
		/// </summary>
		public static string nameUrlTipFormat(object arg0, object arg1)
		{
			return string.Format(_resourceCulture, ResourceManager.GetString("nameUrlTip", _resourceCulture), arg0, arg1);
		}
		
		/// <summary>
		///   Looks up a localized string similar to 第{0}个，共{1}个.
		/// </summary>
		public static string oneOfTwoImageFormat(object arg0, object arg1)
		{
			// For example, (2, 5) fills {0}=2 and {1}=5, which in the neutral text reads
			// "第2个，共5个". Numbers are formatted with _resourceCulture, or with the current culture
			// if that is null.
			return string.Format(_resourceCulture, ResourceManager.GetString("oneOfTwoImage", _resourceCulture), arg0, arg1);
		}
		
		/// <summary>
		///   Looks up a localized string similar to 选择 {0} 项.
		/// </summary>
		public static string selectTFormat(object arg0)
		{
			// The count is formatted as given, with no plural handling. Any culture needing plural
			// forms must work within the single {0}.
			return string.Format(_resourceCulture, ResourceManager.GetString("selectT", _resourceCulture), arg0);
		}
		
		/// <summary>
		///   Represents the string resource names.
		/// </summary>
		public class ResourceNames
		{
			
			/// <summary>
			/// These are const fields, so their values are copied into any assembly that uses them
			/// at compile time. Changing a value here requires rebuilding those callers too.
			/// </summary>
			public const string accessgate = "accessgate";
			
			public const string accountTip = "accountTip";
			
			public const string autoLogin = "autoLogin";
			
			public const string cancel = "cancel";
			
			public const string cancelButton = "cancelButton";
			
			public const string cdROM = "cdROM";
			
			public const string close = "close";
			
			public const string confirm = "confirm";
			
			public const string createFolderF = "createFolderF";
			
			public const string downloadBT = "downloadBT";
			
			public const string error = "error";
			
			public const string file = "file";
			
			public const string fileStatus = "fileStatus";
			
			public const string fixDrive = "fixDrive";
			
			public const string folder = "folder";
			
			public const string folderExist = "folderExist";
			
			public const string inputPasswd = "inputPasswd";
			
			public const string inputString = "inputString";
			
			public const string loginButton2 = "loginButton2";
			
			public const string loginFail = "loginFail";
			
			public const string loginFailT1 = "loginFailT1";
			
			/// <summary>
			/// The capital L matches the LoginFailT10 property and its resource key. Lowercasing
			/// only one of the three breaks the lookup.
			/// </summary>
			public const string LoginFailT10 = "LoginFailT10";
			
			public const string loginFailT11 = "loginFailT11";
			
			public const string loginFailT2 = "loginFailT2";
			
			public const string loginFailT3 = "loginFailT3";
			
			public const string loginFailT4 = "loginFailT4";
			
			public const string loginFailT5 = "loginFailT5";
			
			public const string loginFailT6 = "loginFailT6";
			
			public const string loginFailT7 = "loginFailT7";
			
			public const string loginFailT8 = "loginFailT8";
			
			public const string loginFailT9 = "loginFailT9";
			
			public const string loginTip1 = "loginTip1";
			
			public const string loginTip2 = "loginTip2";
			
			public const string loginTip3 = "loginTip3";
			
			public const string loginTip4 = "loginTip4";
			
			public const string loginTip5 = "loginTip5";
			
			public const string loginTip6 = "loginTip6";
			
			public const string modifyTime = "modifyTime";
			
			public const string myComputer = "myComputer";
			
			public const string name = "name";
			
			public const string nameSizeTip1 = "nameSizeTip1";
			
			public const string nameSizeUrlTip = "nameSizeUrlTip";
			
			public const string nameTime1 = "nameTime1";
			
			public const string nameTip1 = "nameTip1";
			
			public const string nameUrlTip = "nameUrlTip";
			
			public const string needControlPasswd = "needControlPasswd";
			
			public const string needControlPasswdT1 = "needControlPasswdT1";
			
			public const string newFolder = "newFolder";
			
			public const string nextWin = "nextWin";
			
			public const string okButton = "okButton";
			
			public const string oneOfTwoImage = "oneOfTwoImage";
			
			public const string onlineUsers = "onlineUsers";
			
			public const string openFileDlgT1 = "openFileDlgT1";
			
			public const string openFileDlgT2 = "openFileDlgT2";
			
			public const string passwdTip = "passwdTip";
			
			public const string ramDisk = "ramDisk";
			
			public const string register = "register";
			
			public const string rememberPass = "rememberPass";
			
			public const string remoteDrive = "remoteDrive";
			
			public const string removableDrive = "removableDrive";
			
			public const string savePasswdFail = "savePasswdFail";
			
			public const string selectT = "selectT";
			
			public const string sendFile = "sendFile";
			
			public const string size = "size";
			
			public const string submitButton = "submitButton";
			
			public const string timeOut = "timeOut";
			
			public const string tip = "tip";
			
			public const string warn = "warn";
			
			public const string winSize = "winSize";
			
			public const string wrongPasswd = "wrongPasswd";
		}
	}
}
#pragma warning restore 1591
