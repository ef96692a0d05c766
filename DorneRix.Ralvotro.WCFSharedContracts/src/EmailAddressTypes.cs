// E-mail address kinds as the forms name them; the numbers are EmailAddressType's, the values stored as TypeWithinContextCode.
namespace DorneRix.Ralvotro.WCFSharedContracts
{
    public enum EmailAddressTypes
    {
        Personal = (int)EmailAddressType.Personal,
        Business = (int)EmailAddressType.Business
    }
}
