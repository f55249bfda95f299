/*
 * Internal enum backed by uint, with Zero through Four taking the values 0 through 4.
 */
namespace PriorityLevels
{
    internal enum PriorityLevel : uint
    {
        Zero,
        One,
        Two,
        Three,
        Four
    }
}
