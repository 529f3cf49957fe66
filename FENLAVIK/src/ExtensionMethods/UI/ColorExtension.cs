namespace FENLAVIK.ExtensionMethods.UI
{
    /// <summary>
    /// Converts between the layout's XML colour and the drawing colour.
    /// </summary>
    public static class ColorExtension
    {
        public static System.Drawing.Color ToSystemColor(this Xml.Model.Drawing.Color color)
        {
            return System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        public static Xml.Model.Drawing.Color ToXmlColor(this System.Drawing.Color color)
        {
            return new Xml.Model.Drawing.Color { A = color.A, R = color.R, G = color.G, B = color.B };
        }
    }
}
