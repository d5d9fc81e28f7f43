// Stand-in for Plugin.Media (not served here): the photo picker and the camera read a file path as the next
// line; an empty line is a cancelled pick.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
    /// <summary>
    /// Unlike Plugin.Media, both pick calls read a path from the console and ignore their options;
    /// an empty or nonexistent path gives null.
    /// </summary>
    public enum PhotoSize { Small, Medium, Large, Full }
    public enum CameraDevice { Rear, Front }

    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }
    }

    public class StoreCameraMediaOptions : PickMediaOptions
    {
        public string Directory { get; set; }
        public string Name { get; set; }
        public CameraDevice DefaultCamera { get; set; }
        public int CompressionQuality { get; set; }
        public bool SaveMetaData { get; set; }
    }

    public class MediaFile
    {
        public MediaFile(string path) { Path = path; }
        public string Path { get; }
        public Stream GetStream() => File.OpenRead(Path);
    }
}

namespace Plugin.Media
{
    public class CrossMedia
    {
        public static CrossMedia Current { get; } = new CrossMedia();

        public Task<bool> Initialize() => Task.FromResult(true);

        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null) => Ask("galeria: caminho da foto (vazio cancela)");

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) => Ask("câmera: caminho da foto (vazio cancela)");

        static Task<MediaFile> Ask(string prompt)
        {
            Console.WriteLine(prompt);
            var path = Console.ReadLine()?.Trim();
            Console.WriteLine("< " + path);
            return Task.FromResult(string.IsNullOrEmpty(path) || !File.Exists(path) ? null : new MediaFile(path));
        }
    }
}
