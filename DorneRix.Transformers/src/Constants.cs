/*
 * Declares an empty public Constants class in the transformers namespace.
 */
using Akin = DorneRix.Ralvotro;

namespace DorneRix.Transformers
{
    public class Constants
    {
    }
}
