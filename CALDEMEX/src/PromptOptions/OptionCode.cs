/*
 * Uint enum starting at 1, so Three is 3 and the default value 0 has no name.
 */
namespace PromptOptions
{
    internal enum OptionCode : uint
    {
        One = 1u,

        Two,

        Three
    }
}
