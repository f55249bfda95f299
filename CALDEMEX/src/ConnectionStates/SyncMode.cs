/*
 * Internal two-value enum: Zero is 0 and the default, and One is 1.
 */
namespace ConnectionStates
{
    internal enum SyncMode
    {
        Zero,

        One
    }
}
