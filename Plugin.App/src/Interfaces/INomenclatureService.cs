namespace Plugin.App.Interfaces
{
    /// <summary>
    /// Sends the terminal's menu to the kitchen server.
    /// </summary>
    public interface INomenclatureService
    {
        void TrySendCategories();

        void TrySendItems();
    }
}
