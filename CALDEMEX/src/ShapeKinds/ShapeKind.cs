/*
 * Internal three-value enum: Zero is 0 and the default, and Two is 2.
 */
namespace ShapeKinds
{
    internal enum ShapeKind
    {
        Zero,

        One,

        Two
    }
}
