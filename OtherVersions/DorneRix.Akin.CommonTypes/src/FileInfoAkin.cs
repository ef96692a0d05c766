/*
 * File metadata record that also caches the upper-case form of its extension, so repeated reads do
 * not convert the string again.
 */
using System;
using System.Collections.Generic;

namespace DorneRix.Akin.CommonTypes
{
    /// <summary>
    /// FileInfo information generically sourced from the FileSystemData project
    /// </summary>
    public class FileInfoAkin
    {
        private string fileExtension;
        /// <summary>
        /// Cached result of FileExtensionUpper; null means it has not been computed since the
        /// extension was last set.
        /// </summary>
        private string fileExtUpper;

        public string FileName { get; set; }
        public string FullPath { get; set; }
        public long Size { get; set; }
        public DateTime LastWriteTime { get; set; }
        public DateTime CreationTime { get; set; }
        public List<FileInfoType> FileInfoTypes { get; set; }

        public string FileExtension
        {
            get { return this.fileExtension; }
            // Clearing the cache here stops FileExtensionUpper from returning the upper-case form
            // of an older extension.
            set { this.fileExtension = value; this.fileExtUpper = null; }
        }

        public string FileExtensionUpper
        {
            get 
            {
                // A null extension gives a null result, and nothing is cached.
                if (this.fileExtension != null)
                {
                    if (this.fileExtUpper == null)
                    {
                        // ToUpperInvariant keeps the result independent of the current culture;
                        // for example ".jpg" becomes ".JPG" and stays cached until FileExtension
                        // is set again.
                        this.fileExtUpper = this.fileExtension.ToUpperInvariant();
                    }

                    return this.fileExtUpper;
                }
                else
                {
                    return null;
                }
            }
        }
    }
}
