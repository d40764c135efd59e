using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using Microsoft.Win32;
using OpenMcdf;

namespace Shared
{
    /// <summary>
    /// One Windows Installer package on disk: reads its product code from the package's Property
    /// table, tells whether that product is installed and installs it through msiexec.
    /// </summary>
    public class ProductSetup
    {
        const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";

        readonly bool quiet;

        public ProductSetup(string packagePath, bool quiet)
        {
            PackagePath = packagePath;
            this.quiet = quiet;
            try
            {
                ReadProperties(packagePath).TryGetValue("ProductCode", out string code);
                ProductCode = code;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Could not read the package " + packagePath + ": " + ex.Message);
            }
        }

        public string PackagePath { get; }
        public string ProductCode { get; }

        /// <summary>True when Windows Installer has the package's product registered as installed.</summary>
        public bool IsCurrentlyInstalled
        {
            get
            {
                if (string.IsNullOrEmpty(ProductCode))
                    return false;
                try
                {
                    using (var key = Registry.LocalMachine.OpenSubKey(UninstallKey + ProductCode))
                    {
                        return key != null;
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine("Could not read the installed products: " + ex.Message);
                    return false;
                }
            }
        }

        /// <summary>Installs the package with a verbose log written to logPath; returns msiexec's exit code.</summary>
        public int Install(string logPath)
        {
            var psi = new ProcessStartInfo("msiexec", "/i \"" + PackagePath + "\" " + (quiet ? "/qn" : "/passive") + " /norestart /l*v \"" + logPath + "\"");
            psi.UseShellExecute = false;
            psi.CreateNoWindow = true;
            using (var proc = Process.Start(psi))
            {
                proc.WaitForExit();
                return proc.ExitCode;
            }
        }

        /// <summary>Reads the Property table of an installer database (a compound file whose tables are column-wise streams of string ids).</summary>
        static Dictionary<string, string> ReadProperties(string packagePath)
        {
            var result = new Dictionary<string, string>();
            using (var root = RootStorage.OpenRead(packagePath))
            {
                byte[] pool = ReadStream(root, "_StringPool");
                byte[] data = ReadStream(root, "_StringData");
                byte[] table = ReadStream(root, "Property");

                // The pool starts with the code page; its top bit says string ids take 3 bytes instead of 2.
                bool longIds = (pool[3] & 0x80) != 0;
                var strings = new List<string> { null };
                int offset = 0;
                for (int i = 4; i + 4 <= pool.Length; i += 4)
                {
                    int len = BitConverter.ToUInt16(pool, i);
                    int refs = BitConverter.ToUInt16(pool, i + 2);
                    if (len == 0 && refs != 0 && i + 8 <= pool.Length)
                    {
                        // A string over 64k: this entry holds the high word, the next one the low word.
                        i += 4;
                        len = (refs << 16) + BitConverter.ToUInt16(pool, i);
                    }
                    strings.Add(Encoding.UTF8.GetString(data, offset, len));
                    offset += len;
                }

                int idSize = longIds ? 3 : 2;
                int rows = table.Length / (2 * idSize);
                for (int r = 0; r < rows; r++)
                {
                    string name = StringAt(strings, table, r * idSize, idSize);
                    string value = StringAt(strings, table, (rows + r) * idSize, idSize);
                    if (name != null)
                        result[name] = value;
                }
            }
            return result;
        }

        static string StringAt(List<string> strings, byte[] table, int pos, int idSize)
        {
            int id = table[pos] | (table[pos + 1] << 8) | (idSize == 3 ? table[pos + 2] << 16 : 0);
            return id > 0 && id < strings.Count ? strings[id] : null;
        }

        static byte[] ReadStream(RootStorage root, string table)
        {
            using (var stream = root.OpenStream(EncodeStreamName(table)))
            using (var ms = new MemoryStream())
            {
                stream.CopyTo(ms);
                return ms.ToArray();
            }
        }

        /// <summary>Table streams are named with a marker character and two name characters packed into each character.</summary>
        static string EncodeStreamName(string table)
        {
            var sb = new StringBuilder().Append((char)0x4840);
            for (int i = 0; i < table.Length; i++)
            {
                int c1 = Mime(table[i]);
                if (i + 1 < table.Length)
                {
                    sb.Append((char)(0x3800 + c1 + (Mime(table[i + 1]) << 6)));
                    i++;
                }
                else
                    sb.Append((char)(0x4800 + c1));
            }
            return sb.ToString();
        }

        static int Mime(char c)
        {
            if (c >= '0' && c <= '9') return c - '0';
            if (c >= 'A' && c <= 'Z') return c - 'A' + 10;
            if (c >= 'a' && c <= 'z') return c - 'a' + 36;
            return c == '.' ? 62 : 63;
        }
    }
}
