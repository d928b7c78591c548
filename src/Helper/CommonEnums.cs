/*
 * Numbers the weekdays from Monday as 1 through Sunday as 7.
 */
namespace SelneRix.Helper.CommonEnums
{
    public enum DayTypes
    {
        Monday = 1,
        Tuesday,
        Wednesday,
        Thursday,
        Friday,
        Saturday,
        Sunday
    }
}
