/*
 * Maps the Categories SQLite table, keyed by a string Category_ID. It holds names in three forms
 * and an unattributed Code_Order that CategoryRepository sorts by.
 */
using SQLite;

namespace SelneRix.Model
{
    [Table("Categories")]
    public class Categories
    {
        [PrimaryKey]
        [Column("Category_ID")]
        public string Category_ID { get; set; }

        [MaxLength(255)]
        [Column("Name")]
        public string Name { get; set; }

        [MaxLength(500)]
        [Column("Name_Myanmar")]
        public string Name_Myanmar { get; set; }

        [MaxLength(500)]
        [Column("Name_Myanmar3")]
        public string Name_Myanmar3 { get; set; }

        public string Code_Order { get; set; }
    }
}
