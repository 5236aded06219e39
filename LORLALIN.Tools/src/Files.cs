using System.IO;

namespace LORLALIN.Tools
{
    public static class Files
    {
        /// <summary>
        /// Deletes every file in the folder; with subFolders also every folder below it. The
        /// folder itself stays.
        /// </summary>
        public static void CleanFolder(string path, bool subFolders)
        {
            DirectoryInfo folder = new DirectoryInfo(path);

            foreach (FileInfo file in folder.GetFiles())
                file.Delete();

            if (subFolders)
            {
                foreach (DirectoryInfo dir in folder.GetDirectories())
                    dir.Delete(true);
            }
        }
    }
}
