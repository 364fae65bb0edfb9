/*
 * Looks up data access objects and JSON tables by name and caches both on first use. GetDal
 * creates an instance of the named type found in Assembly-CSharp and returns that same object on
 * later calls. GetDatas reads StreamingAssets/<name>.json into a List<T> once and serves it from
 * the cache afterwards.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Networking;

public class DataManager : Singleton<DataManager>
{
    //对象字典
    private Dictionary<string, object> dalDicts = new Dictionary<string, object>();
    //数据字典
    private Dictionary<string, object> dataDicts = new Dictionary<string, object>();
    public object GetDal(string name)
    {
        
        if (!dalDicts.ContainsKey(name))
        {
            object obj = System.Activator.CreateInstance(Assembly.Load("Assembly-CSharp").GetType(name));

            dalDicts.Add(name, obj);

            return obj;
        }
        else
        {
            object obj = null;
            dalDicts.TryGetValue(name, out obj);
            return obj;
        }
    }

    public List<T> GetDatas<T>(string name)
    {
        if (!dataDicts.ContainsKey(name))
        {
            List<T> obj = ReadJsonData<T>(name);
            dataDicts.Add(name, obj);
            return obj;
        }
        else
        {
            object obj = null;
            dataDicts.TryGetValue(name, out obj);
            // A name cached with one element type cannot be read back with another, because this
            // cast would fail.
            return (List<T>)obj;
        }
    }

    public void InitDataString()
    {
    }


    public string getTextForStreamingAssets(string path)
    {
        string filePath = "";
        
        if (Application.platform == RuntimePlatform.Android)//Application.dataPath为jar:file:filePath
        {
            filePath =  Application.streamingAssetsPath+"/"+ path;
            
        }else
        {
            filePath = "file:///" + Application.streamingAssetsPath+"/"+path;
        }
        using WWW www = new WWW(filePath);
        // Spins until the read completes, which blocks the calling thread for the whole load.
        while (!www.isDone)
        {

        }
        if (www.error != null)
        {
            Debug.LogError("error : " + filePath);
            return "";
        }
        return www.text;
    }

    public List<T> ReadJsonData<T>(string path)
    {
        return JsonConvert.DeserializeObject<List<T>>(getTextForStreamingAssets(path + ".json"));
    }
}
