using System.Drawing;

namespace TalbeNia.View.Properties
{
    /// <summary>
    /// Stands in for the designer-generated resource class: the one icon the views use, a blank
    /// 16x16 placeholder built at first use.
    /// </summary>
    internal class Resources
    {
        private static Icon indoorOptionIcon;

        internal static Icon IndoorOptionIcon
        {
            get
            {
                if (indoorOptionIcon == null)
                {
                    indoorOptionIcon = Icon.FromHandle(new Bitmap(16, 16).GetHicon());
                }
                return indoorOptionIcon;
            }
        }
    }
}
