using System;

namespace meraSerwer
{
    public class main
    {
        /// <summary>
        /// The message of the last request: what was done, or why it failed.
        /// </summary>
        public static string info;

        /// <summary>
        /// Starts the server on the address given as the first argument, http://localhost:8080/
        /// when none is given.
        /// </summary>
        static void Main(string[] args)
        {
            string address = args.Length > 0 ? args[0] : "http://localhost:8080/";
            server s = new server(address);
            Console.WriteLine("listening on " + address);
            s.Run();
        }
    }
}
