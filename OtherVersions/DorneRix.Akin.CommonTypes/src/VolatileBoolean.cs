/*
 * Wraps a volatile flag so reads and writes across threads see fresh values; as a struct, each
 * copy holds its own flag.
 */
namespace DorneRix.Akin.CommonTypes
{
    public struct VolatileBoolean
    {
        public volatile bool Value;
    }

}
