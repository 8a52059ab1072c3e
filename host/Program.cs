// The start: plays the game from its first scene, reading typed commands from standard input.
using System;

public static class Program
{
    public static void Main()
    {
        var player = new Player();
        player.LoadScene(Player.FirstScene);
        player.Frame();
        Console.WriteLine(player.Status);
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            if (line.Trim().Length > 0)
                Console.Write(player.Do(line));
        }
    }
}
