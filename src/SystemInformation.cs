/*
 * Reads the machine's product vendor through WMI, removes an installer folder and its parent once
 * empty, runs a bundled setup.exe and waits for it, and checks an uninstall registry entry to tell
 * whether setup completed. It also finds or kills a running player process by product name, and
 * invokes a shell verb on a file. SolvimexDVDEngineSetup calls HasFinished after the first
 * installer exits, and HasFinished uses Is64bitOS to pick the registry path. PinToTaskbar uses the
 * LoadLibrary, LoadString and FreeLibrary imports to get the verb caption it looks for. The class
 * has no fields, so its members share no state.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.IO;
using System.Management;
using System.Linq;
using System.Text;

namespace CheckSystemInformation
{
    public class SystemInformation
    {
        /// <summary>
        /// Returns true when the Vendor property of the first Win32_ComputerSystemProduct object
        /// contains the fixed vendor text, with both the property name and the value upper-cased
        /// first. Any exception during the query or the property reads, such as a null Value
        /// reaching ToString, ends in false.
        /// </summary>
        public bool IsSOLVIMEXMachine()
        {
            SelectQuery mQuery = new SelectQuery("Select * from Win32_ComputerSystemProduct");
            ManagementObjectSearcher mSearch = new ManagementObjectSearcher(mQuery);
            try{
                foreach (ManagementObject mObject in mSearch.Get())
                {
                    foreach (PropertyData wmiProperty in mObject.Properties)
                    {
                        if (wmiProperty != null && wmiProperty.Name.ToUpper().CompareTo("VENDOR") == 0 && wmiProperty.Value.ToString().ToUpper().Contains("SOLVIMEX"))
                        {
                            return true;
                        }
                    }
                    // Only the first object returned by the query is examined; later objects are
                    // never reached.
                    break;
                }
            }catch(Exception ex){
  
            }
            return false;
        }


        /// <summary>
        /// Does the same lookup as IsSOLVIMEXMachine, but the vendor matches if it contains any of
        /// the three keys, ignoring case. Null or empty keys are skipped, so three empty keys give
        /// false. Example: a vendor of "Acme Corp" with key1 "acme" becomes "ACME CORP" and "ACME",
        /// so Contains returns true.
        /// </summary>
        public bool IsSpecifiedMachine(string key1, string key2, string key3)
        {
            SelectQuery mQuery = new SelectQuery("Select * from Win32_ComputerSystemProduct");
            ManagementObjectSearcher mSearch = new ManagementObjectSearcher(mQuery);
            try
            {
                foreach (ManagementObject mObject in mSearch.Get())
                {
                    foreach (PropertyData wmiProperty in mObject.Properties)
                    {
                        if (wmiProperty != null && wmiProperty.Name.ToUpper().CompareTo("VENDOR") == 0)
                        {
                            if ((!string.IsNullOrEmpty(key1) && wmiProperty.Value.ToString().ToUpper().Contains(key1.ToUpper())) ||
                                (!string.IsNullOrEmpty(key2) && wmiProperty.Value.ToString().ToUpper().Contains(key2.ToUpper())) ||
                                (!string.IsNullOrEmpty(key3) && wmiProperty.Value.ToString().ToUpper().Contains(key3.ToUpper())))
                            {
                                return true;
                            }
                        }
                    }
                    break;
                }
            }
            catch (Exception ex)
            {
                
            }
            return false;
        }

    [DllImport("user32.dll", CharSet=CharSet.Auto)]
    private static extern int LoadString( IntPtr hInstance, uint uID, StringBuilder lpBuffer, int nBufferMax);
    [DllImport("Kernel32.dll",  CharSet=CharSet.Auto)]
    private static extern IntPtr LoadLibrary(string lpFileName);
    [DllImport("kernel32.dll")]
    private static extern bool FreeLibrary(IntPtr lib);

        /// <summary>
        /// sSubPath is deleted only if it is empty, since Directory.Delete without recursion throws
        /// on a non-empty folder. After that, the parent is removed too if it has no subfolders
        /// and no files left.
        /// </summary>
        public void RemoveRootFolder(string sSubPath)
        {
            DirectoryInfo currentSubDir = new DirectoryInfo(sSubPath);

            if (currentSubDir.Exists)
            {
                Directory.Delete(sSubPath);
            }

            // The parent is checked even when sSubPath did not exist, so an empty parent is
            // removed in either case.
            if (currentSubDir.Parent.Exists)
            {
                DirectoryInfo[] allDirs = currentSubDir.Parent.GetDirectories();
                // Deleting sSubPath above means it no longer counts among the parent's subfolders;
                // any other subfolder or file keeps the parent.
                if (allDirs.Length <= 0 && currentSubDir.Parent.GetFiles().Length <= 0)
                {
                    Directory.Delete(currentSubDir.Parent.FullName);
                }
            }
        }

        /// <summary>
        /// Whether the os is 64bit.
        /// </summary>
        public bool Is64bitOS
        {
            get
            {

                // ProgramFiles(x86) is defined only on 64-bit Windows, and a 32-bit process there
                // sees it as well, so presence of the variable decides the result.
                return !(Environment.GetEnvironmentVariable("ProgramFiles(x86)") == null);
                
            }
        }

        /// <summary>
        /// Solvimex DVD Engine SetUp.
        /// </summary>
        public void SolvimexDVDEngineSetup(string cmd)
        {

            Process myProcess = new Process();
            try
            {
                string path;

                string subDirPath = System.Reflection.Assembly.GetExecutingAssembly().CodeBase;
                subDirPath = subDirPath.Substring(8, subDirPath.Length - 8);
                subDirPath = Path.GetDirectoryName(subDirPath);
                path = Path.Combine(subDirPath, "DVD_Engine_Setup\\setup.exe");
                // If setup.exe is not beside the assembly, one level up is tried: "C:\App\bin"
                // becomes "C:\App", giving "C:\App\DVD_Engine_Setup\setup.exe". This second path
                // is not checked, and if Start fails, the outer catch ends the method without
                // waiting.
                if (!File.Exists(path))
                {
                    int cut = subDirPath.LastIndexOf("\\");
                    subDirPath = subDirPath.Substring(0, cut);
                    path = Path.Combine(subDirPath, "DVD_Engine_Setup\\setup.exe");
                }

                // Quotes keep a folder path with spaces intact as one file name; cmd is passed
                // through unchanged as the arguments.
                myProcess.StartInfo.FileName = "\"" + path + "\"";
                myProcess.StartInfo.Arguments = cmd;
                myProcess.StartInfo.CreateNoWindow = true;
                myProcess.Start();
                // Polls every 500 ms until the first installer process exits.
                while (!myProcess.HasExited)
                {
                    System.Threading.Thread.Sleep(500);
                }

                // The registry entry is still missing after the first setup.exe exited. The code
                // then looks for a second process named "setup" whose product name is exactly
                // "SOLVIMEX DVD Engine" and waits for it to exit as well.
                if (HasFinished() == false)
                {
                    // If no matching process is found, processId stays -1, GetProcessById throws,
                    // and the outer catch returns without a second wait.
                    int processId = -1;
                    System.Threading.Thread.Sleep(300);
                    Process[] processArray = Process.GetProcessesByName("setup");
                    foreach (Process process in processArray)
                    {
                        // A process that cannot be inspected, or has no product name, is skipped.
                        try
                        {
                            if (process.MainModule.FileVersionInfo.ProductName == "SOLVIMEX DVD Engine")
                            {
                                processId = process.Id;
                                break;
                            }
                        }
                        catch (System.ComponentModel.Win32Exception)
                        {
                        }
                    }

                    Process setupProcess = Process.GetProcessById(processId);
                    while (!setupProcess.HasExited)
                    {
                        System.Threading.Thread.Sleep(500);
                    }
                }


            }
            catch (Exception ex)
            {
                
            }
        }

        /// <summary>
        /// SOLVIMEX DVD Engine SetUp whether has finished.
        /// </summary>
        public bool HasFinished()
        {
            // Setup counts as finished only when the fixed uninstall key exists under
            // HKEY_LOCAL_MACHINE and holds an UninstallString value. On 64-bit Windows the
            // explicit Wow6432Node path is used.
            string appPath;
            if (this.Is64bitOS == false)
            {
                appPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{11D530CE-F649-45FA-84C0-5CD47F46CE2D}";
            }
            else
            {
                appPath = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{11D530CE-F649-45FA-84C0-5CD47F46CE2D}";
            }

            // OpenSubKey returns null when the key is absent, which gives false.
            Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(appPath);
            if (rk == null)
            {
                return false;
            }

            // Only the presence of UninstallString matters; its content is not read. The key is
            // closed before the check so both exits leave it released.
            object oPath = rk.GetValue("UninstallString");
            rk.Close();
            if (oPath == null)
            {
                return false;
            }

            return true;
        }

        #region //AppIsRunning
        /// <summary>AppIsRunning
        /// 
        /// </summary>
        /// <param name="productname">app name</param>
        /// <param name="bKill">whether to terminate the app</param>
        /// <returns>BOOLEAN</returns>
        public Boolean AppIsRunning(String productname, Boolean bKill)
        {
            // Only processes with the hard-coded executable name are considered, and productname
            // filters them. The loop stops at the first match, so at most one process is killed
            // and the result is true if any matched.
            bool bRun = false;
            Process[] processes = Process.GetProcessesByName("SMIPlayer");
            Trace.WriteLine("\n*******************\n" + processes.Count().ToString() +
                            "\n*******************\n");
            foreach (Process p in processes)
            {
                // An empty or null productname matches the first process found, whatever its
                // product name.
                if (String.IsNullOrEmpty(productname))
                {
                    Trace.WriteLine("\n*******************\n" +
                                    "string is null or empty !" +
                                    "\n*******************\n");
                    if (bKill)
                    {
                    	// Kill requests termination without waiting for exit; Dispose then
                    	// releases this Process object's handle.
                    	p.Kill();
                        p.Dispose();
                    }
                    bRun = true;
                    break;
                }
                else
                {
                    // A process whose module cannot be read, or that has no product name, does not match.
                    string sProductName = null;
                    try
                    {
                        sProductName = p.MainModule.FileVersionInfo.ProductName;
                    }
                    catch (System.ComponentModel.Win32Exception)
                    {
                    }
                    Trace.WriteLine("\n*******************\n" +
                                    sProductName +
                                    "\n" + productname +
                                    "\n*******************\n");
                    // Contains is case-sensitive. A null product name becomes "", which cannot
                    // contain a non-empty productname, so such a process never matches.
                    if ((sProductName ?? "").Contains(productname))
                    {
                        Trace.WriteLine("\n*******************\n" +
                                        "our app is running !" +
                                        "\n*******************\n");
                        if (bKill)
                        {
                        	p.Kill();
                            p.Dispose();
                        }
                        bRun = true;
                        break;
                    }
                }

            }
            return bRun;
        }

        /// <summary>
        /// Locates the file through Shell32 COM objects and loads a caption string from Shell32.dll
        /// resources, with the ID chosen by isLock. It then runs the first verb on the item whose
        /// Name equals that caption exactly. Returns false if the item is missing or no verb
        /// matches. Any exception is written to Trace and also gives false.
        /// </summary>
        public Boolean PinToTaskbar(String appPath, Boolean isLock)
        {
            try
            {
                Trace.WriteLine("LockApp :" + appPath + "  operation" + isLock.ToString());
              
                Shell32.Shell shell = new Shell32.Shell();
                // NameSpace opens the containing directory and ParseName looks up the bare file
                // name; ParseName yields null when the file is not in that folder.
                Shell32.Folder folder = shell.NameSpace(Path.GetDirectoryName(appPath));
                Shell32.FolderItem item = folder.ParseName(Path.GetFileName(appPath));

                if (item == null)
                {
                    return false;
                }

	            StringBuilder wndTxt = new StringBuilder(255);
	            IntPtr hInstDLL = LoadLibrary("Shell32.dll");
                LoadString(hInstDLL, (UInt32)(isLock ? 0x150a : 0x150b), wndTxt, wndTxt.Capacity + 1);
	            FreeLibrary(hInstDLL);

                // The comparison is exact string equality, so the loaded caption must match the
                // verb's displayed name character for character.
                foreach (Shell32.FolderItemVerb verb in item.Verbs())
                {
                    if (verb.Name == wndTxt.ToString())
                    {
                        Trace.WriteLine("LockApp :" + appPath + "  processed");
                        verb.DoIt();
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception: " + ex.Message + " ,StackTrace:" + ex.StackTrace);
            }

            return false;
        }

        #endregion AppIsRunning
    }
}
