namespace RaldaRel.OpenSource.Core
{
    using System.Diagnostics;

    /// <summary>
    /// Runs a program and waits for it.
    /// </summary>
    public class RunCmd
    {
        private readonly bool showOutput;

        /// <summary>
        /// The program's output is read and dropped.
        /// </summary>
        public RunCmd()
            : this(false)
        {
        }

        /// <param name="showOutput">true to let the program write to this program's console</param>
        public RunCmd(bool showOutput)
        {
            this.showOutput = showOutput;
        }

        /// <summary>
        /// Runs the program with the arguments and returns its exit code.
        /// </summary>
        public int RunProcess(string fileName, string arguments)
        {
            ProcessStartInfo info = new ProcessStartInfo(fileName, arguments);
            info.UseShellExecute = false;
            info.RedirectStandardOutput = !showOutput;
            using (Process process = Process.Start(info))
            {
                if (!showOutput)
                    process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return process.ExitCode;
            }
        }
    }
}
