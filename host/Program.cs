// The host's entry point: dotnet run --project host -- [--data DIR] [--scene PATH]
// DIR is the save folder (by default ./save); PATH the first scene (by default Preload).
using System;
using System.IO;

namespace Host
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var data = Path.Combine(Directory.GetCurrentDirectory(), "save");
            var scene = Scenes.Preload;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--data") data = Path.GetFullPath(args[i + 1]);
                else if (args[i] == "--scene") scene = args[i + 1];
            }
            Game.Start(data, scene);
            // Lets Preload route to the first screen before the first command.
            UnityEngine.Engine.Run(1.5f);
            string line;
            while ((line = Console.ReadLine()) != null && Commands.Run(line)) { }
        }
    }
}
