/*
 * Shared constants; Space is the one-character string WordWithRelations uses to mark phrases.
 */
namespace DorneRix.Ralvotro.CommonTypes
{
    public static class Constants
    {
        public const string Space = " ";
    }
}
