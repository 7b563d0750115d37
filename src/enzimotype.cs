/*
 * Four bytes stored as two start and end pairs.
 */
namespace ColList
{
    public struct enzimotype
    {
        public byte codeh_star;
        public byte codeh_end;
        public byte codel_star;
        public byte codel_end;
    }
}
