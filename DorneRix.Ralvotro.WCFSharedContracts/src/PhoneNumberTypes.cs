// Phone number kinds as the forms name them; the numbers are PhoneNumberType's, the values stored as TypeWithinContextCode.
namespace DorneRix.Ralvotro.WCFSharedContracts
{
    public enum PhoneNumberTypes
    {
        PhoneHome = (int)PhoneNumberType.HomePhone,
        PhoneBusiness = (int)PhoneNumberType.BusinessPhone,
        PhoneWork = (int)PhoneNumberType.WorkPhone,
        PhoneMobile = (int)PhoneNumberType.MobilePhone,
        FaxHome = (int)PhoneNumberType.HomeFax,
        FaxBusiness = (int)PhoneNumberType.BusinessFax,
        PhoneCar = (int)PhoneNumberType.CarPhone,
        PhonePager = (int)PhoneNumberType.Pager
    }
}
