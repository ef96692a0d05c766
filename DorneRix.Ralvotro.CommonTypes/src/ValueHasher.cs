using System;

namespace DorneRix.Ralvotro.CommonTypes
{
    /// <summary>
    /// Deterministic hashes of text, so stored hashes stay valid only while these formulas and the
    /// encoding are unchanged.
    /// </summary>
    public class ValueHasher
    {
        #region Members

        /// <summary>
        /// UTF-16 little-endian without BOM: each char is two bytes and the low byte comes first.
        /// </summary>
        System.Text.UnicodeEncoding unicodeEncoding = new System.Text.UnicodeEncoding(false, false);

        #endregion Members


        #region Methods

        /// <summary>
        /// Only works with A-Z, 1 through 0 and the - character.
        /// </summary>
        /// <param name="textualValueToHash"></param>
        /// <returns>ushort value.</returns>
        public virtual ushort GetHashAsUShortEnglish(string textualValueToHash)
        {
            // Null input throws on Length.
            string textualValueToHashPrime = textualValueToHash;
            ushort result = default(ushort);
            ushort char1 = default(ushort);
            ushort char2 = default(ushort);
            ushort char3 = default(ushort);
            ushort char2mult = default(ushort);
            ushort char3mult = default(ushort);

            // At most three chars; an empty string returns 0.
            if (textualValueToHashPrime.Length > 3)
            {
                throw new ArgumentOutOfRangeException("textualValueToHash.Length - A max length of 3 is only allowed.");
            }
            else if (textualValueToHashPrime.Length > 0)
            {
                byte[] bytes = this.unicodeEncoding.GetBytes(textualValueToHashPrime);
                // Over 6 bytes can only mean surrogate pairs, since 3 chars make 6 bytes.
                if (bytes.Length > 6)
                {
                    throw new Exception("The value being hashed contains non-english characters, and this method will only accept English characters!");
                }
                //The first one is always at index 0.
                char1 = Convert.ToUInt16(bytes[0]);
                if (textualValueToHashPrime.Length > 1)
                {
                    char2 = Convert.ToUInt16(bytes[2]);
                    if (textualValueToHashPrime.Length > 2)
                    {
                        char3 = Convert.ToUInt16(bytes[4]);
                    }
                    else
                    {
                        // A missing char counts as 1 rather than 0, so "A" and "A" plus a zero
                        // char differ.
                        char3 = 1;
                    }
                }
                else
                {
                    char2 = 1;
                }
                char2mult = (ushort)(char2 * Powers.ThreePowers[1]);
                char3mult = (ushort)(char3 * Powers.ThreePowers[2]);
                // The sum is truncated to 16 bits, so large values wrap.
                result = (ushort)(char3mult + char2mult + char1);
            }

            return result;
        }

