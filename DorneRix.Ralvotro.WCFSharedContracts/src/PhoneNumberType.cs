/*
 * Phone number kinds numbered 3 to 10; the default value 0 has no name.
 */
namespace DorneRix.Ralvotro.WCFSharedContracts
{
    public enum PhoneNumberType
    {
        HomePhone = 3,
        BusinessPhone = 4,
        WorkPhone = 5,
        MobilePhone = 6,
        HomeFax = 7,
        BusinessFax = 8,
        CarPhone = 9,
        Pager = 10
    }
}
