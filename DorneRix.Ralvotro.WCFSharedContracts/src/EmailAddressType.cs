/*
 * Kinds of email address; the values start at 1, so 0 has no name.
 */
namespace DorneRix.Ralvotro.WCFSharedContracts
{
    public enum EmailAddressType
    {
        Personal = 1,
        Business = 2
    }
}
