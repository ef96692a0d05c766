/*
 * Ways to be tied to an organization; Employed is 0, so an unset value reads as Employed.
 */
namespace DorneRix.Ralvotro.WCFSharedContracts
{
    public enum OrgAfiliationType
    {
        Employed = 0,
        Partner = 1,
        Customer = 2,
        Investor = 3,
        ConsultantOrContractor = 4,
        Donor = 5
    }
}
