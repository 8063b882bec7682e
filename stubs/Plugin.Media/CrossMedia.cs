// Stand-in for the Plugin.Media package (the device camera): each TakePhotoAsync draws a new
// random picture with SkiaSharp and saves it as a JPEG in a new file under the temp folder.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;
using SkiaSharp;

namespace Plugin.Media.Abstractions
{
    public enum CameraDevice
    {
        Rear,
        Front
    }

    public enum PhotoSize
    {
        Small,
        Medium,
        Large,
        Full
    }

    public class StoreCameraMediaOptions
    {
        public bool AllowCropping { get; set; }
        public CameraDevice DefaultCamera { get; set; }
        public PhotoSize PhotoSize { get; set; }
        public int CompressionQuality { get; set; } = 100;
    }

    public class MediaFile
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }
    }

    public interface IMedia
    {
        bool IsCameraAvailable { get; }
        bool IsTakePhotoSupported { get; }
        Task<bool> Initialize();
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new DrawingCamera();
    }

    internal class DrawingCamera : IMedia
    {
        /// <summary>
        /// This is always true here, while in Plugin.Media it depends on the device.
        /// </summary>
        public bool IsCameraAvailable => true;
        public bool IsTakePhotoSupported => true;

        public Task<bool> Initialize()
        {
            return Task.FromResult(true);
        }

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            // Small gives 640 by 480 and every other size gives 1280 by 960, unlike Plugin.Media,
            // which scales the camera's picture per size. AllowCropping and DefaultCamera are
            // ignored.
            int width = options.PhotoSize == PhotoSize.Small ? 640 : 1280;
            int height = options.PhotoSize == PhotoSize.Small ? 480 : 960;
            var random = Random.Shared;
            string path = Path.Combine(Path.GetTempPath(), "IMG_" + Guid.NewGuid().ToString("N") + ".jpg");

            using (var surface = SKSurface.Create(new SKImageInfo(width, height)))
            using (var paint = new SKPaint { IsAntialias = true })
            {
                surface.Canvas.Clear(RandomColor(random));
                for (int i = 0; i < 12; i++)
                {
                    paint.Color = RandomColor(random);
                    surface.Canvas.DrawCircle(random.Next(width), random.Next(height), random.Next(20, height / 3), paint);
                }
                using (var image = surface.Snapshot())
                using (var data = image.Encode(SKEncodedImageFormat.Jpeg, options.CompressionQuality))
                using (var file = File.Create(path))
                {
                    data.SaveTo(file);
                }
            }
            return Task.FromResult(new MediaFile(path));
        }

        static SKColor RandomColor(Random random)
        {
            return new SKColor((byte)random.Next(256), (byte)random.Next(256), (byte)random.Next(256));
        }
    }
}