        /// <summary>
        /// Think of a stock ticker... e.g. KO, AMZN, PETM
        /// This particular algorithm would probably have the best chance of not
        /// having a unique value hash to the same value.
        /// 
        /// What results is then XOR'd, which makes it harder to hash the resultant primary hash value...
        /// But this method is *NOT* meant to secure anything, since we need it to be consistent!
        /// </summary>
        /// <param name="textualValueToHash"></param>
        /// <param name="domainIdentifier"></param>
        /// <returns>int value.</returns>
        public virtual int GetHashAsIntUnicodeReverse(string textualValueToHash, string domainIdentifier)
        {
            // The domain is appended, so the same word hashes differently per domain; null parts
            // concatenate as empty.
            string textualValueToHashPrime = textualValueToHash + domainIdentifier;  // Add in the domain as well!
            uint result = default(uint);
            uint char1 = default(uint);
            uint char2 = default(uint);
            uint char3 = default(uint);
            uint byteIndex = 0;
            uint prevChar = 1;
            uint prevPrevChar = 1;
            bool prevValOdd = false;
            uint char1mult = default(uint);
            uint char2mult = default(uint);

            if (textualValueToHashPrime.Length > 0)
            {
                byte[] bytes = this.unicodeEncoding.GetBytes(textualValueToHashPrime);
                //We will get the bytes in reverse.
                byte[] reverseBytes = new byte[bytes.Length];
                int countDown = bytes.Length - 1;
                int reverseIndex = 0;
                for (int i = countDown; i > -1; i--)
                {
                    reverseBytes[reverseIndex] = bytes[i];
                    reverseIndex++;
                }
                bytes = reverseBytes;
                //The first char is always at index 0.
                char1 = Convert.ToUInt32(bytes[0]);
                if (textualValueToHashPrime.Length > 1)
                {
                    char2 = Convert.ToUInt32(bytes[2]);
                }
                else
                {
                    char2 = 1;
                }
                char1mult = char1 * Powers.TenPowers[1];
                char2mult = char2 * Powers.TenPowers[2];
                // Bytes are folded in blocks of 6; each block's result is weighted by the next
                // TenPowers entry, cycling back to the first.
                int cycle = 6;
                // cycleResult is not reset between blocks, so earlier blocks keep affecting later
                // ones.
                uint cycleResult = 1;
                bool cycleNumIsOdd = false;
                int powerCnt = 0;
                while (byteIndex < bytes.Length)
                {
                    // You could change this to a higher increment, e.g. +5, but I haven't quite figured out where the sweet spot is for even distribution.
                    for (int j = 0; j < cycle && byteIndex < bytes.Length; byteIndex++, j++)
                    {
                        char3 = Convert.ToUInt32(bytes[byteIndex]);
                        // Zero bytes, such as the high byte of ASCII chars, are skipped so they do
                        // not zero the product.
                        if (char3 > 0)
                        {
                            if (cycleNumIsOdd == false)
                            {
                                cycleResult = cycleResult * char3;
                                cycleNumIsOdd = true;
                            }
                            else
                            {
                                cycleResult = cycleResult * char3;
                                cycleNumIsOdd = false;
                            }
                            //Now just for added persnickity-ness...  Hope it doesn't overflow too much!
                            cycleResult = cycleResult - prevChar - (prevPrevChar * byteIndex) + (char1mult + char2mult + char1 + char2);
                            prevChar = char3;
                            if (prevValOdd == false)
                            {
                                // prevPrevChar is only updated on every other non-zero byte.
                                prevPrevChar = char3;
                                prevValOdd = true;
                            }
                            else
                            {
                                prevValOdd = false;
                            }
                        }
                    }
                    if (powerCnt >= Powers.TenPowers.Length)
                    {
                        powerCnt = 0;
                    }
                    result += cycleResult * Powers.TenPowers[powerCnt];
                    powerCnt++;
                }
            }
            // Add a binary XOR in the end, making it a larger pain to reverse engineer, and very fast to mask a value!!!
            return (int)result ^ 1;
        }


        /// <summary>
        /// Think of a stock ticker... e.g. KO, AMZN, PETM
        /// This particular algorithm would probably have the best chance of not
        /// having a unique value hash to the same value.
        /// 
        /// What results is then XOR'd, which makes it harder to hash the resultant primary hash value...
        /// But this method is *NOT* meant to secure anything, since we need it to be consistent!
        /// </summary>
        /// <param name="textualValueToHash"></param>
        /// <param name="domainIdentifier"></param>
        /// <returns>int value.</returns>
        public virtual int GetHashAsIntUnicode(string textualValueToHash, string domainIdentifier)
        {
            // Same scheme as the reverse variant but over bytes in natural order, so char1 and
            // char2 are low bytes of the first two chars.
            string textualValueToHashPrime = textualValueToHash + domainIdentifier;  // Add in the domain as well!
            uint result = default(uint);
            uint char1 = default(uint);
            uint char2 = default(uint);
            uint char3 = default(uint);
            uint byteIndex = 0;
            uint prevChar = 1;
            uint prevPrevChar = 1;
            bool prevValOdd = false;
            uint char1mult = default(uint);
            uint char2mult = default(uint);

            if (textualValueToHashPrime.Length > 0)
            {
                byte[] bytes = this.unicodeEncoding.GetBytes(textualValueToHashPrime);
                //The first char is always at index 0.
                char1 = Convert.ToUInt32(bytes[0]);
                if (textualValueToHashPrime.Length > 1)
                {
                    char2 = Convert.ToUInt32(bytes[2]);
                }
                else
                {
                    char2 = 1;
                }
                char1mult = char1 * Powers.TenPowers[1];
                char2mult = char2 * Powers.TenPowers[2];
                int cycle = 6;
                uint cycleResult = 1;
                bool cycleNumIsOdd = false;
                int powerCnt = 0;
                while (byteIndex < bytes.Length)
                {
                    // You could change this to a higher increment, e.g. +5, but I haven't quite figured out where the sweet spot is for even distribution.
                    for (int j = 0; j < cycle && byteIndex < bytes.Length; byteIndex++, j++)
                    {
                        char3 = Convert.ToUInt32(bytes[byteIndex]);
                        if (char3 > 0)
                        {
                            if (cycleNumIsOdd == false)
                            {
                                cycleResult = cycleResult * char3;
                                cycleNumIsOdd = true;
                            }
                            else
                            {
                                cycleResult = cycleResult * char3;
                                cycleNumIsOdd = false;
                            }
                            //Now just for added persnickity-ness...  Hope it doesn't overflow too much!
                            cycleResult = cycleResult - prevChar - (prevPrevChar * byteIndex) + (char1mult + char2mult + char1 + char2);
                            prevChar = char3;
                            if (prevValOdd == false)
                            {
                                prevPrevChar = char3;
                                prevValOdd = true;
                            }
                            else
                            {
                                prevValOdd = false;
                            }
                        }
                    }
                    if (powerCnt >= Powers.TenPowers.Length)
                    {
                        powerCnt = 0;
                    }
                    result += cycleResult * Powers.TenPowers[powerCnt];
                    powerCnt++;
                }
            }
            // Add a binary XOR in the end, making it a larger pain to reverse engineer, and very fast to mask a value!!!
            return (int)result ^ 1;
        }

