using Plugin.App.Enums;

namespace Plugin.App.Interfaces
{
    /// <summary>
    /// Reads and changes the point's pause and boost on the kitchen server.
    /// </summary>
    public interface IControlService
    {
        (PointStatus point, int minutes) GetStatus();

        void SetStatus(PointStatus desiredStatus, int minutes, PointStatus currentStatus = PointStatus.Normal);
    }
}
