/*
 * Holds exchange rates with one string property per ISO 4217 currency code, 38 in all, running
 * from USD to EUR. Because every rate is a string, callers must parse a value before doing any
 * arithmetic with it.
 */
namespace SelneRix.Model
{
    public class Rate
    {
        /// <summary>
        /// Each property name is a three-letter currency code; a property that is never assigned
        /// stays null.
        /// </summary>
        public string USD { get; set; }

        public string ZAR { get; set; }

        public string NPR { get; set; }

        public string CNY { get; set; }

        public string CHF { get; set; }

        public string THB { get; set; }

        public string PKR { get; set; }

        public string KES { get; set; }

        public string EGP { get; set; }

        public string BDT { get; set; }

        public string LAK { get; set; }

        public string SAR { get; set; }

        public string IDR { get; set; }

        public string KHR { get; set; }

        public string SGD { get; set; }

        public string LKR { get; set; }

        public string NZD { get; set; }

        public string JPY { get; set; }

        public string CZK { get; set; }

        public string VND { get; set; }

        public string PHP { get; set; }

        public string KRW { get; set; }

        public string HKD { get; set; }

        public string BRL { get; set; }

        public string MYR { get; set; }

        public string RSD { get; set; }

        public string CAD { get; set; }

        public string GBP { get; set; }

        public string SEK { get; set; }

        public string NOK { get; set; }

        public string ILS { get; set; }

        public string DKK { get; set; }

        public string AUD { get; set; }

        public string RUB { get; set; }

        public string KWD { get; set; }

        public string INR { get; set; }

        public string BND { get; set; }

        /// <summary>
        /// EUR closes the list; supporting another currency means adding another property named by
        /// its code.
        /// </summary>
        public string EUR { get; set; }
    }
}
