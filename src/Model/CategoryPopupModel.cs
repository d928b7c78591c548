/*
 * Static fields hold the chosen category ID and name, shared process-wide and starting empty.
 */
namespace SelneRix.Model
{
    class CategoryPopupModel
    {        
        public static string selectedCategoryID = "";
        public static string selectedCategoryName = "";
    }
}
