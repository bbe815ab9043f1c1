/*
 * Enumerates four symmetric cipher algorithms as selectable choices.
 */
namespace SyveTix.Classes
{
    public enum CryptProvider {
        /// <summary>
        /// Values default to 0–3 in this order, so reordering changes their numbers.
        /// </summary>
        Rijndael, RC2, DES, TripleDES
    }
}
