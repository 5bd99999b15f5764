namespace Plugin.App.Enums
{
    /// <summary>
    /// State of the point on the kitchen server.
    /// </summary>
    public enum PointStatus
    {
        Unconfigured,
        Normal,
        Stopped,
        Boosted
    }
}
