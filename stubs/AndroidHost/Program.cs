// The phone: starts the app as Android does, then prints the screen after every command read from
// standard input.
using System;

namespace AndroidHost
{
    public static class Program
    {
        public static void Main()
        {
            var phone = Phone.Start();
            Console.WriteLine(phone.Screen());
            // A blank line ends each screen.
            Console.WriteLine();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim() == "quit")
                    break;
                if (line.Trim().Length == 0)
                    continue;
                Console.WriteLine("> " + line);
                Console.WriteLine(phone.Do(line));
                Console.WriteLine();
                if (phone.IsClosed)
                    break;
            }
        }
    }
}
