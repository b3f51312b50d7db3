/*
 * Lets tests run against a device process. Each instance makes its own temporary root, starts the
 * Python script on it and waits for its ready line; Dispose stops the process and deletes the
 * root. NewRoot alone gives an empty root for tests that expect no device.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

// UT70_HID_ROOT is process-wide: the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TELTAVIK.Tests
{
    /// <summary>
    /// Runs stubs/ut70_device.py with a root of its own and points UT70_HID_ROOT at that root.
    /// </summary>
    internal sealed class StandIn : IDisposable
    {
        private readonly Process process;

        private readonly string root;

        public StandIn(string options = "")
        {
            root = NewRoot();
            // Paths are quoted so they survive spaces; standard output is redirected so the
            // handshake can be read.
            process = Process.Start(new ProcessStartInfo("python3", "\"" + FindStub() + "\" --root \"" + root + "\" " + options)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // Blocks until the script prints its first line, so no test connects before the script
            // is ready.
            Assert.Equal("ready " + root, process.StandardOutput.ReadLine());
        }

        /// <summary>
        /// An empty folder, set as UT70_HID_ROOT.
        /// </summary>
        public static string NewRoot()
        {
            string root = Path.Combine(Path.GetTempPath(), "ut70-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            Environment.SetEnvironmentVariable("UT70_HID_ROOT", root);
            return root;
        }

        public void Stop()
        {
            // A Dispose after an explicit Stop finds the process already exited and skips the
            // kill.
            if (!process.HasExited)
            {
                process.Kill();
                process.WaitForExit();
            }
        }

        public void Dispose()
        {
            Stop();
            Directory.Delete(root, true);
        }

        private static string FindStub()
        {
            // Walks up from the folder of the test binaries to find the script, and throws if no
            // ancestor folder has it.
            for (DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
            {
                string stub = Path.Combine(dir.FullName, "stubs", "ut70_device.py");
                if (File.Exists(stub))
                {
                    return stub;
                }
            }
            throw new FileNotFoundException("stubs/ut70_device.py");
        }
    }
}
