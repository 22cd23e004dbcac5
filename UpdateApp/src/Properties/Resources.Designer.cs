namespace DALMEVIA.VALMENO.UpdateApp.Properties
{
    /// <summary>
    /// 强类型资源类（Properties\Resources.resx）
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("DALMEVIA.VALMENO.UpdateApp.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static System.Drawing.Bitmap Logo
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Logo"); }
        }
    }
}
