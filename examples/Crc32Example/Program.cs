using System;
using System.IO;
using com.hp.btb.cee.util;

namespace Crc32Example
{
    /// <summary>
    /// Prints the CRC-32 of a text, and of a file's bytes read as an array and through a stream.
    /// Usage: Crc32Example.exe TEXT [FILE]
    /// </summary>
    internal class Program
    {
        private static void Main(string[] args)
        {
            CRC32Util crc = new CRC32Util();
            string text = args.Length > 0 ? args[0] : "123456789";
            Console.WriteLine("text   {0:X8}", crc.getCRC32(text));
            if (args.Length > 1)
            {
                Console.WriteLine("bytes  {0:X8}", crc.getCRC32(File.ReadAllBytes(args[1])));
                using (BufferedStream stream = new BufferedStream(File.OpenRead(args[1])))
                {
                    Console.WriteLine("stream {0:X8}", crc.getCRC32(stream));
                }
            }
        }
    }
}
