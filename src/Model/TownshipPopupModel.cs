/*
 * Static fields hold the chosen township ID and name, both starting empty.
 */
namespace SelneRix.Model
{
    class TownshipPopupModel
    {
        public static string selectedTownshipID = "";
        public static string selectedTownshipName = "";
    }
}
