// Stand-in for the outside catalogue updater that ElviZo starts. The maker's update server can't be
// reached here, so it fetches nothing and notes that in the update errors log.

using System;
using System.IO;

namespace CatalogueUpdater
{
    static class Program
    {
        /// <summary>
        /// Reads the arguments by position as ElviZo writes them: 3 the catalogue database, 5 the
        /// update information address, 12 the update errors log.
        /// </summary>
        static int Main(string[] args)
        {
            string database = args[3];
            string updateInformation = args[5];
            string logFile = args[12];

            string folder = Path.GetDirectoryName(logFile);
            if (!string.IsNullOrEmpty(folder))
                Directory.CreateDirectory(folder);
            File.AppendAllText(logFile, string.Format("No update server is reached here: {0} is not updated from {1}.{2}",
                database, updateInformation, Environment.NewLine));
            return 0;
        }
    }
}
