
/*
 * Holds a Peer together with a flag marking it private; both are read-write with no checks, so a
 * null Peer is kept as given.
 */
namespace Syriren.V2v.AccessPeer
{
    public class PeerInfo
    {
        Peer _peer;
        bool _isPrivate;

        public Peer Peer
        {
            get
            {
                return _peer;
            }

            set
            {
                _peer = value;
            }
        }

        public bool IsPrivate
        {
            get
            {
                return _isPrivate;
            }

            set
            {
                _isPrivate = value;
            }
        }

        /// <summary>
        /// Both values must be supplied here, since no parameterless constructor is declared.
        /// </summary>
        public PeerInfo(Peer peer, bool isPrivate)
        {
            this.Peer = peer;
            this.IsPrivate = isPrivate;
        }
    }
}
