/*
 * Reverses byte order, so 0x12345678 becomes 0x78563412 and 0x1234 becomes 0x3412.
 */
namespace LorroZo.Core.Utils
{
    public static class TypeExtensions
    {
        public static int swap_bytes(this int value)
        {
            // Long masks widen the int; each mask strips sign-extended bits before shifting, and
            // the int cast keeps the low 32.
            return (int) ((((value & 0xff000000L) >> 0x18) | ((value & 0xff0000L) >> 8)) | ((value & 0xff00L) << 8) | ((value & 0xffL) << 0x18));
        }

        public static short swap_bytes(this short value)
        {
            return (short) ((((value & 0xff00L) >> 8) | ((value & 0xffL) << 8)));
        }
    }
}
