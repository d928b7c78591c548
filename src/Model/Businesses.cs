/*
 * Maps the Businesses SQLite table, keyed by Business_ID, with each business stored as one flat
 * row. Fields that BusinessApiDTO holds as lists are plain strings here, each with its own
 * MaxLength limit; this covers Website, Logo, SocialProfile, GoogleMap, WorkingHour, VideoLink and
 * Photos. BaseRepository creates this table when it is constructed.
 */
using SQLite;

namespace SelneRix.Model
{
    [Table("Businesses")]
    public class Businesses
    {
        [PrimaryKey]
        [Column("Business_ID")]
        public int Business_ID { get; set; }

        [MaxLength(500)]
        [Column("Name")]
        public string Name { get; set; }

        [MaxLength(500)]
        [Column("Name_Myanmar")]
        public string Name_Myanmar { get; set; }

        [MaxLength(500)]
        [Column("Name_Myanmar3")]
        public string Name_Myanmar3 { get; set; }

        [MaxLength(500)]
        [Column("Phones")]
        public string Phones { get; set; }

        [MaxLength(1000)]
        [Column("Emails")]
        public string Emails { get; set; }

        [MaxLength(1000)]
        [Column("Address")]
        public string Address { get; set; }

        [MaxLength(36)]
        [Column("Township_ID")]
        public string Township_ID { get; set; }

        [MaxLength(255)]
        [Column("Township")]
        public string Township { get; set; }

        /// <summary>
        /// Points is stored as a decimal column, while most other fields are text.
        /// </summary>
        [Column("Points")]
        public decimal Points { get; set; }

        /// <summary>
        /// 4000 characters is the widest limit in this table. It is shared by profile, products,
        /// specialization, map, hours and photos; VideoLink stops at 2000.
        /// </summary>
        [MaxLength(4000)]
        [Column("BusinessProfile")]
        public string BusinessProfile { get; set; }

        [MaxLength(1000)]
        [Column("Website")]
        public string Website { get; set; }

        [MaxLength(1000)]
        [Column("Logo")]
        public string Logo { get; set; }

        [MaxLength(1000)]
        [Column("SocialProfile")]
        public string SocialProfile { get; set; }

        [MaxLength(4000)]
        [Column("ProductService")]
        public string ProductService { get; set; }

        [MaxLength(4000)]
        [Column("Specialization")]
        public string Specialization { get; set; }

        [MaxLength(4000)]
        [Column("GoogleMap")]
        public string GoogleMap { get; set; }

        [MaxLength(4000)]
        [Column("WorkingHour")]
        public string WorkingHour { get; set; }

        [MaxLength(2000)]
        [Column("VideoLink")]
        public string VideoLink { get; set; }

        [MaxLength(4000)]
        [Column("Photos")]
        public string Photos { get; set; }

        /// <summary>
        /// Code_Order has no Column or MaxLength attribute, so sqlite-net maps it under its
        /// property name with no length limit set here.
        /// </summary>
        public string Code_Order { get; set; }
    }
}
