/*
 * Finds a working password for a peer and caches it per peer IP in two dictionaries, one for
 * private access and one for upload. Both live in a CacheItem kept per current user ID in the
 * isolated storage site settings under "PeerPassword". GetV2vPeerPasswd tries the cached password,
 * or DefaultPasswd if none, checks it with the engine, and on success caches it and passes it to
 * the callback. Errors other than a rejected password give the callback an empty string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syriren.Domain.V2v2;
using Syriren.FileSystem;
using System.IO.IsolatedStorage;
namespace Syriren.V2v.AccessPeer
{
    public class V2vPeerProvider:IAdvancedV2vPeerProvider, IV2vPeerProvider
	{
		/// <summary>
		/// Tried when nothing is cached and again after a cached password is rejected.
		/// </summary>
		public const string DefaultPasswd = "admin";
		/// <summary>
		/// Keep peer's IP and password
		/// </summary>
		Dictionary<string, string> PeerPrivatePasswords;
		Dictionary<string, string> PeerUploadPasswords;
		GetV2vPeerPrivatePasswdDelegate _getV2vPeerPrivatePasswd;
		/// <summary>
		/// Must be set before any peer rejects DefaultPasswd; reading it unset throws.
		/// </summary>
		public GetV2vPeerPrivatePasswdDelegate GetV2vPeerPrivatePasswd
		{
			get
			{
				if (_getV2vPeerPrivatePasswd == null)
					throw new InvalidOperationException("GetV2vPeerPrivatePasswd not set");
				return _getV2vPeerPrivatePasswd;
			}
			set
			{
				_getV2vPeerPrivatePasswd = value;
			}
		}
		private object _locker = new object();
		private Dictionary<string, CacheItem> _cache;
		private Self V2vEngine { get { return SyrirenProxy.V2v.Engine; } }
		/// <summary>
		/// User.Current must be set. The two fields refer to the dictionaries inside the stored
		/// CacheItem, so changes to them reach the object held in the settings.
		/// </summary>
		public V2vPeerProvider()
		{
			if (!IsolatedStorageSettings.SiteSettings.Contains("PeerPassword"))
			{
				_cache = new Dictionary<string, CacheItem>();
				IsolatedStorageSettings.SiteSettings["PeerPassword"] = _cache;
			}
			else
			{
				_cache = IsolatedStorageSettings.SiteSettings["PeerPassword"] as Dictionary<string, CacheItem>;
			}
			if (!_cache.ContainsKey(User.Current.ID))
			{
				_cache[User.Current.ID] = new CacheItem();
			}
			var cachedper = _cache[User.Current.ID];
			if (cachedper.PrivatePasswords == null) cachedper.PrivatePasswords = new Dictionary<string, string>();
			if (cachedper.UploadPasswords == null) cachedper.UploadPasswords = new Dictionary<string, string>();
			PeerPrivatePasswords = cachedper.PrivatePasswords;
			PeerUploadPasswords = cachedper.UploadPasswords;
		}
		void SavePasswdCache()
		{
		}
		/// <summary>
		/// privateOrUpload is not used; the host's entries in both dictionaries are removed.
		/// </summary>
		public void InvalidateCache(string host, bool privateOrUpload)
		{
			System.Threading.Monitor.Enter(_locker);
			PeerPrivatePasswords.Remove(host);
			PeerUploadPasswords.Remove(host);
			System.Threading.Monitor.Exit(_locker);
			SavePasswdCache();
		}
		public void ValidPasswdCache(string host, string passwd, bool privateOrUpload)
		{
			System.Threading.Monitor.Enter(_locker);
			if (privateOrUpload)
				PeerPrivatePasswords[host] = passwd;
			else
				PeerUploadPasswords[host] = passwd;
			System.Threading.Monitor.Exit(_locker);
			SavePasswdCache();
		}
		/// <summary>
		/// For example, privateOrUpload true with a cached private password for the ip validates
		/// that password; with nothing cached it validates DefaultPasswd.
		/// </summary>
		public void GetV2vPeerPasswd(string ip, bool privateOrUpload, Syriren.FileSystem.GetV2vPeerPrivatePasswdCallback cb)
		{
			if (privateOrUpload && PeerPrivatePasswords.ContainsKey(ip))
			{
				ValidatePassword(PeerPrivatePasswords[ip], ip, privateOrUpload, cb);
			}
			else if (!privateOrUpload && PeerUploadPasswords.ContainsKey(ip))
			{
				ValidatePassword(PeerUploadPasswords[ip], ip, privateOrUpload, cb);
			}
			else
			{
				ValidatePassword(DefaultPasswd, ip, privateOrUpload, cb);
			}
		}
		/// <summary>
		/// Returns the cached password without checking it with the peer, or null when none is
		/// cached.
		/// </summary>
		public string GetCachePasswd(string ip, bool privateOrUpload)
		{
			if (privateOrUpload && PeerPrivatePasswords.ContainsKey(ip))
			{
				return PeerPrivatePasswords[ip];
			}
			else if (!privateOrUpload && PeerUploadPasswords.ContainsKey(ip))
			{
				return PeerUploadPasswords[ip];
			}
			else
				return null;
		}
		/// <summary>
		/// On a rejected password the cache entry is dropped and DefaultPasswd is tried; if
		/// DefaultPasswd itself is rejected the user is asked through GetV2vPeerPrivatePasswd. The
		/// answer is cached and passed on without another check, so the chain stops after at most
		/// two engine calls.
		/// </summary>
		void ValidatePassword(string password,string ipstr, bool privateOrUpload, Syriren.FileSystem.GetV2vPeerPrivatePasswdCallback cb)
		{
			var peerip = Syriren.Net.IPAddress.fromString(ipstr);
			var trypm = privateOrUpload ? (byte)4 : (byte)3;
			var arg = new PeerCheckPasswdArg(peerip,String.Empty,password,trypm);
			arg.Completed += (e, v) =>
			{
				uint err = arg.Error;
				if (err == 0)
				{
					ValidPasswdCache(ipstr, password, privateOrUpload);
					cb(password);
				}
				else if (err == 0xFE000006)//invalid access password
				{
					InvalidateCache(ipstr, privateOrUpload);
					if (password != DefaultPasswd)
						ValidatePassword(DefaultPasswd, ipstr, privateOrUpload, cb);
					else
						GetV2vPeerPrivatePasswd(ipstr, privateOrUpload, str =>
						{
							ValidPasswdCache(ipstr, str, privateOrUpload);
							cb(str);
						});
				}
				else if (err == 0xFE000004)//password not set
				{
					// The callback still runs, with an empty string meaning no usable password.
					MsgBox.Error(Syriren.V2v.Resources.Strings.checkPassF);
					cb(string.Empty);
				}
				else
				{
					Tools.NotifyFail(err);
					cb(string.Empty);
				}
			};
			V2vEngine.PeerCheckPasswdAsync(arg);
		}
	}
}
