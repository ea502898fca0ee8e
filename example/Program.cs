using System;
using System.Linq;

/// <summary>Starts the game as the built player would, then runs the typed commands of standard input.</summary>
public static class Program
{
    public static void Main(string[] args)
    {
        var host = new Host(args.Contains("--vr"), args.Contains("--mobile"), Console.Out);
        host.Start();
        string line;
        while (!host.Stopped && (line = Console.ReadLine()) != null)
            host.Run(line);
    }
}
