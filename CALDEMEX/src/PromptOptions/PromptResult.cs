/*
 * Dialog outcome enum: None is 0 and the default, Ok is 1 and Cancel is 2.
 */
namespace PromptOptions
{
    internal enum PromptResult
    {
        None,

        Ok,

        Cancel
    }
}
