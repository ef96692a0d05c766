// Address kinds as the forms name them; the numbers are LocationType's, the values stored as TypeWithinContextCode.
namespace DorneRix.Ralvotro.WCFSharedContracts
{
    public enum LocationTypes
    {
        Home = (int)LocationType.HomeLocationAddress,
        Mailing = (int)LocationType.PersonalMailingAddress,
        Business = (int)LocationType.BusinessLocationAddress,
        BusinessMailing = (int)LocationType.BusinessMailingAddress,
        Office = (int)LocationType.WorkOfficeAddress
    }
}
