/*
 * Exercises SystemInformation against the real registry, environment variables, temporary folders,
 * a running process and the taskbar and vendor stubs. Each test sets up the state a check reads,
 * calls the check, asserts the result and undoes its changes in a finally block or at its end, so
 * tests that touch the same shared state must not overlap. Temporary folders come from NewFolder,
 * and vendor data reaches the stub through WMI_DMI_PATH, which WithVendor sets around one freshly
 * built SystemInformation.
 */
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace CheckSystemInformation.Tests
{
    /// <summary>
    /// The registry, ProgramFiles(x86) and setup tests share this class so that they do not run at the same time.
    /// </summary>
    public class SetupTests
    {
        /// <summary>
        /// The product's uninstall key under HKLM; HasFinished looks for it under SOFTWARE on a
        /// 32-bit OS and under SOFTWARE\Wow6432Node on a 64-bit one, as the next two tests show.
        /// </summary>
        private const string Uninstall = @"Microsoft\Windows\CurrentVersion\Uninstall\{11D530CE-F649-45FA-84C0-5CD47F46CE2D}";
        private const string Key32 = @"SOFTWARE\" + Uninstall;
        private const string Key64 = @"SOFTWARE\Wow6432Node\" + Uninstall;
        private readonly SystemInformation info = new SystemInformation();

        [Fact]
        public void HasFinishedNeedsTheUninstallString()
        {
            try
            {
                // Assumes ProgramFiles(x86) is unset, which the 64-bit test restores, so
                // HasFinished reads Key32 here.
                Assert.False(info.Is64bitOS);
                Assert.False(info.HasFinished());
                // A bare key with no value is not enough; HasFinished needs UninstallString.
                Registry.LocalMachine.CreateSubKey(Key32).Close();
                Assert.False(info.HasFinished());
                Registry.LocalMachine.CreateSubKey(Key32).SetValue("UninstallString", "uninstall.exe");
                Assert.True(info.HasFinished());
            }
            finally
            {
                // Passing false keeps the cleanup from throwing when the key was never created.
                Registry.LocalMachine.DeleteSubKeyTree(Key32, false);
            }
        }

        [Fact]
        public void On64bitOSHasFinishedReadsWow6432Node()
        {
            // Set after info was built by the field initializer, so the next assertion relies on
            // Is64bitOS reading the variable when it is asked.
            Environment.SetEnvironmentVariable("ProgramFiles(x86)", @"C:\Program Files (x86)");
            try
            {
                Assert.True(info.Is64bitOS);
                Registry.LocalMachine.CreateSubKey(Key32).SetValue("UninstallString", "uninstall.exe");
                // On a 64-bit OS a value under Key32 alone does not count; only the Wow6432Node
                // key does.
                Assert.False(info.HasFinished());
                Registry.LocalMachine.CreateSubKey(Key64).SetValue("UninstallString", "uninstall.exe");
                Assert.True(info.HasFinished());
            }
            finally
            {
                Environment.SetEnvironmentVariable("ProgramFiles(x86)", null);
                Registry.LocalMachine.DeleteSubKeyTree(Key32, false);
                Registry.LocalMachine.DeleteSubKeyTree(Key64, false);
            }
        }

        [Fact]
        public void SolvimexDVDEngineSetupWithoutSetupReturns()
        {
            // With no setup present the call returns instead of throwing, and HasFinished stays
            // false.
            info.SolvimexDVDEngineSetup("/S");
            Assert.False(info.HasFinished());
        }

        internal static string NewFolder()
        {
            // A GUID name gives each caller its own empty temp folder; the caller deletes it.
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
        }
    }

    public class RemoveRootFolderTests
    {
        private readonly SystemInformation info = new SystemInformation();

        [Fact]
        public void RemovesTheSubFolderAndAParentWithNoOtherSubFolder()
        {
            string parent = SetupTests.NewFolder();
            string sub = Directory.CreateDirectory(Path.Combine(parent, "sub")).FullName;
            string other = Directory.CreateDirectory(Path.Combine(parent, "other")).FullName;
            // parent still holds other, so only sub is removed.
            info.RemoveRootFolder(sub);
            Assert.False(Directory.Exists(sub));
            Assert.True(Directory.Exists(parent));
            // other was the last subfolder, so parent goes with it.
            info.RemoveRootFolder(other);
            Assert.False(Directory.Exists(parent));
        }

        [Fact]
        public void SubFolderWithAFileThrows()
        {
            string sub = Directory.CreateDirectory(Path.Combine(SetupTests.NewFolder(), "sub")).FullName;
            File.WriteAllText(Path.Combine(sub, "file"), "");
            // A subfolder that still holds a file is not removed, and the IOException reaches the
            // caller.
            Assert.Throws<IOException>(() => info.RemoveRootFolder(sub));
            // RemoveRootFolder left everything in place, so the test deletes the temp parent with
            // its contents.
            Directory.Delete(Path.GetDirectoryName(sub), true);
        }
    }

    public class AppIsRunningTests
    {
        [Fact]
        public void FindsAndKillsSMIPlayer()
        {
            string folder = SetupTests.NewFolder();
            string player = Path.Combine(folder, "SMIPlayer");
            // A copy of sleep under the player's name gives a process that the name-based search
            // finds; it runs 60 seconds unless killed.
            File.Copy("/bin/sleep", player);
            Process process = Process.Start(new ProcessStartInfo(player, "60") { UseShellExecute = false });
            try
            {
                SystemInformation info = new SystemInformation();
                // false only reports, so the process must still be running afterwards; true kills
                // it, and WaitForExit confirms it ended within 5000 ms before the last check finds
                // nothing.
                Assert.True(info.AppIsRunning("", false));
                Assert.False(process.HasExited);
                Assert.True(info.AppIsRunning("", true));
                Assert.True(process.WaitForExit(5000));
                Assert.False(info.AppIsRunning("", false));
            }
            finally
            {
                // Only reached with a live process when an assertion failed before the kill.
                if (!process.HasExited)
                {
                    process.Kill();
                }
                Directory.Delete(folder, true);
            }
        }
    }

    public class PinToTaskbarTests
    {
        [Fact]
        public void PinsThenUnpins()
        {
            string name = Guid.NewGuid().ToString();
            string app = Path.Combine(Path.GetTempPath(), name + ".exe");
            // The same folder the Shell32 stub writes to, so the test can read the link it
            // creates.
            string link = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                "Microsoft/Internet Explorer/Quick Launch/User Pinned/TaskBar", name + ".lnk");
            File.WriteAllText(app, "");
            SystemInformation info = new SystemInformation();
            Assert.True(info.PinToTaskbar(app, true));
            // The stub stores the full path, and GetTempPath already gives one, so the strings
            // match.
            Assert.Equal(app, File.ReadAllText(link));
            // Once pinned, the item offers only the unpin verb, so pinning again reports false.
            Assert.False(info.PinToTaskbar(app, true));
            Assert.True(info.PinToTaskbar(app, false));
            Assert.False(File.Exists(link));
            File.Delete(app);
            // With the file gone the stub's ParseName gives null, so pinning reports false.
            Assert.False(info.PinToTaskbar(app, true));
        }
    }

    /// <summary>
    /// The tests that set WMI_DMI_PATH share this class so that they do not run at the same time.
    /// </summary>
    public class VendorTests
    {
        private static bool WithVendor(string vendor, Func<SystemInformation, bool> check)
        {
            string folder = SetupTests.NewFolder();
            if (vendor != null)
            {
                // The trailing newline is trimmed by the stub; a null vendor writes no file, so
                // Vendor comes back null.
                File.WriteAllText(Path.Combine(folder, "sys_vendor"), vendor + "\n");
            }
            // Set before the SystemInformation inside the try is built, and cleared in finally
            // even when the check throws.
            Environment.SetEnvironmentVariable("WMI_DMI_PATH", folder);
            try
            {
                return check(new SystemInformation());
            }
            finally
            {
                Environment.SetEnvironmentVariable("WMI_DMI_PATH", null);
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void IsSOLVIMEXMachineReadsTheVendor()
        {
            Assert.True(WithVendor("SOLVIMEX Corporation", info => info.IsSOLVIMEXMachine()));
            Assert.False(WithVendor("Contoso Ltd.", info => info.IsSOLVIMEXMachine()));
            // No sys_vendor file gives a null Vendor, which counts as no match.
            Assert.False(WithVendor(null, info => info.IsSOLVIMEXMachine()));
        }

        [Fact]
        public void IsSpecifiedMachineSkipsEmptyKeysAndIgnoresCase()
        {
            // Empty and null keys are skipped, and "contoso" matches "Contoso Ltd.", so a key need
            // only match part of the vendor, ignoring case.
            Assert.True(WithVendor("Contoso Ltd.", info => info.IsSpecifiedMachine("", null, "contoso")));
            Assert.False(WithVendor("Contoso Ltd.", info => info.IsSpecifiedMachine("acme", "fabrikam", "x")));
            // With every key empty or null there is nothing to match, so the result is false.
            Assert.False(WithVendor("Contoso Ltd.", info => info.IsSpecifiedMachine("", "", null)));
        }
    }
}
