/*
 * Pairs a string value with an integer position given at construction; both properties remain
 * settable afterwards.
 */
namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    public class SearchListValueItem
    {
        public string Value { get; set; }
        public int OrigPosition { get; set; }

        public SearchListValueItem(string setValue, int setOrigPosition)
        {
            Value = setValue;
            OrigPosition = setOrigPosition;
        }
    }
}
