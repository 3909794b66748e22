/*
 * Collects query parameters as text keyed by name; adding a key that is already present makes
 * Dictionary.Add throw.
 */
using System;
using System.Collections.Generic;

namespace DBUtil
{
    public class QueryParam
    {
        private Dictionary<String, String> param = new Dictionary<String,String>();

        public QueryParam()
        {
        }

        public void AddParam(String Key, String Value)
        {
            param.Add(Key,Value);
        }

        public void AddParam(String Key, Double Value)
        {
            // Commas become dots, so a number formatted with a comma separator still gives "1.5".
            param.Add(Key, Value.ToString().Replace(@",", @"."));
        }

        public void AddParam(String Key, Int32 Value)
        {
            param.Add(Key, Value.ToString());
        }

        public Dictionary<String, String> getParam()
        {
            return param;
        }

        public void Clear()
        {
            param.Clear();
        }
    }

}