        /// <summary>
        /// 64-bit variant using TwentyPowers; the per-byte values stay uint, so only the products
        /// and sum are 64-bit.
        /// </summary>
        public virtual long GetHashAsLongUnicode(string textualValueToHash, string domainIdentifier)
        {
            string textualValueToHashPrime = textualValueToHash + domainIdentifier;  // Add in the domain as well!
            UInt64 result = default(UInt64);
            uint char1 = default(uint);
            uint char2 = default(uint);
            uint char3 = default(uint);
            uint byteIndex = 0;
            uint prevChar = 1;
            uint prevPrevChar = 1;
            bool prevValOdd = false;
            UInt64 char1mult = default(UInt64);
            UInt64 char2mult = default(UInt64);

            if (textualValueToHashPrime.Length > 0)
            {
                byte[] bytes = this.unicodeEncoding.GetBytes(textualValueToHashPrime);
                //The first char is always at index 0.
                char1 = Convert.ToUInt32(bytes[0]);
                if (textualValueToHashPrime.Length > 1)
                {
                    char2 = Convert.ToUInt32(bytes[2]);
                }
                else
                {
                    char2 = 1;
                }
                char1mult = char1 * Powers.TwentyPowers[1];
                char2mult = char2 * Powers.TwentyPowers[2];
                int cycle = 6;
                UInt64 cycleResult = 1;
                bool cycleNumIsOdd = false;
                int powerCnt = 0;
                while (byteIndex < bytes.Length)
                {
                    // You could change this to a higher increment, e.g. +5, but I haven't quite figured out where the sweet spot is for even distribution.
                    for (int j = 0; j < cycle && byteIndex < bytes.Length; byteIndex++, j++)
                    {
                        char3 = Convert.ToUInt32(bytes[byteIndex]);
                        if (char3 > 0)
                        {
                            if (cycleNumIsOdd == false)
                            {
                                cycleResult = cycleResult * char3;
                                cycleNumIsOdd = true;
                            }
                            else
                            {
                                cycleResult = cycleResult * char3;
                                cycleNumIsOdd = false;
                            }
                            //Now just for added persnickity-ness...  Hope it doesn't overflow too much!
                            cycleResult = cycleResult - prevChar - (prevPrevChar * byteIndex) + (char1mult + char2mult + char1 + char2);
                            prevChar = char3;
                            if (prevValOdd == false)
                            {
                                prevPrevChar = char3;
                                prevValOdd = true;
                            }
                            else
                            {
                                prevValOdd = false;
                            }
                        }
                    }
                    if (powerCnt >= Powers.TwentyPowers.Length)
                    {
                        powerCnt = 0;
                    }
                    result += cycleResult * Powers.TwentyPowers[powerCnt];
                    powerCnt++;
                }
            }
            // Add a binary XOR in the end, making it a larger pain to reverse engineer, and very fast to mask a value!!!
            return (long)result ^ 1;
        }

        #endregion Methods
    }
}
