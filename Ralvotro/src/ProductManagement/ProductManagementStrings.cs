/*
 * Titles and messages the main window shows after activation, upgrade and store actions.
 */
namespace DorneRix.Ralvotro.ProductManagement
{
    /// <summary>
    /// Each value is const, so it is copied into calling assemblies at compile time, and a changed
    /// text needs those callers rebuilt.
    /// </summary>
    public static class ProductManagementStrings
    {
        public const string SuccessTitle = "RALVOTRO Activation";
        public const string ErrorTitle = "RALVOTRO Error";
        public const string ProductActivated = "RALVOTRO has been activated. Thank you!";
        /// <summary>
        /// The activation and upgrade failure texts differ only in their verb, and neither says
        /// which cause occurred: a refused key or an unreachable server.
        /// </summary>
        public const string NotActivactedError = "RALVOTRO could not be activated. The activation key was not accepted by the activation server, or the server could not be reached.";
        public const string NotUpgradedError = "RALVOTRO could not be upgraded. The activation key was not accepted by the activation server, or the server could not be reached.";
        public const string NoBrowserError = "No web browser could be started to open the online store.";
        public const string CannotAccessStoreError = "The online store cannot be accessed at the moment. Please try again later.";
    }
}
