/*
 * Holds four display strings: a logo, English and Myanmar codes, and an image.
 */
namespace SelneRix.Model
{
    public class EmergancyClass
    {
        public string Logo { get; set; }
        public string CodeEng { get; set; }
        public string CodeMM { get; set; }
        public string Img { get; set; }
    }
}
