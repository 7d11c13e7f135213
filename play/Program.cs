using System;
using System.IO;

namespace Play
{
    /// <summary>
    /// The start: `dotnet run --project play [-- [--seed N] [--data DIR] [FILE]]` loads LogoScene and
    /// runs the commands read from FILE or standard input (see Host).
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var file = Host.Start(args);
            if (file != null && !File.Exists(file))
            {
                Console.Error.WriteLine("error: no file " + file);
                return 1;
            }
            using (var input = file != null ? new StreamReader(file) : Console.In)
            {
                string line;
                while (!Host.Done && (line = input.ReadLine()) != null)
                    Console.Write(Host.Do(line));
            }
            return 0;
        }
    }
}
