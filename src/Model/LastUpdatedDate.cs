/*
 * Maps the LastUpdatedDate SQLite table, which BaseRepository creates. Each row records a total
 * count, an updated count, an integer type and the update date stored as text.
 */
using SQLite;

namespace SelneRix.Model
{
    [Table("LastUpdatedDate")]
    public class LastUpdatedDate
    {
        [PrimaryKey]
        [Column("LastUpdatedDateID")]
        public int LastUpdatedDateID { get; set; }

        [Column("TotalCount")]
        public int TotalCount { get; set; }

        [Column("UpdatedDate")]
        public string UpdatedDate { get; set; }      

        [Column("UpdatedCount")]
        public int UpdatedCount { get; set; }         

        [Column("UpdatedType")]
        public int UpdatedType { get; set; }  
    }
}
