/*
 * Plays the one session file named on the command line; any other argument count prints usage and
 * returns 2.
 */
using System;

namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: dotnet run --project player -- SESSION_FILE");
                return 2;
            }
            Session.Run(args[0]);
            return 0;
        }
    }
}
