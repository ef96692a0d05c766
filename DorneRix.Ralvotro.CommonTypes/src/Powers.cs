/*
 * Lookup tables of powers of ten from 10^0 upward, one array per unsigned width. The number in
 * each name is the array's length. TwentyPowers ends at 10^19, which still fits in a ulong.
 */
namespace DorneRix.Ralvotro.CommonTypes
{
    public static class Powers
    {
        public static ushort[] TwoPowers = new ushort[] { 1, 10 };
        public static ushort[] ThreePowers = new ushort[] { 1, 10, 100 };
        public static ushort[] FivePowers = new ushort[] { 1, 10, 100, 1000, 10000 };
        public static uint[] TenPowers = new uint[] { 1, 10, 100, 1000, 10000, 100000, 1000000, 10000000, 100000000, 1000000000 };
        public static ulong[] TwentyPowers = new ulong[] { 1, 10, 100, 1000, 10000, 100000, 1000000, 10000000,
            100000000, 1000000000, 10000000000, 100000000000, 1000000000000, 10000000000000,
            100000000000000, 1000000000000000, 10000000000000000, 100000000000000000, 1000000000000000000, 10000000000000000000 };
    }
}
