/*
 * Internal three-value enum: Zero is 0, One is 1 and Two is 2.
 */
namespace LogLevels
{
    internal enum CacheMode
    {
        Zero,

        One,

        Two
    }
}
