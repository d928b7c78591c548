/*
 * Holds only an integer id and exposes nothing else.
 */
namespace SelneRix.Model
{
    public class BizRegistrationResultModel
    {
        public int id { get; set; }
    }
}
