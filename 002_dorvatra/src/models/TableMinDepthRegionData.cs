/*
 * Keeps the whole MIN_DEPTH_DEFAULT table in memory and reads it by column position: column 1 is
 * the region, column 2 the city, column 3 the returned value. The three lookups narrow from
 * region, to cities in a region, to the value for one city.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using DBUtil;
using dorvatra.common;

namespace dorvatra.models
{
    public class TableMinDepthRegionData
    {
        public DataTable dt;

        public TableMinDepthRegionData()
        {

            //получение массива с данными
            var rd = App.db.OpenSQLP("select * from MIN_DEPTH_DEFAULT");
            dt = rd.Data;

        }

        public string[] GetRegions()
        {
            var list = new List<string>();
            foreach (DataRow r in this.dt.Rows)
            {
                // Keeps each region once, in first-seen order.
                if (!list.Contains(r[1].ToString()))
                {
                    list.Add(r[1].ToString());
                }
                
            }
            return list.ToArray();
        }
        public string[] GetCity(string Region)
        {
            var list = new List<string>();
            foreach (DataRow r in this.dt.Rows)
            {

                // Returns the cities whose row's region matches exactly. Duplicate city rows are
                // all kept.
                if(r.ItemArray[1].ToString()==Region)
                {
                    list.Add(r[2].ToString());
                }
            }
            return list.ToArray();
        }

        public string GetMt(string City)
        {
            foreach (DataRow r in this.dt.Rows)
            {
                // The first row with a matching city wins, even if another region has a city of
                // the same name.
                if (r.ItemArray[2].ToString() == City)
                {
                    return r.ItemArray[3].ToString();
                }
            }
            // A sentinel text, not an exception, marks an unknown city.
            return "не найдено";
        }
    }
}
