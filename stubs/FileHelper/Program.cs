// Stand-in for the maker's update helper LORLALIN.FileHelper.exe, which can't be had here.
// Usage: LORLALIN.FileHelper.exe -s <program> [-sa <arguments>]
// Copies the files of its own folder (the downloaded update) into the folder above, then starts
// the program named after -s there, with the arguments after -sa.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

static class Program
{
    static void Main(string[] args)
    {
        string source = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
        string target = Path.GetDirectoryName(source);

        // The calling program ends right after starting the helper.
        Thread.Sleep(1000);

        foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
        {
            string dest = Path.Combine(target, file.Substring(source.Length + 1));
            Directory.CreateDirectory(Path.GetDirectoryName(dest));
            File.Copy(file, dest, true);
        }

        int s = Array.IndexOf(args, "-s"), sa = Array.IndexOf(args, "-sa");
        if (s >= 0 && s + 1 < args.Length)
            Process.Start(new ProcessStartInfo(Path.Combine(target, args[s + 1]), sa >= 0 ? string.Join(" ", args.Skip(sa + 1)) : "") { UseShellExecute = false, WorkingDirectory = target });
    }
}
