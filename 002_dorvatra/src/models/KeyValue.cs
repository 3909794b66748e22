/*
 * Small holder for a key with a numeric, string or id value.
 */
using System;

namespace dorvatra.models
{
    public class KeyValue
    {
        public int id { get; set; }
        public double value { get; set; }
        public String key { get; set; }
        public String svalue { get; set; }

        /// <summary>
        /// Each constructor sets only its pair; the other fields keep their defaults (0 or null).
        /// </summary>
        public KeyValue(String k, double v)
        {
            key = k;
            value = v;
        }

        public KeyValue(int pid,String pnm)
        {
            id = pid;
            key = pnm;
        }
        public KeyValue(String pkey,String pvalue)
        {
            key = pkey;
            svalue = pvalue;
        }
    }
}
