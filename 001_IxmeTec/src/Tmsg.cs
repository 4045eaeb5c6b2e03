namespace IxmeTec
{
    /// <summary>
    /// A text message tied to a device id.
    /// </summary>
    public class Tmsg
    {
        /// <summary>
        /// Идентификатор.
        /// </summary>
        public ulong Uid {get; set;}
        /// <summary>
        /// Сообщение.
        /// </summary>
        public string Message { get; set; }
    }
}
