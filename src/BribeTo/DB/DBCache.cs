/*
 * Holds one named cache of DBObj<T> entries keyed by Key, loaded from and saved to a file of that
 * name under DBManager's path. LoadFromDB decodes the file text with BCEngine.Decode and
 * deserializes a JSON list. FastPersist serializes the list, encodes it with BCEngine.Encode and
 * overwrites the file. Init and DBManager.OpenDB must run first to set the name and the path.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;
using BribeTo.Util;

namespace BribeTo.DB
{
    public class DBCache
    {
        protected string cacheName = "";

        /// <summary>
        /// Values are boxed DBObj&lt;T&gt;. The load and persist methods cast to a single T, so one
        /// cache should hold one type.
        /// </summary>
        protected Dictionary<string,System.Object> dbObjs=new Dictionary<string, System.Object>();
        public void Init(string name)
        {
            cacheName = name;
        }

        public void LoadFromDB<T>()
        {

            // A missing file is not an error; the cache keeps whatever it already holds.
            if (Singleton<FileUtil>.Instance.IsFileExists(Singleton<DBManager>.Instance.GetPath(), cacheName) == false)
            {
                return;
            }
            using StreamReader file = File.OpenText(Singleton<DBManager>.Instance.GetPath() + cacheName);
            string contect = file.ReadToEnd();
            contect = BCEngine.Decode(contect);
            file.Close();

            var objList = toObject<T>(contect);
            foreach (var obj in objList)
            {
                // Dictionary.Add throws on a key already present, so a load expects an empty cache
                // and unique keys in the file.
                dbObjs.Add(obj.Key,obj);
            }
        }

        public DBObj<T> NewObjFromTable<T>(string key, T t)
        {
            var obj = new DBObj<T>();

            obj.Key = key;
            obj.Data = t;
            return obj;
        }

        public System.Object GetAllObjs()
        {
            // Returns the live dictionary, so changes by callers change the cache.
            return dbObjs;
        }
        public void AddObj<T>(DBObj<T> obj)
        {
            string key = obj.Key;
            // Inserts a new key, or replaces the entry already stored under it.
            if(!dbObjs.ContainsKey(key))
            {
                dbObjs.Add(key, obj);
            }
            else
            {
                dbObjs[key] = obj;
            }
        }

        public void UpdateObj<T>(DBObj<T> obj)
        {
            string key = obj.Key;
            // The indexer also inserts a missing key, so this acts like AddObj.
            dbObjs[key] = obj;
        }

        public void DeleteObj( string key)
        {
            dbObjs.Remove(key);
        }

        public void FastPersist<T>()
        {
            // Exceptions from casting, serializing or writing are logged, not rethrown.
            try
            {
                var objList = toList<T>();
                
                var json = toJson<T>(objList);
              
                json = BCEngine.Encode(json);
                
                using StreamWriter file = File.CreateText(Singleton<DBManager>.Instance.GetPath() + cacheName);
                file.Write(json);
                file.Close();
            }
            catch(Exception e)
            {
                Debug.LogError("Persisit --- File: "+ Singleton<DBManager>.Instance.GetPath()+cacheName+ "Fail !! Ex: " + e);
            }
        }

        private List<DBObj<T>> toList<T>()
        {
            var objList = new List<DBObj<T>>();
            foreach (var kv in dbObjs)
            {
                // Throws InvalidCastException if an entry was stored with another T.
                var obj = (DBObj<T>)kv.Value;
                objList.Add(obj);
            }
            return objList;
        }
        private string toJson<T>(List<DBObj<T>> objs)
        {
            string str = string.Empty;
           
            str = JsonConvert.SerializeObject(objs);

            return str;
        }

        private List<DBObj<T>> toObject<T>(string json)
        {
            var objs = JsonConvert.DeserializeObject<List<DBObj<T>>>(json);
          
            return objs;
        }

        public string GetGuid()
        {
            System.Guid guid = new System.Guid();

            // A new random GUID, returned as 36-character hyphenated text.
            guid = System.Guid.NewGuid();

            return guid.ToString();

           
        }
       
    }
}
