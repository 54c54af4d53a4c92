/*
 * Writes error text unchanged to standard output as one line, with no formatting or logging.
 */
using System;

namespace DependsNet
{
    class ErrorDump
    {
        public static void DumpError(string s) 
        {
            Console.WriteLine(s);
        }
    }
}
