// The start: runs the game from its first scene (or --scene NAME) and reads the player's commands from standard input.
using System;

public static class Program
{
    public static int Main(string[] args)
    {
        string scene = "intro";
        for (int i = 0; i + 1 < args.Length; i++)
            if (args[i] == "--scene")
                scene = args[i + 1];
        var player = new GamePlayer(Console.Out);
        player.Start(scene);
        string line;
        while (!player.Done && (line = Console.ReadLine()) != null)
            player.Execute(line);
        return 0;
    }
}
