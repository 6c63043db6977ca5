// Reads typed input a line at a time, "KEYS FRAMES" or "wait FRAMES", runs it and prints one
// status line; the end of input ends the program.
using System;

public static class Program
{
    public static void Main()
    {
        var host = new Host();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            try
            {
                host.Run(words[0], int.Parse(words[1]));
                Console.WriteLine(host.Status());
            }
            catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is System.Collections.Generic.KeyNotFoundException)
            {
                Console.WriteLine("expected KEYS FRAMES (keys left, right, up, down, space, joined with +) or wait FRAMES");
            }
        }
    }
}
