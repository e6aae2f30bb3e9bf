using System;

/// <summary>
/// Plays the game on a text screen: dotnet run --project example [-- seed]. Prints what shows as it
/// happens, then the table, and reads one command a line until quit or the end of input.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        if (args.Length > 0)
        {
            UnityEngine.Random.InitState(int.Parse(args[0]));
        }

        var scene = new TableScene(Console.Out);
        scene.Run();
        while (true)
        {
            Console.Write(scene.Screen());
            Console.Write("> ");
            var line = Console.ReadLine();
            if (line == null || line.Trim() == "quit")
            {
                return;
            }
            if (!scene.Command(line))
            {
                Console.WriteLine("Commands: hit, stand, card N (1 = leftmost), w, l, quit");
            }
        }
    }
}
