/*
 * Shows a list of ads as a 3D carousel in viewport3D. Each image becomes a flat card: the card at
 * CurrentMiddleIndex faces forward, and the others are turned and pushed back according to their
 * distance from it. The ad list is padded with a copy of the last ad in front and the first ad
 * behind. The light stays as the viewport's first child, so card i sits at child i + 1. Changing
 * CurrentMiddleIndex re-animates every card, and a three-second timer bounces the middle between
 * the first and last real ads and then brings the middle card forward.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using _3DTools;
using DALMEVIA.VALMENO.BLL.Model;
using System.Windows.Threading;

namespace DALMEVIA.VALMENO.Plugin
{
    /// <summary>
    /// Image3D.xaml 的交互逻辑
    /// </summary>
    public partial class Image3D : UserControl
    {
        string myPath = "/Resource/Images/ADimg/3.jpg";

        /// <summary>
        /// Registered without a default value, so it starts at 0; the callback runs only when the
        /// value actually changes.
        /// </summary>
        public static readonly DependencyProperty CurrentMiddleIndexProperty = DependencyProperty.Register("CurrentMiddleIndex", typeof(int), typeof(Image3D), new FrameworkPropertyMetadata(CurrentMiddleIndexChangedCallBack));
        public int CurrentMiddleIndex
        {
            get { return (int)GetValue(CurrentMiddleIndexProperty); }
            set { SetValue(CurrentMiddleIndexProperty, value); }
        }

        private static void CurrentMiddleIndexChangedCallBack(DependencyObject sender, DependencyPropertyChangedEventArgs arg)
        {
            Image3D view = sender as Image3D;
            if (view != null)
            {
                view.ReLayoutInteractiveVisual3D();
            }
        }

        /// <summary>
        /// Number of image paths including the two padding copies, that is the ad count + 2; stays
        /// 0 when there are no ads.
        /// </summary>
        int totolcount = 0;
        /// <summary>
        /// Created only when at least one ad is loaded.
        /// </summary>
        DispatcherTimer timer;
        bool isadd = true;//是否向上滚动，否则向下滚动



        public Image3D(List<ADInfo> listAd)
        {
            InitializeComponent();
            BuildAdItems(listAd);
        }

        private void BuildAdItems(List<ADInfo> listAd)
        { 

            viewport3D.Children.Clear();
            // Clearing also removes mLight, so it is added back first; loadAD's +1 offset relies
            // on it staying at child 0.
            viewport3D.Children.Add(mLight);
            LoadImageToViewport3D(GetUserImages(listAd));
        }

        private List<string> GetUserImages(List<ADInfo> listAd)
        {
            // Returning null makes LoadImageToViewport3D exit early, so no cards, animation or
            // timer are created.
            if (listAd.Count == 0)
            {
                return null;
            }
            // Example: ads A, B, C give [C, A, B, C, A] and totolcount 5. The padding copies sit
            // beside the first and last real ads, so those always have a neighbour on each side,
            // but the timer never centres a padding copy.
            List<string> images = new List<string>();
             
            //上一个，为了构造出循环
            images.Add(AppDomain.CurrentDomain.BaseDirectory + @"//Resource//Images//" + listAd.LastOrDefault().IMGURL);

            foreach (ADInfo info in listAd)
            {
                images.Add(AppDomain.CurrentDomain.BaseDirectory + @"//Resource//Images//" + info.IMGURL);
            }

            //下一个
            images.Add(AppDomain.CurrentDomain.BaseDirectory + @"//Resource//Images//" + listAd.FirstOrDefault().IMGURL);

            totolcount = images.Count;
            return images;
        }
        /// <summary>
        /// 得到3D效果的图片
        /// </summary>
        /// <param name="images"></param>
        private void LoadImageToViewport3D(List<string> images)
        {
            if (images == null)
            {
                return;
            }

            ///构造InteractiveVisual3D对象
            for (int i = 0; i < images.Count; i++)
            {
                string imagefile = images[i];
                // i is the card's position in the padded list, and cards are appended after the
                // light in the same order.
                InteractiveVisual3D iv3d = CreateInteractiveVisual3D(imagefile, i);
                viewport3D.Children.Add(iv3d);
            }

            // Any non-empty ad list yields at least three paths, so the first real ad is centred,
            // and the change from the default 0 fires the layout callback.
            if (totolcount > 1)
            {
                CurrentMiddleIndex = 1;
            }

            // Also called directly, so the layout runs even when the index was already 1 and no
            // change callback fired.
            ReLayoutInteractiveVisual3D();
            // Brings the centred card forward before the first tick.
            loadAD();
            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(3000);
            timer.Tick += new EventHandler(timer_Tick);
            timer.Start();
        }

        /// <summary>
        /// Bounces the middle between 1 and totolcount - 2, the real ads. At an end the direction
        /// flips and the step is taken the other way in the same tick. With three ads (totolcount
        /// 5) the middle goes 1, 2, 3, 2, 1, 2 and so on. With one ad both ends are 1, Math.Max and
        /// Math.Min keep it there, so the index never changes and only loadAD runs again.
        /// </summary>
        void timer_Tick(object sender, EventArgs e)
        {
            //动画
            if (isadd)
            {
                if (CurrentMiddleIndex == totolcount - 2)
                {
                    isadd = false;
                    CurrentMiddleIndex = Math.Max(1, CurrentMiddleIndex - 1);
                }
                else
                {
                    CurrentMiddleIndex = CurrentMiddleIndex + 1;
                }
            }
            else
            {
                if (CurrentMiddleIndex == 1)
                {
                    isadd = true;
                    CurrentMiddleIndex = Math.Min(totolcount - 2, CurrentMiddleIndex + 1);
                }
                else
                {
                    CurrentMiddleIndex = CurrentMiddleIndex - 1;
                }
            }
            // Runs after the index change, whose callback has already started the layout
            // storyboards.
            loadAD();
        }


        /// <summary>
        /// Animates the middle card's angle and OffsetX to 0 and toggles its depth. A card already
        /// in front of the plane (OffsetZ &gt; 0) goes back to 0; otherwise it moves forward to 1.
        /// Started after the layout storyboard, this storyboard takes over the same three
        /// properties on the middle card.
        /// </summary>
        private void loadAD()
        {
            if (this.CurrentMiddleIndex < 0)
            {
                return;
            }

            // The +1 skips the light at child 0.
            int i = this.CurrentMiddleIndex + 1;
            InteractiveVisual3D iv3d = viewport3D.Children[i] as InteractiveVisual3D;
            if (iv3d != null)
            { 

                double angle = 0;
                double offsetx = 0;
                double offsetz = 0;
                // The casts rely on CreateTransform putting the translation second in the group.
                if (((TranslateTransform3D)((Transform3DGroup)iv3d.Transform).Children[1]).OffsetZ > 0)
                {
                    offsetz = 0;
                }
                else
                {
                    offsetz = 1;
                }
                // A fresh scope lets the same name be registered again, because RegisterName
                // rejects a duplicate within one scope. Each storyboard resolves its target when
                // Begin runs, so earlier storyboards keep their own cards.
                NameScope.SetNameScope(this, new NameScope());
                this.RegisterName("test3d", iv3d);

                Duration duration = new Duration(TimeSpan.FromSeconds(1));
                // OffsetX settles over 1.5 s, half a second after angle and depth.
                Duration duration2 = new Duration(TimeSpan.FromSeconds(1.5));
                DoubleAnimation animationangle = new DoubleAnimation(angle, duration);
                DoubleAnimation animationoffsetx = new DoubleAnimation(offsetx, duration2);
                DoubleAnimation animationoffsetz = new DoubleAnimation(offsetz, duration);

                Storyboard storyboard = new Storyboard();
                storyboard.Children.Add(animationangle);
                storyboard.Children.Add(animationoffsetx);
                storyboard.Children.Add(animationoffsetz);
                Storyboard.SetTargetName(animationangle, "test3d");
                Storyboard.SetTargetName(animationoffsetx, "test3d");
                Storyboard.SetTargetName(animationoffsetz, "test3d");

                Storyboard.SetTargetProperty(animationangle, new PropertyPath("(Transform).Children[0].(RotateTransform3D.Rotation).(AxisAngleRotation3D.Angle)"));
                Storyboard.SetTargetProperty(animationoffsetx, new PropertyPath("(Transform).Children[1].(TranslateTransform3D.OffsetX)"));
                // Like the other two paths this one starts at the visual and goes through its
                // Transform3DGroup.
                Storyboard.SetTargetProperty(animationoffsetz, new PropertyPath("(Transform).Children[1].(TranslateTransform3D.OffsetZ)"));
                storyboard.Begin(this);
            } 
        }

        // currentmiddleindex是最中间的那个 
        private void ReLayoutInteractiveVisual3D()
        {
            // Counts only cards, so index matches the position in the padded image list even
            // though the light comes first.
            int index = 0;
            for (int i = 0; i < viewport3D.Children.Count; i++)
            {
                InteractiveVisual3D iv3d = viewport3D.Children[i] as InteractiveVisual3D;
                if (iv3d != null)
                {
                    double angle;
                    double offsetx;
                    double offsetz;
                    GetTransformOfInteractive3D(index++, CurrentMiddleIndex, out angle, out offsetx, out offsetz);

                    // Same per-card name scope as in loadAD, so each storyboard below targets the
                    // card of this iteration.
                    NameScope.SetNameScope(this, new NameScope());
                    this.RegisterName("test3d", iv3d);

                    Duration duration = new Duration(TimeSpan.FromSeconds(1));
                    DoubleAnimation animationangle = new DoubleAnimation(angle, duration);
                    DoubleAnimation animationoffsetx = new DoubleAnimation(offsetx, duration);
                    DoubleAnimation animationoffsetz = new DoubleAnimation(offsetz, duration);

                    Storyboard storyboard = new Storyboard();
                    storyboard.Children.Add(animationangle);
                    storyboard.Children.Add(animationoffsetx);
                    storyboard.Children.Add(animationoffsetz);
                    Storyboard.SetTargetName(animationangle, "test3d");
                    Storyboard.SetTargetName(animationoffsetx, "test3d");
                    Storyboard.SetTargetName(animationoffsetz, "test3d");

                    Storyboard.SetTargetProperty(animationangle, new PropertyPath("(Transform).Children[0].(RotateTransform3D.Rotation).(AxisAngleRotation3D.Angle)"));
                    Storyboard.SetTargetProperty(animationoffsetx, new PropertyPath("(Transform).Children[1].(TranslateTransform3D.OffsetX)"));
                    Storyboard.SetTargetProperty(animationoffsetz, new PropertyPath("(Transform).Children[1].(TranslateTransform3D.OffsetZ)"));
                    // Each card gets its own storyboard, and all of them move to their new targets
                    // over one second.
                    storyboard.Begin(this);
                }
            }
        }

        /// <summary>
        /// 根据索引确定每个元素的旋转角度，位移
        /// </summary>
        /// <param name="index"></param>
        /// <param name="currentmiddleindex"></param>
        /// <param name="angle"></param>
        /// <param name="offsetx"></param>
        /// <param name="offsetz"></param>
        private void GetTransformOfInteractive3D(int index, int currentmiddleindex, out double angle, out double offsetx, out double offsetz)
        {
            // Cards left of the middle turn +15 degrees about the vertical axis and cards to the
            // right turn -15. Only the two neighbours shift sideways, by ±2, while every card
            // sinks back 3 units per step of distance. Example with middle 2: card 0 gets angle
            // 15, offsetX 0, offsetZ -6; card 3 gets angle -15, offsetX 2, offsetZ -3; card 2 gets
            // all zeros.
            double relationindex = index - currentmiddleindex;
            angle = 0;
            offsetx = 0;
            offsetz = 0;
            if (relationindex < 0)
            {
                angle = 15;
            }
            else if (relationindex > 0)
            {
                angle = -15;
            }

            if (Math.Abs(relationindex) <= 1)
            {
                offsetx = relationindex * 2;
            }

            offsetz = Math.Abs(relationindex) * -3;
        }
        /// <summary>
        /// 构造一个InteractiveVisual3D
        /// </summary>
        /// <param name="imagefile"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        private InteractiveVisual3D CreateInteractiveVisual3D(string imagefile, int index)
        {
            InteractiveVisual3D interactive = new InteractiveVisual3D();
            // Visual is built before Geometry because CreatVisual3D sets the size fields that
            // CreateGeometry reads.
            interactive.Visual = CreatVisual3D(imagefile, index);
            interactive.Geometry = CreateGeometry();
            // Each card gets its own transform group, so the storyboards move the cards
            // independently.
            interactive.Transform = CreateTransform();
            return interactive;
        }

        /// <summary>
        /// Card size in scene units, read by CreateGeometry; CreatVisual3D sets them back to these
        /// same values, so every card gets the same size.
        /// </summary>
        double _3DiamgeWidth = 2.5;
        double _3DimageHeight = 0.3;

        /// <summary>
        /// 构造当前Interactive的Geometry(目前只是采用三角形来构造,有两个三角形构成一个矩形来表示图形)
        /// </summary>
        /// <returns></returns>
        private System.Windows.Media.Media3D.Geometry3D CreateGeometry()
        {
            MeshGeometry3D geometry1 = new MeshGeometry3D();

            Point3D P1 = new Point3D(-1, _3DimageHeight, 0);
            // Each corner is shifted by ((1 - width) / 2, (1 - height) / 2), which centres the
            // quad on the origin. With 2.5 and 0.3 the shift is (-0.75, 0.35), and the corners
            // become (±1.75, ±0.65), a 3.5 by 1.3 rectangle.
            P1.Offset((1 - _3DiamgeWidth) / 2, (1 - _3DimageHeight) / 2, 0);
            geometry1.Positions.Add(P1);

            Point3D P2 = new Point3D(-1, -1, 0);
            P2.Offset((1 - _3DiamgeWidth) / 2, (1 - _3DimageHeight) / 2, 0);
            geometry1.Positions.Add(P2);

            Point3D P3 = new Point3D(_3DiamgeWidth, -1, 0);
            P3.Offset((1 - _3DiamgeWidth) / 2, (1 - _3DimageHeight) / 2, 0);
            geometry1.Positions.Add(P3);
            Point3D P4 = new Point3D(_3DiamgeWidth, _3DimageHeight, 0);
            P4.Offset((1 - _3DiamgeWidth) / 2, (1 - _3DimageHeight) / 2, 0);
            geometry1.Positions.Add(P4);
            geometry1.TriangleIndices = new Int32Collection();
            // Triangles 0-1-2 and 0-2-3 cover the rectangle, wound counter-clockwise when viewed
            // from +Z.
            geometry1.TriangleIndices.Add(0);
            geometry1.TriangleIndices.Add(1);
            geometry1.TriangleIndices.Add(2);
            geometry1.TriangleIndices.Add(0);
            geometry1.TriangleIndices.Add(2);
            geometry1.TriangleIndices.Add(3);
            geometry1.TriangleIndices.Add(0);
            geometry1.TextureCoordinates = new PointCollection();
            // Texture corners follow the positions in order (top-left, bottom-left, bottom-right,
            // top-right), so the card's visual is mapped upright onto the quad.
            geometry1.TextureCoordinates.Add(new Point(0, 0));
            geometry1.TextureCoordinates.Add(new Point(0, 1));
            geometry1.TextureCoordinates.Add(new Point(1, 1));
            geometry1.TextureCoordinates.Add(new Point(1, 0));
            return geometry1;
        }

        /// <summary>
        /// 构造当前Interactive的Transform（包括旋转，是位置偏移等）
        /// </summary>
        /// <returns></returns>
        private Transform3DGroup CreateTransform()
        { 
            //构造3D ROTATE变换
            RotateTransform3D rotate = new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(0, 1, 0), 0));
            //构造3D 偏移变换
            TranslateTransform3D translate = new TranslateTransform3D();
            //将两个变换集合为变换组
            Transform3DGroup transgroup = new Transform3DGroup { Children = { rotate, translate } };

            // Rotation is child 0 and translation child 1, the order the storyboard property paths
            // and the casts in loadAD index into. Both start at identity: angle 0 and no offset.
            return transgroup;
        }


        /// <summary>
        /// 构造图片的视觉元素，用FrameworkElement来构造视觉元素
        /// </summary>
        /// <returns></returns>
        private Visual CreatVisual3D(string imagefile, int index)
        {
            BitmapImage image = null;
            try
            {
                // A URI is built from the absolute file path here; if construction throws,
                // the image stays null and the card is shown empty instead of failing.
                image = new BitmapImage(new Uri(imagefile, UriKind.RelativeOrAbsolute));
                _3DiamgeWidth = 2.5;
                _3DimageHeight = 0.3;
            }
            catch
            {
                
            }
            // The card is a Border around a StackPanel holding one Image; if loading failed, the
            // Image simply has no source.
            Border border = new Border();
            StackPanel st = new StackPanel();
            Image img = new Image();

            st.Orientation = System.Windows.Controls.Orientation.Vertical;
            img.Source = image;

            img.Cursor = Cursors.Hand;

            st.Children.Add(img);

            border.Child = st;

            return border;
        }
    }
}
