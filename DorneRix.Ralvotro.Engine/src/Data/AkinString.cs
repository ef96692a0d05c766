/*
 * Wraps a string so it can serve as a value-compared key: two instances are equal when their texts
 * are equal by ordinal comparison, and the hash comes from the shared value hasher.
 */
using System;

namespace DorneRix.Ralvotro.Engine.Data
{
    /// <summary>
    /// Wraps a string so it can be compared and hashed by its text.
    /// </summary>
    public class AkinString : IEquatable<AkinString>
    {
        /// <summary>
        /// String for search key comparisons.
        /// </summary>
        public string TextString
        {
            get
            {
                return this.textString;
            }

            set
            {
                this.textString = value;
            }
        }

        private string textString;

        public AkinString(string setString)
        {
            this.textString = setString;
        } // End Constructor


        /// <summary>
        /// Only another AkinString can be equal. Two instances whose text is null are equal, since
        /// == on two null strings is true.
        /// </summary>
        public override bool Equals(Object obj)
        {
            if (obj == null)
            {
                return false;
            }

            var otherString = obj as AkinString;
            if (otherString == null)
            {
                return false;
            }

            return (otherString.TextString == this.textString);
        }

        public bool Equals(AkinString obj)
        {
            if (obj == null)
            {
                return false;
            }

            return (obj.TextString == this.textString);
        }

        /// <summary>
        /// Null and empty text both hash to 0 and are not equal to each other, which is allowed for
        /// hashes. If TextString changes while the instance is a key in a hashed collection, the
        /// entry stays filed under its old hash.
        /// </summary>
        public override int GetHashCode()
        {
            if (String.IsNullOrEmpty(this.textString))
            {
                return 0;
            }

            var hashInt = CommonTypes.Globals.ValueHasherGeneric.GetHashAsIntUnicodeReverse(this.textString, string.Empty);

            return hashInt;
        }


    } // End Class
}
