namespace Plugin.Sdk.Wpf.Interfaces
{
    public interface IDialogService
    {
        /// <summary>
        /// Shows a message with a single button that closes it.
        /// </summary>
        void ShowNotification(string title, string message, string button);
    }
}
