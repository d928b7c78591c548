/*
 * Plain data holder for an advertised business listing: names in three forms, contact text,
 * township, a decimal point value, website, logo, package text and a Code_Order string.
 */
namespace SelneRix.Model
{
    public class AdsBiz
    {
        public int Advertisement_ID { get; set; }
        public string Name { get; set; }
        public string Name_Myanmar { get; set; }
        public string Name_Myanmar3 { get; set; }
        public string Phones { get; set; }
        public string Address { get; set; }
        public string Emails { get; set; }
        public string Township_ID { get; set; }
        public string Township { get; set; }
        public decimal Point { get; set; }
        public string Website { get; set; }
        public string Logo { get; set; }
        public string PackageInfo { get; set; }
        public string Code_Order { get; set; }
    }
}
