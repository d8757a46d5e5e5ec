/*
 * Groups nine public string constants under one class so callers can refer to these fixed strings
 * by name instead of repeating the literals.
 */
namespace Syriren
{
    public class BdbInfo
    {
        public const string History = "Summary";
        public const string Log = "Log";
        public const string Reg = "RegisterTrial";
        public const string Proxy = "proxy";
        public const string Global = "Glo";
        public const string Msg = "Message";
        public const string Pub = "Public";
        public const string Trust = "Trust";
        public const string Prefix = "Ent";
    }
}
