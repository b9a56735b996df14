// The example host's entry: sets Main's switches from Name=value arguments, then reads commands
// from standard input, one a line, until quit or the end of input.
using System;

namespace Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var host = new GameHost(null, args);
            string line;
            while (!host.Quitted && (line = Console.ReadLine()) != null)
            {
                Console.Write(host.Execute(line));
            }
            host.Quit();
            return 0;
        }
    }
}
