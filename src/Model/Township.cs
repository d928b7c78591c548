/*
 * Two township shapes: Townships maps rows of the SQLite Townships table, keyed by Township_ID,
 * while Township carries the same name fields without table mapping and builds a combined label
 * from them.
 */
using Newtonsoft.Json;
using SQLite;


namespace SelneRix.Model
{
    [Table("Townships")]
    public class Townships
    {
        /// <summary>
        /// Township_ID is the primary key, so two rows cannot share an ID.
        /// </summary>
        [PrimaryKey, Column("Township_ID")]
        public string Township_ID { get; set; }

        [MaxLength(255),Column("Name")]
        public string Name { get; set; }       

        [MaxLength(500), Column("Name_Myanmar")]
        public string Name_Myanmar { get; set; }

        [MaxLength(500), Column("Name_Myanmar3")]
        public string Name_Myanmar3 { get; set; }

        public string Division_ID { get; set; }

        public string Code_Order { get; set; }

    }

    public class Township
    {
        public string Township_ID { get; set; }       
        
        public string Name { get; set; }

        public string Name_Myanmar { get; set; }

        public string Name_Myanmar3 { get; set; }

        public string MyanmarEnglish
        {
            get
            {
                // Puts the Myanmar name in brackets after the English one, e.g. Name "A" and
                // Name_Myanmar "B" give "A[B]"; a null part becomes empty text.
                string NameMyanmarEnglish = this.Name + "[" + this.Name_Myanmar +"]";
                return NameMyanmarEnglish;
            }
        }
    }
}
