namespace DorneRix.Ralvotro.SearchMatch
{
    /// <summary>
    /// This issues status change notifications to whomever is listening...
    /// </summary>
    /// <param name="newStatus"></param>
    public delegate void StatusChanged(StatusOfIndex newStatus);
}
