/*
 * Location address kinds numbered 11 to 15; the default value 0 has no name.
 */
namespace DorneRix.Ralvotro.WCFSharedContracts
{
    public enum LocationType
    {
        HomeLocationAddress = 11,
        PersonalMailingAddress = 12,
        BusinessLocationAddress = 13,
        BusinessMailingAddress = 14,
        WorkOfficeAddress = 15
    }
}
