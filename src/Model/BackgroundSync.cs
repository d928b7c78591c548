/*
 * Maps the BackgroundSync SQLite table with sqlite-net attributes. Each row is keyed by
 * BackgroundSyncID and holds updated and total counts, an integer type, and a from/to date range
 * stored as strings.
 */
using SQLite;

namespace SelneRix.Model
{
    [Table("BackgroundSync")]
    public class BackgroundSync
    {
        [PrimaryKey]
        [Column("BackgroundSyncID")]
        public int BackgroundSyncID { get; set; }

        [Column("UpdatedCount")]
        public int UpdatedCount { get; set; }

        [Column("TotalCount")]
        public int TotalCount { get; set; }

        [Column("UpdatedType")]
        public int UpdatedType { get; set; }

        [Column("FromDate")]
        public string FromDate { get; set; }

        [Column("ToDate")]
        public string ToDate { get; set; }
    }
}
