/*
 * Keeps one instance per type name, built by reflection on first request and reused afterwards,
 * and deletes stored files under the persistent db folder.
 */
using UnityEngine;
using System.Reflection;
using System.IO;
using System.Collections.Generic;

public class CacheManager : Singleton<CacheManager> 
{
    /// <summary>
    /// Maps a type name to the single instance made for it; no shown code removes entries.
    /// </summary>
    private Dictionary<string, object> caches = new Dictionary<string, object>();

    public void InitCaches()
    {
    }

    public object GetCache(string name)
    {
        if (!caches.ContainsKey(name))
        {
            // 获取当前执行程序集  
            Assembly asm = Assembly.Load("Assembly-CSharp");
            // Throws if Assembly-CSharp has no type with this exact name, because GetType then
            // returns null.
            object obj = System.Activator.CreateInstance(asm.GetType(name));

            caches.Add(name, obj);

            return obj;
        }
        else
        {
            object val = null;
            caches.TryGetValue(name, out val);

            return val;
        }
    }

    public void Persist()
    {

    }

    public void Clear()
    {
        DirectoryInfo fatherFolder = new DirectoryInfo(Application.persistentDataPath + "/db/");
        FileInfo[] allFiles = fatherFolder.GetFiles("*");//*表示所有的

        for (int i = 0; i < allFiles.Length; i++)
        {
            // Keeps any file whose name contains new_ anywhere, so new_a.db survives while a.db is
            // deleted.
            if (allFiles[i].Name.IndexOf("new_") == -1)
            {
                File.Delete(allFiles[i].FullName);
            }
        }
    }
}
