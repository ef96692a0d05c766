/*
 * Classifies a value as text or number, with number kinds split by sign and by whole versus
 * fractional; String is zero.
 */
using System;

namespace DorneRix.Ralvotro.CommonTypes
{
    public enum DataTypesGeneral
    {
        String = 0,
        NumberAny = 1,
        NumberAnyNonNegative = 2,
        NumberWhole = 3,
        NumberWholeNonNegative = 4,
        NumberFractional = 5,
        NumberFractionalNonNegative = 6
    }
}
