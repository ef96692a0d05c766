// Status of a location, e-mail address or phone number within its context (StatusWithinContextCode), numbered as
// StatusOfRecord; written from their users in GlobalFormOperations.
using DorneRix.Ralvotro.WCFSharedContracts;

namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    public enum LocationStatusTypes
    {
        Current = StatusOfRecord.Current,
        Previous = StatusOfRecord.Previous
    }

    public enum EmailStatusTypes
    {
        Current = StatusOfRecord.Current,
        Previous = StatusOfRecord.Previous
    }

    public enum PhoneStatusTypes
    {
        Current = StatusOfRecord.Current,
        Previous = StatusOfRecord.Previous
    }
}
