// The start of the game outside Unity: it will build the scenes and run the frame loop (issue 8).
using System;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Console.WriteLine("Idle Defense: the scenes are not built yet.");
            return 0;
        }
    }
}
