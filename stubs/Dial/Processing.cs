// Stand-in for the outside Dial process helper.

using System.Diagnostics;

namespace Dial
{
    public static class Processing
    {
        /// <summary>
        /// Starts the program with the arguments and window style, and waits for it when asked.
        /// </summary>
        public static void StartProcess(string fileName, ProcessWindowStyle windowStyle, string arguments, bool waitForExit)
        {
            var info = new ProcessStartInfo(fileName, arguments) { WindowStyle = windowStyle };
            using (Process process = Process.Start(info))
            {
                if (waitForExit)
                    process.WaitForExit();
            }
        }
    }
}
