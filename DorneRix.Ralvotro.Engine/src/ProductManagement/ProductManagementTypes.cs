/*
 * Plain data types for product management. SystemInfo carries the update server's reply that
 * ProductActivation.GetSystemInfo returns to ProductUpdate: latest, mandatory and updater
 * versions, the download location, and the name and SHA-256 hash of each update file. SystemInfo
 * and ProductInformation start every string empty, while ServerSettings leaves its strings null.
 */
using System;
using System.ServiceModel;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.Engine;
using DorneRix.Ralvotro.WCFSharedContracts;
namespace DorneRix.Ralvotro.Engine.ProductManagement
{
    /// <summary>
    /// Engine Server Setting Class
    /// </summary>
    public class ServerSettings
    {
        /// <summary>
        /// ServerSettings Class Constructor
        /// </summary>
        public ServerSettings()
        {
        }

        /// <summary>
        /// Gets or sets Server SystemTime
        /// </summary>
        public DateTime SystemTime
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets Update Version
        /// </summary>
        public Version UpdateVersion
        {
            // Held as System.Version, unlike the version strings in SystemInfo that ProductUpdate
            // parses itself.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets Download Location
        /// </summary>
        public string DownloadLocation
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets New Document Location
        /// </summary>
        public string NewDocumentLocation
        {
            get;
            set;
        }
    }
}
namespace DorneRix.Ralvotro.Engine.ProductManagement
{
    /// <summary>
    /// Product Information Class
    /// </summary>
    public class ProductInformation
    {
        /// <summary>
        /// ProductInformation Class Constructor
        /// </summary>
        public ProductInformation()
        {
            // All strings start empty so readers see "" rather than null for values never set.
            this.UserID = string.Empty;
            this.ProductCode = string.Empty;
            this.SKU = string.Empty;
            this.Version = string.Empty;
            this.SeqNumber = string.Empty;
        }

        /// <summary>
        /// Gets or sets User ID
        /// </summary>
        public string UserID
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets Product Code
        /// </summary>
        public string ProductCode
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets SKU
        /// </summary>
        public string SKU
        {
            get;
            set;
        }
        /// <summary>
        /// Gets or sets Version
        /// </summary>
        public string Version
        {
            get;
            set;
        }
        /// <summary>
        /// Gets or sets Sequence Number
        /// </summary>
        public string SeqNumber
        {
            get;
            set;
        }
    }
}
namespace DorneRix.Ralvotro.Engine.ProductManagement
{
    internal class SystemInfo
    {
        /// <summary>
        /// SystemInfo Class Constructor
        /// </summary>
        public SystemInfo()
        {
            // Every string starts empty, never null; ProductUpdate reads an empty MandatoryUpdate
            // as no mandatory version and an empty UpdateInitFileName as keeping its default name.
            this.UpdaterVersion = string.Empty;
            this.ApplicationVersion = string.Empty;
            this.DownloadLocation = string.Empty;
            this.UpdateFileName = string.Empty;
            this.UpdateFileHash = string.Empty;
            this.UpdateMsiFileName = string.Empty;
            this.UpdateMsiFileHash = string.Empty;

            this.UpdateInitFileName = string.Empty;
            this.UpdateInitFileHash = string.Empty;

            this.ServerStatus = string.Empty;
            this.PostStatus = string.Empty;
            this.CheckInterval = string.Empty;
            this.MandatoryUpdate = string.Empty;
        }

        /// <summary>
        /// Gets or sets System Time
        /// </summary>
        public DateTime SystemTime
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets Updater Version
        /// </summary>
        public string UpdaterVersion
        {
            // Parsed as System.Version and compared with the entry assembly's version to decide
            // whether an existing updater file is downloaded again.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets Ralvotro Software Version
        /// </summary>
        public string ApplicationVersion
        {
            // An empty value makes ProductUpdate treat the reply as a connection error; otherwise
            // it is both the version offered and the string compared with the version the user
            // declined.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets Updater Download Location
        /// </summary>
        public string DownloadLocation
        {
            // Joined directly to each file name to form the download address, so it must end with
            // a separator.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets Updater file name
        /// </summary>
        public string UpdateFileName
        {
            // Must be a bare file name, since ProductUpdate appends it to a local folder path and
            // rejects anything else.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets Updater file hash
        /// </summary>
        public string UpdateFileHash
        {
            // Hex SHA-256 of the whole file, compared ignoring case; an empty value makes the
            // download fail as corrupted.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets MSI file name
        /// </summary>
        public string UpdateMsiFileName
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets Updater MSI file hash
        /// </summary>
        public string UpdateMsiFileHash
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets Updater Info file name
        /// </summary>
        public string UpdateInitFileName
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets Updater Info file hash
        /// </summary>
        public string UpdateInitFileHash
        {
            get;
            set;
        }


        /// <summary>
        /// Update Server Auto Post Status
        /// </summary>
        public string ServerStatus
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets Post Status
        /// </summary>
        public string PostStatus
        {
            get;
            set;
        }
        public string CheckInterval
        {
            get;
            set;
        }

        /// <summary>
        /// A version string; a running version at or below it turns an available update into a
        /// mandatory one.
        /// </summary>
        public string MandatoryUpdate
        {
            get;
            set;
        }
    }
}
