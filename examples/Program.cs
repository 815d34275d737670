/*
 * Takes the first argument as a folder number, finds the class Example plus that number in this
 * assembly, and hands the remaining arguments to its static Run; it returns 2 when the argument or
 * class is missing, else 0.
 */
using System;
using System.Linq;

namespace Ufida.T.Examples
{
    /// <summary>
    /// Runs folder NNN's example: the class Example{NNN} with a static Run(string[] input).
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("usage: Ufida.T.Examples.exe NNN [input...]");
                return 2;
            }
            Type type = typeof(Program).Assembly.GetType("Ufida.T.Examples.Example" + args[0]);
            if (type == null)
            {
                Console.WriteLine("no example for folder " + args[0]);
                return 2;
            }
            type.GetMethod("Run").Invoke(null, new object[] { args.Skip(1).ToArray() });
            return 0;
        }
    }
}
