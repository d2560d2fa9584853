// The start: does the part that the engine's player does on the phone. It sets the engine
// stand-in's folders, starts the stand-in servers, registers a builder for each scene, loads
// scene 0 and then runs frames and reads commands from standard input, a line each.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string data = Path.Combine(Environment.CurrentDirectory, ".hostdata");
            bool verbose = false;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--data" && i + 1 < args.Length)
                {
                    data = args[++i];
                }
                else if (args[i] == "--verbose")
                {
                    verbose = true;
                }
                else if (args[i] == "--debug-build")
                {
                    Engine.DebugBuild = true;
                }
            }

            Start.Setup(data);
            ScreenRecord.Attach();
            string logPath = Path.Combine(data, "log.txt");
            StreamWriter log = new StreamWriter(logPath, false) { AutoFlush = true };
            Engine.Log += line =>
            {
                log.WriteLine(line);
                if (verbose)
                {
                    Console.Error.WriteLine(line);
                }
            };
            Start.Boot();

            Console.WriteLine("Started. Commands: " + Commands.Help);
            string command;
            while (!Engine.QuitRequested && (command = Console.ReadLine()) != null)
            {
                command = command.Trim();
                if (command.Length == 0 || command.StartsWith("#"))
                {
                    continue;
                }
                if (command == "quit")
                {
                    break;
                }
                foreach (string line in Commands.Run(command))
                {
                    Console.WriteLine(line);
                }
            }
            if (Engine.QuitRequested)
            {
                Console.WriteLine("The game quit (Application.Quit).");
            }
            Start.Stop();
            log.Dispose();
            return 0;
        }
    }
}
