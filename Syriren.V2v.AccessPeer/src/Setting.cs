/*
 * Provides typed static read and write helpers over the Silverlight site-wide isolated storage
 * settings, keyed by the enum name of a SettingKey. Every write is saved at once. CacheItem holds
 * two string-to-string password dictionaries, created empty.
 */
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Windows.Browser;
using Syriren.V2v.Resources;

namespace Syriren.V2v.AccessPeer
{
    public class Setting
    {
        public const string PeerPasswordName = "PeerPassword";

        public Setting()
        {
        }

        /// <summary>
        /// A value kept in the site settings (isolated storage) under its key; default(T) until it is set.
        /// </summary>
        public static T Get<T>(SettingKey key)
        {
            T value;
            // The stored key is the enum member's name from ToString, so renaming a member loses
            // its stored value.
            return IsolatedStorageSettings.SiteSettings.TryGetValue(key.ToString(), out value) ? value : default(T);
        }

        public static void Set<T>(SettingKey key, T value)
        {
            IsolatedStorageSettings.SiteSettings[key.ToString()] = value;
            // Saving after every write persists each change immediately instead of waiting for the
            // application to close.
            IsolatedStorageSettings.SiteSettings.Save();
        }
    }

    public class CacheItem
    {
        private Dictionary<string, string> _privatePasswords;
        private Dictionary<string, string> _uploadPasswords;
        
        public Dictionary<string, string> PrivatePasswords
        {
            get { return _privatePasswords; }
            set { _privatePasswords = value; }
        }

        public Dictionary<string, string> UploadPasswords
        {
            get { return _uploadPasswords; }
            set { _uploadPasswords = value; }
        }
        
        /// <summary>
        /// Both dictionaries start empty so callers can add entries without null checks.
        /// </summary>
        public CacheItem()
        {
            this.PrivatePasswords = new Dictionary<string, string>();
            this.UploadPasswords = new Dictionary<string, string>();
        }
    }
}
