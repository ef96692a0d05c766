/*
 * Names positions from Left to Right, plus Anywhere as the zero value.
 */
namespace DorneRix.Ralvotro.CommonTypes
{
    public enum AspectLocationDomains
    {
        Anywhere = 0,
        Left     = 1,
        MidLeft = 2,
        Middle = 3,
        MidAny = 4,
        MidRight  = 5,
        Right  = 6
    }
}
