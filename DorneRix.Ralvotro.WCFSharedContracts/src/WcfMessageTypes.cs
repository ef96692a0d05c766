/*
 * Message kinds; NewEmailFileToIndex is the only member, with value 0.
 */
namespace DorneRix.Ralvotro.WCFSharedContracts
{
    public enum WcfMessageTypes
    {
        NewEmailFileToIndex
    }
}
