using System;
using System.IO;

namespace Host
{
    // Starts the game headless: `Host [--data DIR] [--seed N] [COMMANDS_FILE]`; commands come one a line from the
    // file or from standard input (see GameHost.Execute).
    public static class Program
    {
        public static int Main(string[] args)
        {
            string data = "./data", file = null;
            int seed = 1;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
                else if (args[i] == "--seed" && i + 1 < args.Length) seed = int.Parse(args[++i]);
                else file = args[i];
            }
            GameHost.Start(data, seed, Console.Out);
            TextReader input = file != null ? new StreamReader(file) : Console.In;
            string line;
            while ((line = input.ReadLine()) != null && GameHost.Execute(line)) { }
            return GameHost.PrintErrors() == 0 ? 0 : 1;
        }
    }
}
