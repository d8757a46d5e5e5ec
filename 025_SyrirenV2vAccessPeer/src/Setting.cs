using System.Collections.Generic;
using System.Windows.Browser;
using Syriren.V2v.Resources;

namespace Syriren.V2v.AccessPeer
{
    public class Setting
    {
        /// <summary>
        /// Key name for the peer password setting.
        /// </summary>
        public const string PeerPasswordName = "PeerPassword";

        public Setting()
        {
        }
    }

    /// <summary>
    /// Both maps start empty and non-null, but the setters accept any replacement, including null.
    /// </summary>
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
        
        public CacheItem()
        {
            this.PrivatePasswords = new Dictionary<string, string>();
            this.UploadPasswords = new Dictionary<string, string>();
        }
    }
}
