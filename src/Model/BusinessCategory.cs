/*
 * Maps a link row that joins a Business_ID to a Category_ID string. The row is keyed by its own
 * BizCat_ID and has an integer Main column.
 */
using SQLite;

namespace SelneRix.Model
{
    public class BusinessCategory
    {
        [PrimaryKey]
        [Column("BizCat_ID")]
        public int BizCat_ID { get; set; }

        [Column("Business_ID")]
        public int Business_ID { get; set; }

        [MaxLength(36)]
        [Column("Category_ID")]
        public string Category_ID { get; set; }

        [Column("Main")]
        public int Main { get; set; }
    }
}
