/*
 * A cache entry pairing a string Key with a Data value of type T; Json.NET serializes both public
 * properties.
 */
using UnityEngine;




namespace BribeTo.DB
{
    public class DBObj<T>
    {

        private string key = "";
        private T _data;

        public T Data
        {
            get
            {
                return _data;
            }

            set
            {
                _data = value;
            }
        }
        public string Key
        {
            get;
            set;
        }

       
    }
}
