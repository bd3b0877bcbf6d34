// The start: boots the stand-in host with GarmeRo and feeds each line of standard input to the game console.
using System.IO;
using Example;

string configFolder = args.Length > 0 ? args[0] : Path.Combine(Directory.GetCurrentDirectory(), "BepInEx", "config");
Host.Start(configFolder);
string line;
while ((line = System.Console.In.ReadLine()) != null)
    foreach (string printed in Host.Type(line))
        System.Console.WriteLine(printed);
Host.Stop();
