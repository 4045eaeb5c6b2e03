using System.Text;

namespace FM.Digy
{
    public static class StringConverter
    {
        /// <summary>
        /// The letters and digits of s in lower case, everything else dropped, so the result can
        /// be searched for and used as a folder or file name; null gives "".
        /// </summary>
        public static string StringToSearch(string s)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in s ?? "")
                if (char.IsLetterOrDigit(c)) sb.Append(char.ToLowerInvariant(c));
            return sb.ToString();
        }
    }
}
