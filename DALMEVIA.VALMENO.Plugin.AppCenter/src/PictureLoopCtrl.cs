/*
 * A control that downloads a set of images and shows the current one large above a strip of at
 * most four thumbnails, with left and right arrow buttons for paging. UpdateAppImage builds the
 * image list and passes it to the private ImageList setter, which makes thumbnails, resets the
 * indices and calls CalcLayout. CalcLayout places the arrows and thumbnail slots from the control
 * size, and OnPaint draws everything into an off-screen bitmap. Hovering a thumbnail, RollLeft and
 * RollRight each keep _curImageIndex equal to _thumbnailShowLeftIndex plus _thumbnailSelIndex.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using DALMEVIA.VALMENO.Framework;

namespace DALMEVIA.VALMENO.Plugin
{
    /// <summary>
    /// 轮询显示图片控件
    /// </summary>
    public class PictureLoopCtrl : Control
    {
        /// <summary>
        /// Height reserved at the bottom for the thumbnail strip; the large image is drawn over the
        /// control height minus this value.
        /// </summary>
        private readonly int _bottomThumbnailFixHeight = 50;
        /// <summary>
        /// Gap in pixels between neighbouring thumbnails, used both for centering the strip and for
        /// stepping each slot.
        /// </summary>
        private readonly int _thumbnailSep = 4;
        /// <summary>
        /// 缩略图宽度
        /// </summary>
        private readonly int _thumbnailWidth = 65;
        /// <summary>
        /// 缩略图高度
        /// </summary>
        private readonly int _thumbnailHeight = 45;

        /// <summary>
        /// Full-size images; _imageThumbnailList holds their thumbnails in the same order, so one
        /// index serves both lists.
        /// </summary>
        private List<Image> _imageList = null;
        private List<Image> _imageThumbnailList = null;
        /// <summary>
        /// One rectangle per visible slot, not per image, indexed by slot position in the strip.
        /// </summary>
        private List<Rectangle> _imageThumbnailRect = null;
        /// <summary>
        /// 图片地址根路径
        /// </summary>
        public string ImageBaseUrl { get; set; }
        /// <summary>
        /// 图片路径列表，逗号分隔
        /// </summary>
        public string ImageUrls { get; set; }
        /// <summary>
        /// If either property is empty, or no image survives download and decoding, a single
        /// previewerror image is shown instead.
        /// </summary>
        public void UpdateAppImage()
        {
            if (string.IsNullOrEmpty(ImageBaseUrl) || string.IsNullOrEmpty(ImageUrls))
            {
                List<Image> list = new List<Image>();
                list.Add(Properties.Resources.previewerror);
                ImageList = list;
            }
            else
            {
                try
                {
                    List<Image> list = new List<Image>();
                    // Each comma-separated piece is joined to the base path as is; for example
                    // base "B" and "1.png,2.png" request "B/1.png" and then "B/2.png".
                    var third1 = ImageUrls.Split(',');
                    foreach (var third in third1)
                    {
                        Image image = null;
                        // The per-entry try lets one failed download or decode skip only that
                        // entry while the rest are still loaded.
                        try
                        {
                            var result = NetRequestHelper.DownloadFile(ImageBaseUrl + "/" + third);
                            image = Bitmap.FromStream(result);
                        }
                        catch (Exception)
                        {
                            image = null;
                        }
                        if (image != null)
                        {
                            list.Add(image);
                        }
                    }
                    if (list.Count > 0)
                    {
                        ImageList = list;
                    }
                    else
                    {
                        List<Image> list1 = new List<Image>();
                        list1.Add(Properties.Resources.previewerror);
                        ImageList = list1;
                    }
                }
                catch (Exception)
                {
                    // Any other failure inside the outer try also falls back to the single error
                    // image, and the method returns early.
                    List<Image> list = new List<Image>();
                    list.Add(Properties.Resources.previewerror);
                    ImageList = list;
                    return;
                }
                Invalidate();
            }
        }
        /// <summary>
        /// Replacing the list rebuilds the thumbnails, resets selection to the first image, resizes
        /// the slot list and recomputes layout; a null value is ignored.
        /// </summary>
        private List<Image> ImageList
        {
            set
            {
                if (value == null)
                    return;
                _imageList = value;

                if (_imageThumbnailList == null)
                    _imageThumbnailList = new List<Image>();
                _imageThumbnailList.Clear();
                foreach (var image in _imageList)
                {
                    // Each thumbnail is scaled to exactly 65 by 45 pixels, whatever the source
                    // aspect ratio.
                    _imageThumbnailList.Add(image.GetThumbnailImage(_thumbnailWidth, _thumbnailHeight, null, IntPtr.Zero));
                }

                // At most four thumbnails are visible; with 7 images this gives 4 slots, with 2
                // images it gives 2.
                _thumbnailShowCount = _imageList.Count > 4 ? 4 : _imageList.Count;
                if (_imageList.Count > 0)
                {
                    _curImageIndex = 0;
                    _thumbnailShowLeftIndex = 0;
                    _thumbnailSelIndex = 0;
                }
                else
                {
                    // With an empty list the indices become -1; OnPaint then skips the image
                    // drawing because it checks Count first.
                    _curImageIndex = -1;
                    _thumbnailShowLeftIndex = -1;
                    _thumbnailSelIndex = -1;
                }

                // Slots are created as empty rectangles here and given real positions by
                // CalcLayout.
                if (_imageThumbnailRect == null)
                    _imageThumbnailRect = new List<Rectangle>();
                _imageThumbnailRect.Clear();
                for (int i = 0; i < _thumbnailShowCount; i++)
                {
                    _imageThumbnailRect.Add(new Rectangle(0, 0, 0, 0));
                }
                CalcLayout();
            }
        }

        private Rectangle _leftArrowRect;
        private Rectangle _rightArrowRect;

        private int _curImageIndex = 0;
        private int _thumbnailShowCount = -1;//缩略图显示数量
        /// <summary>
        /// Index into _imageList of the image shown in the leftmost slot; _thumbnailSelIndex is the
        /// highlighted slot relative to it.
        /// </summary>
        private int _thumbnailShowLeftIndex = 0;//缩略图显示最左侧的索引
        private int _thumbnailSelIndex = 0;

        private Image LeftArrowImage { get; set; }
        private Image RightArrowImage { get; set; }
        #region constructure
        public PictureLoopCtrl()
        {
            //开启控件双缓冲
            SetStyle(ControlStyles.UserPaint, true);
            // With UserPaint and AllPaintingInWmPaint, background erasing is skipped and all
            // drawing happens in OnPaint.
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.DoubleBuffer, true);

            LeftArrowImage = Properties.Resources.leftarrow;
            RightArrowImage = Properties.Resources.rightarrow;
        }
        #endregion
        /// <summary>
        /// Arrows are 24 by 48 at the left and right edges. For width 400 and 3 slots, firstLeftX =
        /// 200 - 32 - 69 = 99, giving slots at 99, 168 and 237; with 4 slots it is 200 - 138 = 62.
        /// </summary>
        private void CalcLayout()
        {
            var height = this.Height;
            var width = this.Width;
            //计算左右按钮的矩形
            _leftArrowRect = new Rectangle(2, height - _thumbnailHeight - 2, 24, 48);
            _rightArrowRect = new Rectangle(width - 2 - 24, height - _thumbnailHeight - 2, 24, 48);
            //计算缩略图的矩形,水平居中
            if (_imageList != null && _thumbnailShowCount > 0)
            {
                int firstLeftX = -1;
                // An odd count puts the middle thumbnail across the centre line; an even count
                // puts a boundary there, so the two cases offset differently.
                if (_thumbnailShowCount % 2 == 1)
                {
                    firstLeftX = width / 2 - _thumbnailWidth / 2 - _thumbnailShowCount / 2 * (_thumbnailWidth + _thumbnailSep);
                }
                else
                {
                    firstLeftX = width / 2 - _thumbnailShowCount / 2 * (_thumbnailWidth + _thumbnailSep);
                }
                for (int i = 0; i < _thumbnailShowCount; i++)
                {
                    _imageThumbnailRect[i] = new Rectangle(firstLeftX + i * (_thumbnailWidth + _thumbnailSep),
                        height - _thumbnailHeight - 2,
                        _thumbnailWidth,
                        _thumbnailHeight);
                }
            }
            Invalidate();
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            // Layout depends on Width and Height, so it must be redone whenever the size changes.
            CalcLayout();
            base.OnSizeChanged(e);
        }
        /// <summary>
        /// 具体绘制方法逻辑
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaint(PaintEventArgs e)
        {
            // Drawing goes to a bitmap the size of the client area that is copied to the screen
            // once and then disposed.
            var bitmap = new Bitmap(ClientSize.Width, ClientSize.Height);
            var g1 = Graphics.FromImage(bitmap);//双缓冲

            var height = this.Height;
            var width = this.Width;

            //绘制图片
            if (_imageList != null && _imageList.Count > 0)
            {
                //绘制大图
                Image image = _imageList[_curImageIndex];
                // The current image is stretched to fill the full width and the area above the
                // thumbnail strip.
                g1.DrawImage(image, 0, 0, width, height-_bottomThumbnailFixHeight);

                //绘制缩略图
                if (_imageThumbnailRect != null)
                {
                    for (int i = 0; i < _thumbnailShowCount; i++)
                    {
                        // Visible slot i shows the thumbnail at _thumbnailShowLeftIndex + i, so
                        // the strip scrolls by moving the left index.
                        Image thumbImage = _imageThumbnailList[_thumbnailShowLeftIndex + i];
                        g1.DrawImage(thumbImage, _imageThumbnailRect[i]);
                    }
                }
                //绘制选中的矩形
                var pen = new Pen(Color.Blue, 2.0f);
                // The blue frame marks the slot at _thumbnailSelIndex, which matches
                // _curImageIndex through the shared index rule.
                var tmpRect = _imageThumbnailRect[_thumbnailSelIndex];
                g1.DrawRectangle(pen, tmpRect);
                pen.Dispose();
            }

            //绘制按钮
            if (LeftArrowImage != null && RightArrowImage != null)
            {
                g1.DrawImage(LeftArrowImage, _leftArrowRect);
                g1.DrawImage(RightArrowImage, _rightArrowRect);
            }

            e.Graphics.DrawImage(bitmap, new Point(0, 0));
            g1.Dispose();
            bitmap.Dispose();

            base.OnPaint(e);
        }


        protected override void OnMouseMove(MouseEventArgs e)
        {
            // The hand cursor appears only over the two arrow rectangles.
            if (_leftArrowRect.Contains(e.X, e.Y) || _rightArrowRect.Contains(e.X, e.Y))
            {
                Cursor = Cursors.Hand;
            }
            else
                Cursor = Cursors.Default;
            if (_imageThumbnailRect != null)
            {
                for (int i = 0; i < _imageThumbnailRect.Count; i++)
                {
                    // Hovering a slot selects it at once, without a click; the first slot
                    // containing the point wins.
                    if (_imageThumbnailRect[i].Contains(e.X, e.Y))
                    {
                        _thumbnailSelIndex = i;
                        _curImageIndex = _thumbnailShowLeftIndex + i;
                        Invalidate();
                        break;
                    }
                }
            }
            
            base.OnMouseMove(e);
        }
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Any mouse button on an arrow pages; clicks elsewhere only reach the base handler.
            if (_leftArrowRect.Contains(e.X, e.Y))
            {
                RollLeft();
            }
            else if (_rightArrowRect.Contains(e.X, e.Y))
            {
                RollRight();
            }
            
            base.OnMouseDown(e);
        }

        /// <summary>
        /// 往左滚动
        /// </summary>
        private void RollLeft()
        {
            if (_imageList == null || _imageList.Count == 0)
                return;
            // Stepping back from the first image wraps to the last; with 6 images and 4 slots this
            // sets current 5, selected slot 3 and left index 2.
            _curImageIndex--;
            if (_curImageIndex < 0)
            {
                _curImageIndex = _imageList.Count - 1;
                _thumbnailSelIndex = _thumbnailShowCount - 1;
                _thumbnailShowLeftIndex = _imageList.Count - _thumbnailShowCount;
            }
            else
            {
                // When the highlight is already at the leftmost slot, the strip shifts left one
                // image instead of moving the highlight.
                if (_thumbnailSelIndex == 0)
                {
                    _thumbnailSelIndex = 0;
                    _thumbnailShowLeftIndex--;
                }
                else
                {
                    _thumbnailSelIndex--;
                }
            }
            Invalidate();
        }
        /// <summary>
        /// 往右滚动
        /// </summary>
        private void RollRight()
        {
            if (_imageList == null || _imageList.Count == 0)
                return;
            _curImageIndex++;
            // Stepping past the last image wraps to the start, resetting the current image, slot
            // and left index to 0.
            if (_curImageIndex > _imageList.Count - 1)
            {
                _curImageIndex = 0;
                _thumbnailSelIndex = 0;
                _thumbnailShowLeftIndex = 0;
            }
            else
            {
                // When the highlight is at the rightmost slot, the strip shifts right one image;
                // for example left index 1, slot 3 and current 4 become left index 2 with current
                // 5.
                if (_thumbnailSelIndex == _thumbnailShowCount - 1)
                {
                    _thumbnailSelIndex = _thumbnailShowCount - 1;
                    _thumbnailShowLeftIndex++;
                }
                else
                {
                    _thumbnailSelIndex++;
                }
            }
            Invalidate();
        }
    }
}
