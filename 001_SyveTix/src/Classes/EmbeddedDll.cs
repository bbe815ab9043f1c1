/*
 * Writes the given bytes to a file with the given name in the application directory, only when no
 * file of that name exists yet, so an existing copy is never overwritten.
 */
using System;
using System.IO;

namespace SyveTix.Classes
{
    public static class EmbeddedDll
    {
        public static void ExtractEmbeddedDlls(string dllName, byte[] resourceBytes)
        {

            string filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, dllName);

            if (!File.Exists(filePath))
            {
                File.WriteAllBytes(filePath, resourceBytes);
            }
        }
    }
}
