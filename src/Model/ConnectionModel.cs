/*
 * Static title, message and button text for a no-network alert.
 */
namespace SelneRix.Model
{
    class ConnectionModel
    {
        public static string Title = "Information";
        public static string Message = "Network is unavailable.\n Please check your internet connection.";
        public static string Cancel = "OK";
    }
}
