using System;
using System.IO;

/// <summary>dotnet run --project example [-- DATA_FOLDER [SEED]]: plays the commands read from standard input.</summary>
public static class Program
{
    public static void Main(string[] args)
    {
        var data = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "data");
        var host = new Host(data, args.Length > 1 ? int.Parse(args[1]) : 1, Console.Out);
        host.Run(Console.In, Console.Out);
    }
}
