/*
 * Contract exposing a settable Self engine, as FakeV2v implements it.
 */
using Syriren.Domain.V2v2;

namespace Syriren
{
    public interface IV2v
    {
        Self Engine { get; set; }
    }
}
