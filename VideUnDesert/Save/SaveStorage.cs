/*
 * Stores files under Unity's persistent data folder, either as text or as GZip-compressed bytes.
 * Each write goes to a sibling .tmp file first, which is then moved onto the target name.
 */
using System.IO;
using System.IO.Compression;
using UnityEngine;

namespace VideUnDesert.Save
{
    /// <summary>
    /// Accès disque : écriture en deux temps avec remplacement explicite.
    /// </summary>
    public static class SaveStorage
    {
        public static string PathFor(string file) =>
            Path.Combine(Application.persistentDataPath, file);

        public static bool Exists(string file) => File.Exists(PathFor(file));

        /// <summary>
        /// File.Move in .NET Standard 2.0 cannot overwrite, so any existing target is deleted
        /// before the move.
        /// </summary>
        private static void Replace(string temporary, string path)
        {
            if (File.Exists(path)) File.Delete(path);
            File.Move(temporary, path);
        }

        public static void WriteText(string file, string text)
        {
            string path = PathFor(file);
            // For "save.dat" the temporary file is "save.dat.tmp" in the same folder, so the move
            // never crosses directories.
            string temporary = path + ".tmp";
            File.WriteAllText(temporary, text);
            Replace(temporary, path);
        }

        public static string ReadText(string file) => File.ReadAllText(PathFor(file));

        public static void WriteCompressed(string file, byte[] bytes)
        {
            string path = PathFor(file);
            string temporary = path + ".tmp";
            using (var stream = new FileStream(temporary, FileMode.Create, FileAccess.Write))
            using (var zip = new GZipStream(stream, CompressionLevel.Fastest))
                zip.Write(bytes, 0, bytes.Length);
            // This runs after both using blocks have closed, so the GZip footer is flushed and the
            // file handle is released before the move.
            Replace(temporary, path);
        }

        public static byte[] ReadCompressed(string file)
        {
            using (var stream = new FileStream(PathFor(file), FileMode.Open, FileAccess.Read))
            using (var zip = new GZipStream(stream, CompressionMode.Decompress))
            using (var memory = new MemoryStream())
            {
                // The whole decompressed content is buffered in memory. Data that is not GZip
                // makes the stream throw, and the exception reaches the caller.
                zip.CopyTo(memory);
                return memory.ToArray();
            }
        }

        public static void Delete(string file)
        {
            string path = PathFor(file);
            // A missing file is ignored rather than raising an error.
            if (File.Exists(path)) File.Delete(path);
        }
    }
}
