namespace IxmeTec
{
    /// <summary>
    /// Список найденных протоколов
    /// </summary>
    public class FindedProtos
    {
        /// <summary>
        /// Имя протокола
        /// </summary>
        public string Proto = "";
        /// <summary>
        /// IMEI
        /// </summary>
        public string IMEI = "";
        public FindedProtos() { }
    }
}
