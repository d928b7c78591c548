namespace SelneRix.Contracts
{
    /// <summary>
    /// IMessage interface is a contract between PCL and the platforms for showing long and short alerts.
    /// </summary>
    public interface IMessage
    {
        /// <summary>
        /// Long and short variants differ only in how long the implementer shows the message.
        /// </summary>
        void LongAlert(string message);

        void ShortAlert(string message);
    }
}
