using System;
using System.IO;
using Lanrovia.Common;

namespace OmpPluginInstaller
{
    /// <summary>
    /// Plugin packages: one file holding a folder's files. It holds the file count, then for each
    /// file its name relative to the folder ('/'-separated), its length and its bytes.
    /// </summary>
    public static class PluginManager
    {
        public static void CreatePluginPackage(string directory, BinaryWriter bw)
        {
            string root = Path.GetFullPath(directory).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string[] files = Directory.GetFiles(root, "*", SearchOption.AllDirectories);
            Array.Sort(files, StringComparer.Ordinal);
            bw.Write(files.Length);
            foreach (string file in files)
            {
                byte[] data = File.ReadAllBytes(file);
                bw.Write(file.Substring(root.Length).Replace(Path.DirectorySeparatorChar, '/'));
                bw.Write((long)data.Length);
                bw.Write(data);
            }
        }

        /// <summary>
        /// Unpacks the package into the plugins folder, replacing files of the same names.
        /// </summary>
        public static bool InstallPlugin(string packagePath, string pluginFolder)
        {
            try
            {
                using (BinaryReader br = new BinaryReader(new FileStream(packagePath, FileMode.Open, FileAccess.Read)))
                {
                    int count = br.ReadInt32();
                    for (int i = 0; i < count; i++)
                    {
                        string name = br.ReadString();
                        byte[] data = br.ReadBytes((int)br.ReadInt64());
                        string path = Path.Combine(pluginFolder, name.Replace('/', Path.DirectorySeparatorChar));
                        Directory.CreateDirectory(Path.GetDirectoryName(path));
                        File.WriteAllBytes(path, data);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                LanroviaErrorManager.WriteError("InstallPlugin " + packagePath, ex);
                return false;
            }
        }
    }
}
