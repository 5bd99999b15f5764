namespace Plugin.Sdk.Interfaces
{
    /// <summary>
    /// The plugin's fixed values.
    /// </summary>
    public interface IGeneralConstantsService
    {
    }
}
