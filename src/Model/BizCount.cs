/*
 * Carries a single integer total count and has no other members.
 */
namespace SelneRix.Model
{
    public class BizCount
    {
        public int TotalCount { get; set; }
    }
}
