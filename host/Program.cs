// The start: does what the Unity player would, then takes the player's taps from standard input.
using System;
using System.IO;

namespace Host
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var game = new GameHost(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CatHouse"));
            game.Start();
            string line;
            while (!game.Quit && (line = Console.ReadLine()) != null)
            {
                game.Tap(line);
            }
        }
    }
}
