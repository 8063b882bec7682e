namespace QuanoVio.Services
{
    /// <summary>
    /// Services that the platform implements and registers with DependencyService.
    /// </summary>
    public interface INativeHelper
    {
        void CloseApplication();
    }

    public interface IGPSLocationHelper
    {
        void DisplayLocationSettingsRequest();
    }

    public interface IImageResizer
    {
        byte[] ResizeImage(byte[] imageData);
    }

    public interface IListenToSmsRetriever
    {
        void ListenToSmsRetriever();
    }
}
