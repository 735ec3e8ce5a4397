namespace QuaraNo.Common.IO
{
    public static class PathHelpers
    {
        /// <summary>
        /// True when the folder exists.
        /// </summary>
        public static bool DirectoryExists(string path) => Directory.Exists(path);

        /// <summary>
        /// The full, normalised path of the file in the folder.
        /// </summary>
        public static string Normalize(string folder, string filename) => Path.GetFullPath(Path.Combine(folder, filename));
    }
}
