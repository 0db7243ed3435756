using System;

namespace CosmicIntern.Example
{
    /// <summary>
    /// Plays the game's scene on the engine stand-in: reads one command a line from standard input
    /// (wait S, press K, hold K S, click X Y, drag X1 Y1 X2 Y2, screen, focus off|on) until its end or
    /// the game quits; the end of the input closes the window.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            Host.Boot();
            string line;
            while (!Host.Quit && (line = Console.ReadLine()) != null)
            {
                var output = Host.Run(line);
                if (output != null) Console.WriteLine(output);
            }
            Host.Close();
        }
    }
}
