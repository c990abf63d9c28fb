/*
 * Writes two entries to a temporary config file through Utils, prints each line read back and the
 * value mapped from one label, deleting the file before and after running.
 */
using System;
using System.IO;
using Common;

namespace Example
{
    public static class Program
    {
        public static void Main()
        {
            string path = Path.Combine(Path.GetTempPath(), "cluster_config.txt");
            File.Delete(path);
            Utils.WriteConfigFile(path, "cluster_name=我的世界");
            Utils.WriteConfigFile(path, "max_players=6");
            foreach (string line in Utils.ReadConfigFile(path))
            {
                Console.WriteLine(line);
            }
            Console.WriteLine("很长季 = " + Utils.GetValueFromItem("很长季"));
            File.Delete(path);
        }
    }
}
