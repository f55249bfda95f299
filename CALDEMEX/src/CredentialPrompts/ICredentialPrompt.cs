/*
 * Contract for a disposable credential dialog. Its text, options and credential fields are
 * read-write properties, and ShowDialog and ShowDialogForOwner report the outcome as a
 * PromptResult.
 */
namespace CredentialPrompts
{
    internal interface ICredentialPrompt : System.IDisposable
    {
        #region Methods

        PromptOptions.PromptResult ShowDialog();

        /// <summary>
        /// Works like ShowDialog but also takes a native owner handle as an IntPtr.
        /// </summary>
        PromptOptions.PromptResult ShowDialogForOwner(System.IntPtr ownerHandle);

        #endregion

        #region Properties

        string Username { get; set; }
        string Password { get; set; }
        System.Security.SecureString SecurePassword { get; set; }
        string Title { get; set; }
        string Message { get; set; }
        bool SaveChecked { get; set; }

        bool GenericCredentials { get; set; }

        bool ShowSaveCheckBox { get; set; }

        int ErrorCode { get; set; }

        #endregion
    }
}
