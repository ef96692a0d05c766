namespace DorneRix.Ralvotro.SearchMatch
{
    public enum TermEntryType
    {
        GenericTerm = 0,
        Abbreviation = 1,
        //This corresponds to a DomainEncodedItem, which means that the underlying string
        //has been prepended with its first and last character before encoding. 
        FirstLastCharOfTermDomainEncoded = 2,
        // The name the engine uses for a plain term.
        Normal = GenericTerm
    }
}
