/*
 * Declares the status and result values that product management uses for activation, requests and
 * update checks; an UpdateStatusResultTypes value reaches the host through
 * NotifyHostProductUpdateStatusDelegate.
 */
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Forms;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.Engine.Data;
using DorneRix.Ralvotro.ProcessManagement;
using DorneRix.Ralvotro.WCFSharedContracts;
using Form = System.Windows.Forms.Form;
using RegistryHive = Microsoft.Win32.RegistryHive;
using RegistryKey = Microsoft.Win32.RegistryKey;
using RegistryView = Microsoft.Win32.RegistryView;

namespace DorneRix.Ralvotro.Engine.ProductManagement
{
    /// <summary>
    /// No member has an explicit value, so they number 0 to 4 in declaration order, and reordering
    /// them changes each member's integer value.
    /// </summary>
    public enum ActivationStatus
    {
        NotActivated,
        TestActivated,
        FullActivated,
        DeactivatedKey,
        UpgradeIsActivated
    }

    /// <summary>
    /// FileCorrupted and WebConnectionError here are separate from the same-named
    /// UpdateStatusResultTypes members and convert only with casts.
    /// </summary>
    public enum RequestResult
    {
        RequestSucceeded,
        RequestCanceled,
        InvalidActivationKey,
        WebConnectionError,
        RegistryUpdateError,
        RegistryEntryNotExist,
        FileCorrupted,
        NoOperation,
    }

    public enum ProductStatus
    {
        Activated,
        TestActivated,
        EvalPeriod,
        Expired,
        Deactivated
    }
    /// <summary>
    /// Return results from update check
    /// </summary>
    public enum UpdateStatusResultTypes
    {
        NoUpdateAvailable,
        UpdateAvailable,
        MandatoryUpdateAvailable,
        FileCorrupted,
        WebConnectionError,
        GenericError,
        RequestSentWithErrors,
    }
}
