/*
 * Internal three-value enum: Zero is 0, One is 1 and Two is 2.
 */
namespace ConnectionStates
{
    internal enum ConnectionState
    {
        Zero,

        One,

        Two
    }
}
