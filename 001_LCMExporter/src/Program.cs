/*
 * Command-line entry point whose exit code is an ErrorCodes value. With no arguments it only
 * compares the MD5 hash of LorroZo.exe against a fixed hex string. Otherwise it parses a path, a
 * string, two flags and trailing numeric filters, then checks the file exists and calls
 * LCMExporterInterface.write_maps. Any exception, including a parse failure, is printed and
 * returns UNKNOWN_ERROR.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LorroZo;


namespace LCMExporter
{
    class Program
    {
        /*
         * checks to ensure the user couldnt modify dependency files
        */
        private static int security_check()
        {
            System.Security.Cryptography.MD5 mdCrypt = System.Security.Cryptography.MD5.Create();

            bool safe = false;
            using (var stream = System.IO.File.OpenRead("LorroZo.exe"))
            {
                var hash = mdCrypt.ComputeHash(stream);

                // BitConverter gives dash-separated uppercase hex pairs, so removing the dashes
                // yields the 32-character form compared here.
                safe = BitConverter.ToString(hash).Replace("-", string.Empty) == "58B875A52DBC5E0E0F1FF74329B5AB30";
                
            }

            if(safe == true)
            {
                return (int)ErrorCodes.SUCCESS;
            }
            return (int)ErrorCodes.CORRUPTED_DEPENDENCIES;
        }

        static int Main(string[] args)
        {
            try
            {
                if(args.Length == 0)
                {
                    return security_check(); // if no args are passed, run security check
                }

                string path = args[0]; // path to lcm file
                // With one to three arguments, this indexing or the parsing below throws, and the
                // catch returns UNKNOWN_ERROR.
                string additional_string = args[1]; // additional string (import/export prefix or filename, as appropriate)
                int temporal_range = Int32.Parse(args[2]); // temporal range flag (1 = enabled)
                int rounding = Int32.Parse(args[3]); // rounding flag (1 = enabled)
                List<long> filter_values = new List<long>();
                // Arguments from index 4 onward become filters; if there are none, the list stays
                // empty.
                for(int i = 4; i < args.Length; i++)
                {
                    filter_values.Add(long.Parse(args[i]));
                }

                if (!File.Exists(path))
                {
                    return (int)ErrorCodes.FILE_NOT_FOUND;
                }

                // Each flag is true only when its argument is exactly 1, so 0 or 2 both disable
                // it.
                LCMExporterInterface.write_maps(path, additional_string, temporal_range == 1, rounding == 1, filter_values);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return (int)ErrorCodes.UNKNOWN_ERROR;
            }

            return (int)ErrorCodes.SUCCESS;
        }
    }
}
