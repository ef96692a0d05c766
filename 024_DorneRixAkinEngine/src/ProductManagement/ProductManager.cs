using System.Security.Cryptography;
using System.Windows;
using System.Windows.Forms;
using DorneRix.Akin.CommonTypes;
using DorneRix.Akin.Engine.Data;
using DorneRix.Akin.ProcessManagement;
using DorneRix.Akin.WCFSharedContracts;
using Form = System.Windows.Forms.Form;
using RegistryHive = Microsoft.Win32.RegistryHive;
using RegistryKey = Microsoft.Win32.RegistryKey;
using RegistryView = Microsoft.Win32.RegistryView;

namespace DorneRix.Akin.Engine.ProductManagement
{
    public enum ActivationStatus
    {
        NotActivated,
        TestActivated,
        FullActivated,
        /// <summary>
        /// A key the engine had accepted before but that is no longer valid, which differs from
        /// NotActivated.
        /// </summary>
        DeactivatedKey
    }

    public enum RequestResult
    {
        RequestSucceeded,
        RequestCanceled,
        InvalidActivationKey,
        WebConnectionError,
        RegistryUpdateError,
        RegistryEntryNotExist,
        /// <summary>
        /// Shared by activation requests and update checks, so callers test the returned value and
        /// never rely on an exception.
        /// </summary>
        FileCorrupted,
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
        /// <summary>
        /// Unlike UpdateAvailable, the host should not let the user skip this update.
        /// </summary>
        MandatoryUpdateAvailable,
        FileCorrupted,
        WebConnectionError,
        GenericError,
    }
}
