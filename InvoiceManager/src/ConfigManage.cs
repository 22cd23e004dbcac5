/*
 * Holds the theme name. CurrentTheme always returns "Black", and the constructor does nothing.
 */
using System.Windows;
using System.Windows.Controls;
using DALMEVIA.VALMENO.BLL.Common;
using DALMEVIA.VALMENO.BLL.Model;
using DALMEVIA.VALMENO.Common.Library;
using DALMEVIA.VALMENO.Framework;

namespace DALMEVIA.VALMENO.MainApp
{
    public class ConfigManage
    {
      
        /// <summary>
        /// Static, so it can be read without creating an instance.
        /// </summary>
        public static string CurrentTheme
        {
            get { return "Black"; }
        }

    
        public ConfigManage()
        {

        }
    }
}
