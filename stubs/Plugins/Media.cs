// Stand-in for Xam.Plugin.Media (not served here). The camera is a device this machine lacks:
// TakePhotoAsync records the request and answers as a camera whose user cancelled, with no photo.
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
    public class StoreCameraMediaOptions
    {
        public string Directory { get; set; }
        public string Name { get; set; }
    }

    public class MediaFile
    {
        public string Path { get; set; }
    }

    public class MediaImplementation
    {
        public List<StoreCameraMediaOptions> Requests { get; } = new List<StoreCameraMediaOptions>();

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            Requests.Add(options);
            return Task.FromResult<MediaFile>(null);
        }
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static MediaImplementation Current { get; } = new MediaImplementation();
    }
}
