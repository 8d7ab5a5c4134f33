/*
 * Parses the command-line flags, starts the host with the arena flag and the optional season, then
 * passes each console line to Host.Command until input ends or that call returns false.
 */
using System;
using UnityEngine;

// The start: dotnet run --project example [--arena] [--season WinterSeason|Halloween] [--data FOLDER]
public static class Program
{
    public static int Main(string[] args)
    {
        bool arena = false;
        Season? season = null;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--arena")
                arena = true;
            else if (args[i] == "--season" && i + 1 < args.Length && (args[i + 1] == "WinterSeason" || args[i + 1] == "Halloween"))
                season = Enum.Parse<Season>(args[++i]);
            else if (args[i] == "--data" && i + 1 < args.Length)
                Application.persistentDataPath = args[++i];
            else
            {
                Console.Error.WriteLine("Usage: dotnet run --project example [--arena] [--season WinterSeason|Halloween] [--data FOLDER]");
                return 2;
            }
        }
        Host.Start(arena, season);
        Engine.Log("Blade Bouncer. " + Host.Help);
        string line;
        while ((line = Console.ReadLine()) != null && Host.Command(line))
        {
        }
        return 0;
    }
}
