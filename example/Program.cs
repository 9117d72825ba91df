/*
 * The start: a console host that does Unity's part for the game. It registers the scenes, loads
 * the start menu, and then takes one typed command a line and prints what a player would see.
 */
using System;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        Driver.Start();
        Console.WriteLine(Driver.Describe());
        string line;
        while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
        {
            if (line.Trim() == "quit")
            {
                break;
            }
            if (Console.IsInputRedirected)
            {
                Console.WriteLine("> " + line);
            }
            Driver.Command(line);
            Console.WriteLine(Driver.Describe());
        }
    }
}
