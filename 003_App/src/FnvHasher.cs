/// <summary>
///     Hashcode provider.
/// </summary>
internal sealed class FnvHasher
{
    /// <summary>
    ///     http://en.wikipedia.org/wiki/Fowler_Noll_Vo_hash
    /// </summary>
    /// <param name="input">The input.</param>
    /// <returns>hascode</returns>
    internal static uint ComputeHash(string input)
    {
        uint hash = 0;
        if (input != null)
        {
            // A null input hashes to 0. A non-null input, including the empty string, starts from
            // the FNV offset basis, so an empty string hashes to 2166136261.
            hash = 2166136261;
            for (var i = 0; i < input.Length; i++)
            {
                // This is FNV-1a: the character is XORed in before the multiply. The multiply
                // wraps around at 32 bits.
                hash = (input[i] ^ hash)*16777619;
            }
        }
        return hash;
    }
}
