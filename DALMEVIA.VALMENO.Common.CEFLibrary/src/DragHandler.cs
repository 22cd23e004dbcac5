/*
 * Drag handler for CEF browsers, plus static helpers for shortcut files and images. On drag enter,
 * it logs in the page's focused frame what FindLocalExeBLL.getLnkInfo returns for each dragged
 * file name, and lets the default drag continue. When the page reports draggable regions, it folds
 * them into one System.Drawing.Region and raises RegionsChanged for non-popup browsers. The nested
 * FileToImageIconConverter lazily loads a file's shell-associated icon as a WPF ImageSource. The
 * static methods turn such images into a Bitmap and a Base64 JPEG string.
 */
using CefSharp;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DALMEVIA.VALMENO.Framework;

namespace DALMEVIA.VALMENO.Common.CEFLibrary
{
    public class DragHandler : IDragHandler, IDisposable
    {
        /// <summary>
        /// Receives the combined region, or null when the page reports no regions; Dispose clears
        /// it.
        /// </summary>
        public event Action<Region> RegionsChanged;
        private ObservableCollection<MyFiles> myFilesList = new ObservableCollection<MyFiles>();

        public class MyFiles
        {
            public ImageSource FileIcon { get; set; }
        }

        public class FileToImageIconConverter
        {
            private string filePath;
            private ImageSource icon;

            public string FilePath
            {
                get { return this.filePath; }
            }

            /// <summary>
            /// Loaded on first read and cached. It stays null, and is tried again on the next read,
            /// while the file does not exist. The GDI icon is disposed once its handle has been
            /// copied into a BitmapSource.
            /// </summary>
            public ImageSource Icon
            {
                get
                {
                    if (this.icon == null && System.IO.File.Exists(this.FilePath))
                    {
                        using (var iconSource = System.Drawing.Icon.ExtractAssociatedIcon(this.FilePath))
                        {
                            this.icon = Imaging.CreateBitmapSourceFromHIcon(
                                iconSource.Handle,
                                Int32Rect.Empty,
                                BitmapSizeOptions.FromEmptyOptions());
                    }
                    }

                    return this.icon;
                }
            }

            public FileToImageIconConverter(string filePath)
            {
                this.filePath = filePath;
            }
        }

        /// <summary>
        /// getLnkInfo's result is pasted into the script text as is, so it must be a valid
        /// JavaScript expression, such as a quoted string or JSON. Returning false keeps CEF's
        /// default drag handling.
        /// </summary>
        bool IDragHandler.OnDragEnter(IWebBrowser browserControl, IBrowser ibrowser, IDragData dragData, DragOperationsMask mask)
        {
            FindLocalExeBLL f = new FindLocalExeBLL();

            for (int i = 0; i < dragData.FileNames.Count; i++)
            {
                string filename = dragData.FileNames[i];
                browserControl.GetBrowser().FocusedFrame.ExecuteJavaScriptAsync("console.log(" + f.getLnkInfo(filename) + ")", "about:blank", 0);
            }

            return false;
        }

        /// <summary>
        /// Reads a .lnk shortcut through the Windows Script Host COM object; returns an empty
        /// string when the file does not exist.
        /// </summary>
        public static string GetShortcutTargetPath(string shortcutFilePath)
        {
            if (System.IO.File.Exists(shortcutFilePath))
            {
                IWshRuntimeLibrary.WshShell shell = new IWshRuntimeLibrary.WshShell();
                IWshRuntimeLibrary.IWshShortcut link =
                    (IWshRuntimeLibrary.IWshShortcut)shell.CreateShortcut(shortcutFilePath);
                return link.TargetPath;
            }
            return "";
        }

        /// <summary>
        /// The image must be a BitmapSource, or the cast throws. Pixels are copied into the locked
        /// bitmap buffer, bd.Height * bd.Stride bytes in total.
        /// </summary>
        public static Bitmap ImageSourceToBitmap(ImageSource imageSource)
        {
            var avt = (BitmapSource)imageSource;
            var bitmap = new Bitmap(avt.PixelWidth, avt.PixelHeight, System.Drawing.Imaging.PixelFormat.Format16bppRgb555);
            var bd = bitmap.LockBits(new Rectangle(System.Drawing.Point.Empty, bitmap.Size), System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
            avt.CopyPixels(System.Windows.Int32Rect.Empty, bd.Scan0, bd.Height * bd.Stride, bd.Stride);
            bitmap.UnlockBits(bd);
            return bitmap;
        }

        /// <summary>
        /// Encodes as JPEG, so transparency is lost; any exception yields null instead of a string.
        /// </summary>
        public static string ImgToBase64String(Bitmap bmp)
        {
            try
            {
                MemoryStream ms = new MemoryStream();
                bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
                byte[] arr = new byte[ms.Length];
                ms.Position = 0;
                ms.Read(arr, 0, (int)ms.Length);
                ms.Close();
                return Convert.ToBase64String(arr);
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Popup browsers are skipped and raise nothing.
        /// </summary>
        void IDragHandler.OnDraggableRegionsChanged(IWebBrowser browserControl, IBrowser browser, IList<DraggableRegion> regions)
        {
            Console.Out.WriteLine("aabb");
            if (!browser.IsPopup)
            {
                Region region = null;
                if (regions.Count > 0)
                {
                    foreach (var r in regions)
                    {
                        var reg = new Rectangle(r.X, r.Y, r.Width, r.Height);

                        // The first rectangle seeds the region whatever its Draggable flag. Later
                        // draggable rectangles are added and non-draggable ones cut out, so order
                        // matters: A (draggable) followed by B (not draggable) gives A minus B.
                        if (region == null)
                        {
                            region = new Region(reg);
                        }
                        else if (r.Draggable)
                        {
                            region.Union(reg);
                        }
                        else
                        {
                            region.Exclude(reg);
                        }
                    }
                }

                // Copied to a local so a concurrent unsubscribe cannot null the event between the
                // check and the call.
                var regionsChanged = RegionsChanged;
                if (regionsChanged != null)
                {
                    regionsChanged(region);
                }
            }
        }

        /// <summary>
        /// Drops all RegionsChanged subscribers; nothing else is released.
        /// </summary>
        public void Dispose()
        {
            RegionsChanged = null;
        }
    }
}
