/*
 * Thin wrappers over System.IO for creating and checking files and directories. Paths are joined
 * by plain concatenation, so path must end with a separator, e.g. "data/" + "a.txt".
 */
using System.IO;
using UnityEngine;

namespace BribeTo.Util
{
    /// <summary>
    /// 文件工具
    /// </summary>
    public class FileUtil : Singleton<FileUtil>
    {
        public void CreateFile(string path, string fileName, string content) {
            // File.CreateText overwrites an existing file and throws if the directory is missing,
            // so CreateDirectory has to run first.
            StreamWriter sw = File.CreateText(path + fileName);
            sw.Write(content);
            sw.Close();
        }
        public void CreateDirectory(string path) {
            if (IsDirectoryExists(path)) {
                return;
            }
            Directory.CreateDirectory(path);
        }
        public bool IsFileExists(string path, string fileName) {
            return File.Exists(path+fileName);
        }
        public bool IsDirectoryExists(string path)
        {
            return Directory.Exists(path);
        }
    }
}
