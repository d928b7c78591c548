/*
 * Simple business record with a fixed sample list: GetList builds six entries in code, each with
 * the literal text "address" and an image name, leaving id and unique_id at their defaults.
 */
using System.Collections.Generic;

namespace SelneRix.ViewModel
{
    public class Business
    {
        public int id { get; set; }
        public string unique_id { get; set; }
        public string name { get; set; }
        public string address { get; set; }
        public string imgname { get; set; }

        /// <summary>
        /// Sets only name, address and imgname; id stays 0 and unique_id stays null until they are
        /// assigned.
        /// </summary>
        public Business(string name, string address, string imgname)
        {
            this.name = name;
            this.address = address;
            this.imgname = imgname;
        }

        /// <summary>
        /// Returns a new list on each call, so callers may change it without affecting later calls.
        /// </summary>
        public static List<Business> GetList()
        {
            List<Business> objList = new List<Business>();
            objList.Add(new Business("Diamond Star", "address", "my_telbenia_deal"));
            objList.Add(new Business("Great Feel Hotel", "address", "my_telbenia_event"));
            objList.Add(new Business("Myittar Yeik", "address", "my_telbenia_flim"));
            objList.Add(new Business("New Tiger Hotel", "address", "my_yangson_gold_rate"));
            objList.Add(new Business("Ocean Blue", "address", "my_telbenia_promos"));
            objList.Add(new Business("Okkala Hotel", "address", "my_telbenia_fuel"));


            return (objList);
        }


    }
}
