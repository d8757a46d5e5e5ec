/*
 * IV2v implementation that just stores whatever Self engine is assigned.
 */
using Syriren.Domain.V2v2;

namespace Syriren
{
    public class FakeV2v:IV2v
    {
        private Self _engine;
        public Self Engine
        {
            get { return _engine; }
            set { _engine = value; }
        }
    }
}
