/*
 * Holds a category read from the web API.
 */
namespace SelneRix.Model
{
    public class Category
    {
        public string Category_ID { get; set; }

        public string Name { get; set; }

        public string Name_Myanmar { get; set; }

        public string Name_Myanmar3 { get; set; }

        /// <summary>
        /// Name "Banks" with Name_Myanmar "B" gives "Banks[B]"; a null part becomes empty text.
        /// </summary>
        public string MyanmarEnglish
        {
            get { return Name + "[" + Name_Myanmar + "]"; }
        }
    }
}
