// Stand-in for the Xamarians.CropImage package: crops a picture with SkiaSharp into a new JPEG
// under the temp folder. Square keeps the centre square; None keeps the whole picture.
using System;
using System.IO;
using System.Threading.Tasks;
using SkiaSharp;

namespace Xamarians.CropImage
{
    public enum CropRatioType
    {
        None,
        Square
    }

    public class CropResult
    {
        public bool IsSuccess { get; set; }
        public string FilePath { get; set; }
    }

    public class CropImageService
    {
        public static CropImageService Instance { get; } = new CropImageService();

        public Task<CropResult> CropImage(string filePath, CropRatioType ratioType = CropRatioType.None)
        {
            using (var image = SKImage.FromEncodedData(filePath))
            {
                if (image == null)
                {
                    return Task.FromResult(new CropResult { IsSuccess = false });
                }
                var area = SKRectI.Create(image.Width, image.Height);
                if (ratioType == CropRatioType.Square)
                {
                    int side = Math.Min(image.Width, image.Height);
                    area = SKRectI.Create((image.Width - side) / 2, (image.Height - side) / 2, side, side);
                }
                string path = Path.Combine(Path.GetTempPath(), "CROP_" + Guid.NewGuid().ToString("N") + ".jpg");
                using (var cropped = image.Subset(area))
                using (var data = cropped.Encode(SKEncodedImageFormat.Jpeg, 90))
                using (var file = File.Create(path))
                {
                    data.SaveTo(file);
                }
                return Task.FromResult(new CropResult { IsSuccess = true, FilePath = path });
            }
        }
    }
}
