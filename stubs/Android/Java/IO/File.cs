// Stand-in for Java's file handle (Java.IO), written for this project.
namespace Java.IO
{
    /// <summary>
    /// A path on the host's disk.
    /// </summary>
    public class File : Java.Lang.Object
    {
        public File(string path)
        {
            Path = path;
        }

        public string Path { get; }
    }
}
