/*
 * Describes a business record with snake_case columns for names, contact details, address,
 * township, category, postal code, a contact person and a user platform. It has sqlite-net Column
 * and MaxLength attributes but no Table or PrimaryKey attribute, so sqlite-net would use the class
 * name as the table name if the class were mapped.
 */
using SQLite;

namespace SelneRix.Model
{
    public class BizInfo
    {
        [MaxLength(255)]
        [Column("business_name")]
        public string business_name { get; set; }

        [MaxLength(255)]
        [Column("business_name_mm")]
        public string business_name_mm { get; set; }

        [MaxLength(255)]
        [Column("business_name_mm3")]
        public string business_name_mm3 { get; set; }

        [MaxLength(255)]
        [Column("phones")]
        public string phones { get; set; }

        [MaxLength(255)]
        [Column("emails")]
        public string emails { get; set; }

        [MaxLength(255)]
        [Column("website")]
        public string website { get; set; }

        /// <summary>
        /// Address allows 1000 characters, the longest limit in this class; most other text columns
        /// stop at 255.
        /// </summary>
        [MaxLength(1000)]
        [Column("address")]
        public string address { get; set; }

        /// <summary>
        /// Township and category IDs are capped at 36 characters, the same limit the other ID
        /// columns in these models use.
        /// </summary>
        [MaxLength(36)]
        [Column("township_id")]
        public string township_id { get; set; }

        [MaxLength(255)]
        [Column("township")]
        public string township { get; set; }

        [MaxLength(36)]
        [Column("category_id")]
        public string category_id { get; set; }

        [MaxLength(255)]
        [Column("category_name")]
        public string category_name { get; set; }

        [MaxLength(50)]
        [Column("postalcode")]
        public string postalcode { get; set; }

        [MaxLength(255)]
        [Column("contact_person")]
        public string contact_person { get; set; }

        [MaxLength(255)]
        [Column("contact_phones")]
        public string contact_phones { get; set; }

        [MaxLength(255)]
        [Column("contact_email")]
        public string contact_email { get; set; }

        [MaxLength(50)]
        [Column("user_platform")]
        public string user_platform { get; set; }
    }
}
