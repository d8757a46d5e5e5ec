// Stand-in for the V2v engine of the local core-engine service, not the real service: the older static V2v API
// (013 Syriren.Domain.V2v) signs in to the service of this machine without an account id; the service then takes
// the account this machine is bound to (coreservice.json "boundAccount").
using System;

namespace CoreService
{
    public partial class V2vServer
    {
        /// <summary>The account this machine is bound to.</summary>
        public Func<string> BoundAccount { get; set; }

        /// <summary>The account an authentication names: an empty id is this machine's own account.</summary>
        private string AccountOf(string id)
        {
            return string.IsNullOrEmpty(id) && BoundAccount != null ? BoundAccount() : id;
        }
    }
}
