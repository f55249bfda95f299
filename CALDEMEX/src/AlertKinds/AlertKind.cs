/*
 * Internal enum with two members: Zero is 0 and One is 1.
 */
namespace AlertKinds
{
    internal enum AlertKind
    {
        Zero,

        One
    }
}
