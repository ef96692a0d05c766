// Which context menu FactoryFormsAndControls gives a new items list; written from its callers.
namespace DorneRix.Ralvotro.CommonOperationsAndControls
{
    public enum ContextMenuStripTypes
    {
        /// <summary>
        /// The caller sets its own menu (the recent items window).
        /// </summary>
        RecentOpenHandled
    }
}
