// Stand-in for the main program: started, it says which version it is and exits.
using System;
using System.Diagnostics;

namespace MainProgram
{
    static class Program
    {
        static void Main()
        {
            string version = FileVersionInfo.GetVersionInfo(typeof(Program).Assembly.Location).FileVersion;
            Console.WriteLine("Main program " + version + " started.");
        }
    }
}
