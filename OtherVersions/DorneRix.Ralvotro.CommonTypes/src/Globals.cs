/*
 * Holds one static ValueHasher instance that all code in the process shares, created by the static
 * field initializer.
 */
using DorneRix.DynamicProcessing;
using System.Security.Cryptography.X509Certificates;

namespace DorneRix.Ralvotro.CommonTypes
{
    public class Globals
    {
       public static ValueHasher ValueHasherGeneric = new ValueHasher();


       #region Constructors

        public Globals()
       {
       }

        #endregion Constructors
    }
}
