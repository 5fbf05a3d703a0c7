/*
 * Stores named bool and string values in two separate dictionaries, so one key may hold a bool and
 * a string at once.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace UlpbtUtils
{
    [Serializable()]
    public class FormValueCollection
    {
        private Dictionary<string, bool> boolCollection = new Dictionary<string, bool>();
        private Dictionary<string, string> stringCollection = new Dictionary<string, string>();

        public void AddBool(string key, bool boolValue)
        {
            // Throws ArgumentException if the key is already present.
            boolCollection.Add(key, boolValue);
        }

        public bool GetBool(string key)
        {
            // Throws KeyNotFoundException if the key was never added.
            return boolCollection[key];
        }

        public void AddString(string key, string stringValue)
        {
            stringCollection.Add(key, stringValue);
        }

        public string GetString(string key)
        {
            return stringCollection[key];
        }

        public void Clear()
        {
            boolCollection.Clear();
            stringCollection.Clear();
        }
    }
}
