/*
 * Singleton holding the database folder, persistentDataPath plus "/db/". Until OpenDB runs,
 * GetPath returns an empty string.
 */
using UnityEngine;
using BribeTo.Util;
using System.IO;
namespace BribeTo.DB
{
    public class DBManager : Singleton<DBManager>
    {

       

        private string path = "";

        public void OpenDB()
        {

            path = Application.persistentDataPath + "/db/";
            Singleton<FileUtil>.Instance.CreateDirectory(path);
        }
        public string GetPath()
        {
            return path;
        }
      
    }
}
