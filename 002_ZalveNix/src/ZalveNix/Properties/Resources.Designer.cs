namespace ZalveNix.Properties
{
    /// <summary>
    /// Strongly-typed access to Resources.resx: the flag images of the language button (blank
    /// placeholders).
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("ZalveNix.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static System.Drawing.Bitmap russianfederation
        {
            get
            {
                object obj = ResourceManager.GetObject("russianfederation", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap united_kingdom_flag_2140
        {
            get
            {
                object obj = ResourceManager.GetObject("united_kingdom_flag_2140", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}
