/*
 * Builds a strip of screenshot thumbnails from a comma-separated list of file names and shows the
 * selected one in a large preview. AddImages downloads each file, wraps it in a Border keyed by a
 * running 1-based index in imglist, and lays the borders out with growing left margins; a failed
 * download gets a local placeholder image instead. Hovering a thumbnail or clicking the next and
 * previous arrows changes curindex and calls SelectImg, which outlines the chosen border and
 * copies its image into the preview.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DALMEVIA.VALMENO.Plugin
{
    /// <summary>
    /// AppImages.xaml 的交互逻辑
    /// </summary>
    public partial class AppImages : UserControl
    {
        //截图数量
        private int totale;
        /// <summary>
        /// Maps each thumbnail's index to its Border; the Border's Tag holds the Image so SelectImg
        /// can reach its bitmap.
        /// </summary>
        Dictionary<int, Border> imglist = new Dictionary<int, Border>();

        int totalCount = 0;
        int totalPageCount = 0;
        /// <summary>
        /// Next key to assign; it is not reset between AddImages calls, so a second call keeps
        /// numbering after the first.
        /// </summary>
        int index = 1;
        /// <summary>
        /// Index of the selected thumbnail; starts at 1, the first key AddImages assigns.
        /// </summary>
        int curindex = 1;
        int pageNow = 1;
        int pageSize = 4;

        public AppImages()
        {          
            InitializeComponent();
        }

        /// <summary>
        /// 为滚动栏增加图片
        /// </summary>
        /// <param name="url"></param>
        /// <param name="ImageUrls"></param>
        public void AddImages(string url, string ImageUrls)
        {
            List<string> imgurlList = new List<string>();
            // Each comma-separated piece becomes one thumbnail, so a trailing comma adds an extra
            // entry.
            string[] imgs = ImageUrls.Split(',');
            int leftmargin = 5;

            totalCount = imgs.Length;
            // Ceiling division: with pageSize 4, 9 images give (9 + 3) / 4 = 3 pages.
            totalPageCount = (totalCount + pageSize - 1) / pageSize;

            foreach (var image in imgs)
            {
                try
                {
                    //图片在服务器对应的url
                    string strurl = url + "/" + image;

                    // A failure anywhere in this block jumps to the catch, which builds the same
                    // kind of thumbnail from a placeholder, so numbering and spacing stay
                    // unbroken.
                    MemoryStream st = DALMEVIA.VALMENO.Framework.NetRequestHelper.DownloadFile(strurl);

                    Border imgborder = new Border();
                    //创建图片
                    Image img = new Image();
                    //设置截图控件的大小
                    img.Width = 70;
                    img.Height = 47;

                    BitmapImage bitmap = new BitmapImage();
                    bitmap.BeginInit();
                    bitmap.StreamSource = st;
                    bitmap.EndInit();
                    img.Source = bitmap;

                    // DataContext carries the index so img_MouseEnter can read it back from the
                    // hovered border.
                    imgborder.DataContext = index;
                    imgborder.Tag = img;
                    imgborder.Child = img;
                    imgborder.HorizontalAlignment = HorizontalAlignment.Left;
                    imgborder.VerticalAlignment = VerticalAlignment.Center;
                    imgborder.MouseEnter += new MouseEventHandler(img_MouseEnter);

                    imgborder.Margin = new Thickness(leftmargin, 0, 0, 0);

                    //存储截图的相关信息
                    imglist.Add(index, imgborder);
                    images.Children.Add(imgborder);
                    // Successive thumbnails get left margins of 5, 85, 165 and so on; each image
                    // is 70 wide.
                    leftmargin += 80;
                    index++;
                }
                catch (Exception ex)
                {
                    // Fallback picture for a failed download or decode, loaded from the
                    // application base directory.
                    string defaultUr = AppDomain.CurrentDomain.BaseDirectory + "/Resource/Images/previewerror.jpg";

                    Border imgborder = new Border();

                    imgborder.DataContext = index;
                    Image img = new Image();
                    //设置截图控件的大小
                    img.Width = 70;
                    img.Height = 47;
                    img.Source = new BitmapImage(new Uri(defaultUr, UriKind.Absolute));

                    imgborder.HorizontalAlignment = HorizontalAlignment.Left;
                    imgborder.VerticalAlignment = VerticalAlignment.Center;
                    imgborder.MouseEnter += new MouseEventHandler(img_MouseEnter);

                    imgborder.Margin = new Thickness(leftmargin, 0, 0, 0);
                    imgborder.Child = img;

                    imgborder.Tag = img;
                    //存储截图的相关信息
                    imglist.Add(index, imgborder);
                    images.Children.Add(imgborder);
                    leftmargin += 80;
                    index++;
                }
            }
            // On the first call curindex is 1, so the first thumbnail is outlined and shown in the
            // preview.
            SelectImg(curindex);
        }

        void img_MouseEnter(object sender, MouseEventArgs e)
        {
            Border b = (Border)sender;
            // Reads back the index stored in DataContext by AddImages, so the preview follows the
            // mouse.
            curindex = int.Parse(b.DataContext.ToString());
            SelectImg(curindex);
        }

        private void SelectImg(int index)
        {
            //图片加入被选中图片中，用来切换图片动画
            foreach (KeyValuePair<int, Border> item in this.imglist)
            {
                Border imgb = item.Value;

                //被点事证的图片
                if (item.Key.Equals(index))
                {
                    curindex = index;

                    Image oldImg = (Image)imgb.Tag;

                    imgb.BorderThickness = new Thickness(1);
                    // The selected border gets a 1-pixel outline and every other border is set to
                    // zero thickness, so at most one thumbnail stays outlined.
                    imgb.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#426ab3"));
                    // image is the large preview; it receives the same ImageSource as the
                    // thumbnail.
                    image.Source = oldImg.Source;
                }
                else
                {
                    imgb.BorderThickness = new Thickness(0);
                }
            }
        }

        private void imgNext_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Stops at the last thumbnail instead of wrapping: with 5 thumbnails, 5 stays 5 and 4
            // becomes 5.
            if (curindex == imglist.Count)
            {
                curindex = imglist.Count;
            }
            else
            {
                curindex += 1;
            }
            SelectImg(curindex);
        }

        private void imgpre_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Stops at the first thumbnail instead of wrapping round to the last.
            if (curindex == 1)
            {
                curindex = 1;
            }
            else
            {
                curindex -= 1;
            }
            SelectImg(curindex);
        }
    }
}
