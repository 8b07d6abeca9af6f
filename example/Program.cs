// Starts the scene with the weapon of the index given (0 without one), then plays each line of
// standard input; at its end it quits as Unity does.
using System;
using UnityEngine;

Scene.Load(args.Length > 0 ? int.Parse(args[0]) : 0);
string line;
while ((line = Console.ReadLine()) != null)
{
    Console.Write(Scene.Do(line));
}
Engine.Quit();
