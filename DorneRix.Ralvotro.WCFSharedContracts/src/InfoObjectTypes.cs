/*
 * Numbers the kinds of info object from 0 to 11 and adds alias names that share those numbers.
 * Because names such as TopicObject and Topic hold the same value, Enum.ToString may return either
 * one, so compare by value, not by name.
 */
namespace DorneRix.Ralvotro.WCFSharedContracts
{
    public enum InfoObjectTypes
    {
        Unspecified = 0,
        Topic = 1,
        Item = 2,
        Email = 3,
        EmailAddress = 4,
        Person = 5,
        Organization = 6,
        Location = 7,
        PhoneNumber = 8,
        Task = 9,
        Note = 10,
        Event = 11,
        // Names the callers use for the same kinds of object
        None = Unspecified,
        NotSet = Unspecified,
        TopicObject = Topic,
        SearchFacet = Topic,
        PackagedPhysicalFile = Topic,
        Informational = Topic,
        ItemObject = Item,
        ItemKeyPhrase = Item,
        ActionItem = Item,
        Todo = Task,
    }
}
