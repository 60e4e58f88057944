// Stand-in for the Android head: starts the app and reads typed commands, one a line, until quit or the end of input.
using System;

namespace JalneVia.Host
{
    public static class Program
    {
        public static void Main()
        {
            var session = new Session();
            Console.WriteLine(session.Screen());
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
                Console.WriteLine(session.Run(line));
        }
    }
}
