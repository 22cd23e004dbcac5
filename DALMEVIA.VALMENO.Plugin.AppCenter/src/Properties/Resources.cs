/*
 * Exposes three embedded PNG images as Bitmaps, each decoded from the assembly's manifest
 * resources on every property read.
 */
namespace DALMEVIA.VALMENO.Plugin.Properties
{
    /// <summary>
    /// 插件的图片资源：图片作为嵌入资源随程序集发布（Properties\*.png）
    /// </summary>
    internal class Resources
    {
        internal static System.Drawing.Bitmap previewerror
        {
            get { return GetBitmap("previewerror"); }
        }

        internal static System.Drawing.Bitmap leftarrow
        {
            get { return GetBitmap("leftarrow"); }
        }

        internal static System.Drawing.Bitmap rightarrow
        {
            get { return GetBitmap("rightarrow"); }
        }

        private static System.Drawing.Bitmap GetBitmap(string name)
        {
            using (System.IO.Stream stream = typeof(Resources).Assembly.GetManifestResourceStream("DALMEVIA.VALMENO.Plugin.Properties." + name + ".png"))
            using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(stream))
            {
                // A Bitmap made from a stream needs that stream for its whole life, so a copy is
                // returned that outlives the disposed stream and source. Callers own each new
                // copy.
                return new System.Drawing.Bitmap(bitmap);
            }
        }
    }
}
