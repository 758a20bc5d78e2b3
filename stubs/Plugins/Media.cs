// Stand-in for Plugin.Media: the camera and the gallery return the file the device was given.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize { Small, Medium, Large, Full }

    public enum CameraDevice { Rear, Front }

    public class Location
    {
    }

    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }
    }

    public class StoreCameraMediaOptions
    {
        public string Directory { get; set; }
        public bool SaveToAlbum { get; set; }
        public int MaxWidthHeight { get; set; }
        public int CompressionQuality { get; set; }
        public bool SaveMetaData { get; set; }
        public Location Location { get; set; }
        public CameraDevice DefaultCamera { get; set; }
        public bool AllowCropping { get; set; }
        public bool RotateImage { get; set; }
    }

    public class MediaFile : IDisposable
    {
        public MediaFile(string path) { Path = path; }

        public string Path { get; }

        public Stream GetStream()
        {
            return File.OpenRead(Path);
        }

        public void Dispose()
        {
        }
    }
}

namespace Plugin.Media
{
    using Plugin.Media.Abstractions;

    public class MediaImplementation
    {
        // What the camera or the gallery returns next; null when the user cancels.
        public string NextFile { get; set; }

        public bool IsCameraAvailable { get { return true; } }
        public bool IsTakePhotoSupported { get { return true; } }
        public bool IsPickPhotoSupported { get { return true; } }

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            return Task.FromResult(Take());
        }

        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null)
        {
            return Task.FromResult(Take());
        }

        MediaFile Take()
        {
            var file = NextFile;
            NextFile = null;
            return file == null ? null : new MediaFile(file);
        }
    }

    public static class CrossMedia
    {
        public static MediaImplementation Current { get; set; } = new MediaImplementation();
    }
}
