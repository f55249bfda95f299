/*
 * Internal three-value enum: Zero is 0, One is 1 and Two is 2.
 */
namespace CredentialPrompts
{
    internal enum PromptChoice
    {
        Zero,

        One,

        Two
    }
}
