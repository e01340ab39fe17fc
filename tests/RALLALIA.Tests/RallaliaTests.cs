/*
 * Drives the built RALLALIA.exe from the outside to check its start-up and its handling of
 * registered window messages. Each test prepares files in a fresh working folder and in the shared
 * temp folder beside the app, starts the app and waits for its window, posts a message with a
 * chosen wParam, then polls ran.txt or the window list for the effect. Tools and installers are
 * small executables or shell scripts that record themselves in ran.txt when started. Dispose kills
 * any started process and removes the folders, so the next test starts clean.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using Ionic.Zip;
using Xunit;

namespace RALLALIA.Tests
{
    // Each test starts the built RALLALIA.exe under mono and messages it as the pop-up and the
    // updater do, through the user32.dll stand-in beside this assembly. One class: one at a time.
    public class RallaliaTests : IDisposable
    {
        [DllImport("user32.dll")]
        static extern uint RegisterWindowMessage(string lpString);

        [DllImport("user32.dll")]
        static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll")]
        static extern int PostMessage(IntPtr hWnd, uint Msg, UIntPtr wParam, IntPtr lParam);

        const string Tools = "/Program Files/Northwind";
        static readonly string App = AppDomain.CurrentDomain.BaseDirectory;
        static readonly string Temp = Path.Combine(App, "temp");
        readonly string work = Path.Combine(Path.GetTempPath(), "rallalia-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Read at construction, before any test creates tool scripts, so Dispose removes /Program
        /// Files only when a test made it.
        /// </summary>
        readonly bool toolsWereThere = Directory.Exists("/Program Files");
        Process first, second;

        public RallaliaTests()
        {
            Directory.CreateDirectory(work);
            // Temp is static and shared by every test, so it is wiped here; leftovers from an
            // earlier test would otherwise change what the app deletes or reads on load.
            if (Directory.Exists(Temp)) Directory.Delete(Temp, true);
            Directory.CreateDirectory(Temp);
        }

        public void Dispose()
        {
            foreach (Process p in new[] { first, second })
            {
                // A running copy would leave a RALLALIA window behind, and the next test's
                // FindWindow could find it instead of its own.
                if (p != null && !p.HasExited) { p.Kill(); p.WaitForExit(10000); }
            }
            Directory.Delete(work, true);
            Directory.Delete(Temp, true);
            if (!toolsWereThere && Directory.Exists("/Program Files")) Directory.Delete("/Program Files", true);
        }

        Process Start()
        {
            // The mono runtime copied as RALLALIA, so that Mono names the process RALLALIA.
            var info = new ProcessStartInfo(Path.Combine(App, "RALLALIA"), "\"" + Path.Combine(App, "RALLALIA.exe") + "\"")
            {
                UseShellExecute = false,
                WorkingDirectory = work,
            };
            // MONO_IOMAP lets Mono accept the Windows-style paths the app uses.
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            return Process.Start(info);
        }

        Process StartAndWait()
        {
            Process p = Start();
            // Messages need a target window, so a test posts nothing until one titled RALLALIA
            // exists.
            Assert.True(WaitFor(() => FindWindow(null, "RALLALIA") != IntPtr.Zero), "no RALLALIA window");
            return p;
        }

        static void Post(int wParam)
        {
            // RegisterWindowMessage returns the same id for the same name in every process, so the
            // app sees the message it registered. PostMessage returns zero on failure, for example
            // when no window is found.
            Assert.NotEqual(0, PostMessage(FindWindow(null, "RALLALIA"), RegisterWindowMessage("pintobar"), (UIntPtr)wParam, IntPtr.Zero));
        }

        /// <summary>
        /// Polls every 200 ms until done returns true. It returns false after the timeout, about
        /// 100 polls at the default 20 seconds, so callers can assert with their own message.
        /// </summary>
        static bool WaitFor(Func<bool> done, int seconds = 20)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (!done())
            {
                if (clock.Elapsed.TotalSeconds > seconds) return false;
                Thread.Sleep(200);
            }
            return true;
        }

        // What the started executables wrote to ran.txt, one line each.
        string[] Ran()
        {
            string log = Path.Combine(work, "ran.txt");
            // Until something has run there is no file, and the empty array lets DoesNotContain
            // checks pass.
            return File.Exists(log) ? File.ReadAllLines(log) : new string[0];
        }

        static void DriverXml(string savePath)
        {
            // The same shape as the driver.xml the details window saves, which the app reads for
            // the installer or package path.
            File.WriteAllText(Path.Combine(Temp, "driver.xml"), "<driver><savePath>" + savePath + "</savePath></driver>");
        }

        [Fact]
        public void SecondInstanceExitsAndLoadDeletesLeftovers()
        {
            // Leftovers that the app's load must remove: a temp/bios tree and a zip.
            Directory.CreateDirectory(Path.Combine(Temp, "bios", "bios"));
            File.WriteAllText(Path.Combine(Temp, "bios", "bios", "old.exe"), "");
            File.WriteAllText(Path.Combine(Temp, "old.zip"), "");

            first = StartAndWait();
            Assert.True(WaitFor(() => !Directory.Exists(Path.Combine(Temp, "bios"))), "temp/bios was not deleted");
            Assert.True(WaitFor(() => Directory.GetFiles(Temp, "*.zip").Length == 0), "temp/*.zip was not deleted");

            // The second copy must exit by itself while the first keeps running with its window.
            second = Start();
            Assert.True(second.WaitForExit(30000), "the second RALLALIA did not exit");
            Assert.False(first.HasExited);
            Assert.NotEqual(IntPtr.Zero, FindWindow(null, "RALLALIA"));
        }

        // The code tests its tools with File.Exists of the Windows path, which Mono answers for a
        // file of that literal name in the working folder, while Process.Start runs that path under
        // /. Every tool is a script there; only the listed ones are present to File.Exists.
        [Theory]
        [InlineData(1223, new[] { "Smart Switch\\PinToToolbar.exe" }, "Smart Switch\\PinToToolbar.exe")]
        [InlineData(9527, new[] { "Smart Switch\\UNPinToToolbar.exe", "Software Power Button\\UNPinToToolbar.exe" }, "Smart Switch\\UNPinToToolbar.exe")]
        [InlineData(9527, new[] { "Software Power Button\\UNPinToToolbar.exe" }, "Software Power Button\\UNPinToToolbar.exe")]
        [InlineData(1223, new string[0], null)]
        public void PinAndUnpinStartTheToolPresent(int wParam, string[] present, string started)
        {
            string[] tools = { "Smart Switch\\PinToToolbar.exe", "Smart Switch\\UNPinToToolbar.exe", "Software Power Button\\UNPinToToolbar.exe" };
            foreach (string tool in tools)
            {
                // Each script appends its own Windows-style name to ran.txt, so Ran shows which
                // tool was actually started.
                string script = Tools + "/" + tool.Replace('\\', '/');
                Directory.CreateDirectory(Path.GetDirectoryName(script));
                File.WriteAllText(script, "#!/bin/sh\necho '" + tool + "' >> ran.txt\n");
                Process.Start("chmod", "+x \"" + script + "\"").WaitForExit();
            }
            // On Unix the backslashes are not separators, so this makes one file whose name is the
            // whole Windows path, in the working folder.
            foreach (string tool in present) File.WriteAllText(Path.Combine(work, "C:\\Program Files\\Northwind\\" + tool), "");

            first = StartAndWait();
            Post(wParam);

            if (started != null)
                Assert.True(WaitFor(() => Array.IndexOf(Ran(), started) >= 0), started + " was not started");
            else
                Thread.Sleep(3000);
            foreach (string tool in tools)
            {
                if (tool != started) Assert.DoesNotContain(tool, Ran());
            }
        }

        [Fact]
        public void InstallStartsTheExecutableInDriverXml()
        {
            // Marker.exe adds its path to ran.txt in the working folder when it runs.
            string setup = Path.Combine(work, "setup.exe");
            // As setup.exe, Marker's own assembly path ends in setup.exe, which the assertion
            // below looks for.
            File.Copy(Path.Combine(App, "Marker.exe"), setup);
            DriverXml(setup);

            first = StartAndWait();
            // wParam 2012 makes the app start the executable named in driver.xml.
            Post(2012);

            Assert.True(WaitFor(() => Array.Exists(Ran(), line => line.EndsWith("setup.exe"))), "the installer was not started");
        }

        [Fact]
        public void BiosUnpacksThePackageAndTheTimerStartsIt()
        {
            // The package goes into temp after the load, which deletes temp\*.zip: a leftover shows when.
            File.WriteAllText(Path.Combine(Temp, "old.zip"), "");
            first = StartAndWait();
            // Waiting for the load's zip deletion keeps it from removing the package written next.
            Assert.True(WaitFor(() => !File.Exists(Path.Combine(Temp, "old.zip"))), "temp/*.zip was not deleted");
            string package = Path.Combine(Temp, "bios.zip");
            using (ZipFile zip = new ZipFile())
            {
                zip.Password = "<zip-password>";
                // The entry sits in a bios folder, so unpacking into temp/bios gives
                // temp/bios/bios/flash.exe, as checked below.
                zip.AddFile(Path.Combine(App, "Marker.exe"), "bios").FileName = "bios/flash.exe";
                zip.Save(package);
            }
            DriverXml(package);
            // wParam 2013 makes the app unpack the package, after which its timer starts the tool.
            Post(2013);

            Assert.True(WaitFor(() => Array.Exists(Ran(), line => line.EndsWith("flash.exe"))), "the BIOS tool was not started");
            Assert.True(File.Exists(Path.Combine(Temp, "bios", "bios", "flash.exe")));
        }

        [Theory]
        [InlineData(1003, true)]
        [InlineData(1116, false)]
        public void ErrorCodesOpenTheSmartUpdateBox(int wParam, bool opens)
        {
            first = StartAndWait();
            Post(wParam);

            if (opens)
                Assert.True(WaitFor(() => FindWindow(null, "Smart Update") != IntPtr.Zero), "no Smart Update box");
            else
            {
                // For a code that opens nothing, the test waits 3 seconds so a late box would
                // still be caught.
                Thread.Sleep(3000);
                Assert.Equal(IntPtr.Zero, FindWindow(null, "Smart Update"));
            }
        }
    }
}
