/*
 * Represents a business as a richer object than the flat Businesses row. Websites, logos, social
 * profiles, map points, hours, videos, photos and extra categories arrive as lists of small model
 * objects, with category and state names alongside. Four read-only properties turn this data into
 * display strings: a logo path with a fallback file name, and "True"/"False" text flags for
 * website, Facebook and email.
 */
using System.Collections.Generic;

namespace SelneRix.Model
{
    public class BusinessApiDTO
    {
        public int Business_ID { get; set; }
        public string Name { get; set; }
        public string Name_Myanmar { get; set; }
        public string Name_Myanmar3 { get; set; }
        public string Phones { get; set; }
        public string Emails { get; set; }
        public string Address { get; set; }
        public string AddressMyanmar { get; set; }
        public string Township_ID { get; set; }
        public string Township { get; set; }
        public string TownshipMyanmar { get; set; }
        public decimal Points { get; set; }
        public string BusinessProfile { get; set; }
        public List<Website> Website { get; set; }
        public List<Logo> Logo { get; set;}       
        public List<SocialProfile> SocialProfile { get; set; }
        public string ProductService { get; set; }
        public List<Specialization> Specialization { get; set; }
        public List<GoogleMap> GoogleMap { get; set; }
        public List<OpeningHour> WorkingHour { get; set; }
        public List<VideoLink> VideoLink { get; set; }
        public List<Photo> Photos { get; set; }
        public List<OtherBusinessCategory> OtherBusinessCategories { get; set; }
        public string CatName { get; set; }
        public string CatNameMyanmar { get; set; }
        public string CatNameMyanmar3 { get; set; }
        public string CatNames { get; set; }
        public string BrandNames { get; set; }
        public string State { get; set; }
        public string StateMyanmar { get; set; }
        public string FullAddress { get; set; }

        /// <summary>
        /// Returns the first logo's src when the list has any entry, otherwise the bundled name
        /// guide_logo.jpg. A null src in that first entry is returned as is.
        /// </summary>
        public string IsDefaultLogoVisible
        {
            get
            {
                if (Logo != null && Logo.Count > 0)
                {
                    return Logo[0].src;
                }
                else
                {
                    return "guide_logo.jpg";
                }
            }
        }

        /// <summary>
        /// Checks only the first website entry, and reads its URL length without a null check. Any
        /// non-empty URL gives "True"; an empty URL or an empty or null list gives "False".
        /// </summary>
        public string IsWebSiteVisible
        {
            get
            {
                if (Website != null && Website.Count > 0)
                {
                    if (Website[0].URL.Length > 0)
                    {
                        return "True";
                    }
                    else
                    {
                        return "False";
                    }
                }
                else
                {
                    return "False";
                }
            }
        }

        public string IsFacebookVisible
        {
            get
            {
                if (SocialProfile != null && SocialProfile.Count > 0)
                {
                    if (SocialProfile[0].URL.ToUpper().Contains("FACEBOOK"))
                    {
                        return "True";
                    }
                    return "False";
                }
                return "False";
            }
        }

        /// <summary>
        /// Email is a plain string, so any non-empty value, even whitespace, gives "True".
        /// </summary>
        public string IsEmailVisible
        {
            get
            {
                if (!string.IsNullOrEmpty(Emails))
                {
                    return "True";
                }
                return "False";
            }
        }
    }
}
