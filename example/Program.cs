/*
 * Builds one SystemInformation and prints the result of each check in turn. ElementAtOrDefault
 * turns any missing argument into null, so the three machine keys may be null, while a missing pin
 * path falls back to an empty string. AppIsRunning is called with false and pinning with true.
 */
using System;
using System.Linq;
using CheckSystemInformation;

namespace Example
{
    /// <summary>
    /// Prints the result of each job: Example.exe PATH_TO_PIN [KEY1 [KEY2 [KEY3]]]
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            SystemInformation info = new SystemInformation();
            Console.WriteLine("IsSOLVIMEXMachine: " + info.IsSOLVIMEXMachine());
            Console.WriteLine("IsSpecifiedMachine: " + info.IsSpecifiedMachine(args.ElementAtOrDefault(1), args.ElementAtOrDefault(2), args.ElementAtOrDefault(3)));
            Console.WriteLine("Is64bitOS: " + info.Is64bitOS);
            Console.WriteLine("HasFinished: " + info.HasFinished());
            Console.WriteLine("AppIsRunning: " + info.AppIsRunning("", false));
            Console.WriteLine("PinToTaskbar: " + info.PinToTaskbar(args.ElementAtOrDefault(0) ?? "", true));
        }
    }
}
