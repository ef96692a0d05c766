/*
 * Holds five descriptive strings for a product installation: user, product code, SKU, version and
 * sequence number. The constructor sets each one to an empty string, so a new instance has no null
 * fields.
 */
using System;

namespace DorneRix.Ralvotro.Engine.ProductManagement
{
    public class ProductInformation
    {
        public string UserID
        {
            get;
            set;
        }

        public string ProductCode
        {
            get;
            set;
        }

        public string SKU
        {
            get;
            set;
        }

        public string Version
        {
            get;
            set;
        }

        public string SeqNumber
        {
            get;
            set;
        }

        public ProductInformation()
        {
            UserID = string.Empty;
            ProductCode = string.Empty;
            SKU = string.Empty;
            Version = string.Empty;
            SeqNumber = string.Empty;
        }
    }
}
