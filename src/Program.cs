/*
 * Asks on the console for a directory, hashes every file beneath it, including subfolders, with
 * MD5, and writes each path and hash as an indented JSON array to output.json in the working
 * directory. Main fills the shared static list _fileHashes with one entry per file, using
 * CreateMd5ForFile for each hash, and then serializes that list. Answering exactly "y" swaps the
 * entered root for a domain; otherwise full paths are kept, and backslashes become slashes in both
 * cases.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace FileHasher
{
    /// <summary>
    /// Json.NET serializes public fields by default, so each entry becomes an object with "file"
    /// and "hash" keys.
    /// </summary>
    [Serializable]
    public struct fileHashes
    {
        public string file;
        public string hash;

        public fileHashes(string file, string hash)
        {
            this.file = file;
            this.hash = hash;
        }
    }

    class Program
    {
        public static string path;
        public static string domain;

        static void Main(string[] args)
        {
            Console.WriteLine("Enter the the directory with the files to hash in MD5.");

            path = Console.ReadLine();

            Console.WriteLine("Do you want to use a domain name to replace the root folder? [y/n]");

            // Only a lowercase "y" picks the domain branch; "Y" or anything else keeps full paths.
            if (Console.ReadLine() == "y")
            {
                Console.WriteLine("Enter the domain.");
                domain = Console.ReadLine();

                // Any failure, such as a missing folder or an unreadable file, ends the loop
                // with its message and no output.json is written.
                try
                {
                    string[] files = Directory.GetFiles(path, "*", SearchOption.AllDirectories);
                    Console.WriteLine($"Found {files.Length} in the path.");

                    foreach (string file in files)
                    {

                        // Drops as many leading characters as the entered path has, so root
                        // "C:\site", file "C:\site\img\a.png" and domain "cdn" give
                        // "cdn/img/a.png".
                        string newPath = (domain + file.Substring(path.Length)).Replace(@"\", "/");

                        _fileHashes.Add(new fileHashes(newPath, CreateMd5ForFile(file)));

                        Console.WriteLine("Added File : " + file);
                    }

                    File.WriteAllText("./output.json", JsonConvert.SerializeObject(_fileHashes, Formatting.Indented));

                    Console.WriteLine("Done!");
                }
                catch (Exception e) { Console.WriteLine("Error : " + e.Message); }
            }
            else
            {
                try
                {
                    string[] files = Directory.GetFiles(path, "*", SearchOption.AllDirectories);
                    Console.WriteLine($"Found {files.Length} in the path.");

                    foreach (string file in files)
                    {

                        // "C:\site\a.txt" becomes "C:/site/a.txt".
                        string newPath = file.Replace(@"\", "/");

                        _fileHashes.Add(new fileHashes(newPath, CreateMd5ForFile(file)));

                        Console.WriteLine("Added File : " + file);
                    }

                    File.WriteAllText("./output.json", JsonConvert.SerializeObject(_fileHashes.ToArray(), Formatting.Indented));

                    Console.WriteLine("Done!");
                }
                catch (Exception e) { Console.WriteLine("Error : " + e.Message); }
            }

            // Blocks until Enter is pressed before the program exits.
            Console.ReadLine();
        }

        /// <summary>
        /// Reads the whole file into memory; the 16 hash bytes each become two uppercase hex
        /// digits, so 0x0A gives "0A" and the result has 32 characters.
        /// </summary>
        public static String CreateMd5ForFile(string path)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] bytes = File.ReadAllBytes(path);
                byte[] hash = md5.ComputeHash(bytes);
                StringBuilder stringBuilder = new StringBuilder();
                for (int i = 0; i < hash.Length; i++)
                { stringBuilder.Append(hash[i].ToString("X2")); }
                return stringBuilder.ToString();
            }
        }

        /// <summary>
        /// Entries are added in the order GetFiles returns the files.
        /// </summary>
        public static List<fileHashes> _fileHashes = new List<fileHashes>();
    }
}
