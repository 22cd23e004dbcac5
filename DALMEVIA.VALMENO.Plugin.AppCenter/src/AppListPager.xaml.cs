/*
 * Shows a list one page at a time inside a caller-supplied ItemsControl and draws the navigation
 * for it. ShowPages turns the list into a DataTable, keeps a private copy of its rows, works out
 * the page count and loads page one. Each navigation handler changes only the 1-based current page
 * and then calls ReadDataTable. ReadDataTable slices that page's rows into the view and, in its
 * finally block, rebuilds the page buttons and record label through DisplayPagingInfo. Page size,
 * current page, page count and the private table are fields shared by all of these, so ShowPages
 * must run before any navigation.
 */
namespace DALMEVIA.VALMENO.Plugin
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using DALMEVIA.VALMENO.Common.Controls;
    
    
    /// <summary>
    /// AppListPager.xaml 的交互逻辑
    /// </summary>
    public partial class AppListPager : System.Windows.Controls.UserControl, System.IDisposable
    {
        
        /// <summary>
        /// Set once Dispose has run, so repeated calls do nothing.
        /// </summary>
        private bool _disposed = false;
        
        /// <summary>
        /// Target list supplied by ShowPages; ReadDataTable assigns each page to its ItemsSource.
        /// </summary>
        private ItemsControl grdList;
        
        /// <summary>
        /// Private copy of all rows, from which every page is sliced.
        /// </summary>
        private DataTable _dt = new DataTable();
        
        /// <summary>
        /// Rows per page; ShowPages replaces the default of 4.
        /// </summary>
        private int pageNum = 4;
        
        private int pIndex = 1;

        /// <summary>
        /// Number of pages, computed by SetMaxIndex; it is 0 when there are no rows.
        /// </summary>
        private int MaxIndex = 1;
        
        /// <summary>
        /// Total row count, shown in the record label.
        /// </summary>
        private int allNum = 0;
        
        /// <summary>
        /// Anchored pattern that matches only a non-empty run of ASCII digits, so signs, spaces and
        /// decimal points are rejected.
        /// </summary>
        private static Regex RegNumber = new Regex("^[0-9]+$");
        
        public AppListPager()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// 显示分页数据
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="grd">数据集</param>
        /// <param name="list">记序数据集合</param>
        /// <param name="Num">显示个数据</param>
        public void ShowPages<T>(ItemsControl grd, List<T> list, int Num)
        {

            DataTable db = DataTableExtensionsHelper.ToDataTable(list);
           
            // 深度拷贝复制
            DataTable dt = db;
            // Clone copies only the schema; the loop below imports the rows into _dt.
            _dt = dt.Clone();
            this.grdList = grd;
            // Num must be positive, since SetMaxIndex divides the row count by it.
            pageNum = Num;

            // 刚登录时，当前页为第一页
            pIndex = 1;

            // 填充classlist
            foreach (DataRow dr in dt.Rows)
            {
                _dt.ImportRow(dr);
            }

            // 设置页索引
            this.SetMaxIndex();

            ReadDataTable();
            // The jump box and Go button are enabled here only when there is more than one page;
            // nothing in this method disables them.
            if (MaxIndex > 1)
            {
                pageGo.IsReadOnly = false;
                btnGo.IsEnabled = true;
            }
        }
        
        /// <summary>
        /// 获取当前列
        /// </summary>
        private void ReadDataTable()
        {
            try
            {
                DataTable db = new DataTable();
                db = _dt.Clone();
                // First row of the page: with 4 rows per page, page 3 begins at row 8, and page 1
                // at row 0.
                int nBegin = pageNum * (pIndex - 1);
                nBegin = nBegin > 0 ? nBegin : 0;
                // If the whole page fits, exactly pageNum rows are copied; otherwise copying stops
                // at the last row. With 10 rows and 4 per page, page 3 (rows 8 to 11) does not
                // fit, so only rows 8 and 9 are shown.
                if (_dt.Rows.Count >= (pageNum * pIndex))
                {
                    for (int i = nBegin; i < pageNum * pIndex; i++)
                    {
                        db.ImportRow(_dt.Rows[i]);
                    }
                }
                else
                {
                    for (int i = nBegin; i < _dt.Rows.Count; i++)
                    {
                        db.ImportRow(_dt.Rows[i]);
                    }
                }
                grdList.ItemsSource = db.DefaultView;
                db.Dispose();
            }
            catch(Exception ex)
            {
                // Any failure shows one generic message, including grdList still being null
                // because ShowPages was never called; the finally block still redraws the
                // navigation.
                MessageBoxHelper.Show("错误！", "提示", MessageBoxButton.OK, 347, 187);
            }
            finally
            {
                // 显示页索引
                DisplayPagingInfo();
            }
        }

        /// <summary>
        /// 页信息  页导航按钮
        /// </summary>
        private void DisplayPagingInfo()
        {
            // 索引
            if (pIndex == 1)
            {
                btnPrev.IsEnabled = false;
                btnFirst.IsEnabled = false;
            }
            else
            {
                btnPrev.IsEnabled = true;
                btnFirst.IsEnabled = true;
            }
            // With a single page, both the back pair and the forward pair end up disabled.
            if (pIndex == MaxIndex)
            {
                btnNext.IsEnabled = false;
                btnLast.IsEnabled = false;
            }
            else
            {
                btnNext.IsEnabled = true;
                btnLast.IsEnabled = true;
            }
            tbkRecords.Text = string.Format("每页{0}条/共{1}条", pageNum, allNum);
            // The number window starts up to four pages before the current one and holds at most
            // six buttons, clipped at the last page. Page 7 of 20 shows 3 to 8, and page 2 shows 1
            // to 6. With no rows, end is 0, so no buttons are drawn.
            int start = pIndex - 4 > 0 ? pIndex-4:1;
            int end = start + 5 > MaxIndex ? MaxIndex : start+5;
            
           
            // The buttons are rebuilt from scratch on every call, with one new column per number.
            grid.Children.Clear();
            grid.ColumnDefinitions.Clear();
            for (int i = start; i <=end; i++)
            {
                ColumnDefinition cdf = new ColumnDefinition();
                grid.ColumnDefinitions.Add(cdf);
                Border bd = new Border();
                bd.BorderThickness = new Thickness(1);
                bd.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#169BD5"));
                bd.Margin = new Thickness(3);
                bd.Width = 30;
                bd.Height = 23;
                bd.Style = this.FindResource("Borderstyle") as Style;
                TextBlock tbl = new TextBlock();
                tbl.HorizontalAlignment = HorizontalAlignment.Center;
                tbl.VerticalAlignment = VerticalAlignment.Center;
                tbl.Text = i.ToString();
                tbl.Style = this.FindResource("PageTextBlock3") as Style;
                bd.MouseLeftButtonDown += new MouseButtonEventHandler(bd_MouseLeftButtonDown);
                // Tag keeps the number's TextBlock so a click on the border can read its page.
                bd.Tag = tbl;
                tbl.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(tbl_MouseLeftButtonUp);
                tbl.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(tbl_MouseLeftButtonDown);

                // The current page's number is disabled and drawn white on a filled border to mark
                // it.
                if (i == pIndex)
                {
                    tbl.IsEnabled = false;
                    tbl.Foreground = new SolidColorBrush(Colors.White);
                    bd.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#169BD5"));
                }
                bd.Child = tbl;
                // Places the button in the column just added.
                Grid.SetColumn(bd, grid.ColumnDefinitions.Count - 1);
                Grid.SetRow(bd, 0);
                grid.Children.Add(bd);

            }
            
        }


 
       
        void bd_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Border bd = sender as Border;
            TextBlock tbl = bd.Tag as TextBlock;
            if (tbl == null)
            {
                return;
            }

            // The text is always a page number written by DisplayPagingInfo, so the parse
            // succeeds.
            int num = int.Parse(tbl.Text.ToString());

            pIndex = num;


            // pIndex的修改一定要在DisplayPagingInfo()前面
            if (num > MaxIndex)
                pIndex = MaxIndex;
            if (num < 1)
                pIndex = 1;
            ReadDataTable();
        }

        private void btnFirst_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marks the press handled so it goes no further up the element tree.
            e.Handled = true;
            pIndex = 1;
            ReadDataTable();
        }

        private void btnPrev_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            // Prev and Next move only within 1..MaxIndex and do nothing at the ends, while First
            // and Last always reload.
            if (pIndex > 1)
            {
                pIndex--;
                ReadDataTable();
            }
        }

        private void btnNext_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            if (pIndex < MaxIndex)
            {
                pIndex++;
                ReadDataTable();
            }
        }

        private void btnLast_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            pIndex = MaxIndex;
            ReadDataTable();
        }

        /// <summary>
        /// 设置页号
        /// </summary>
        private void SetMaxIndex()
        {
            // Rounds the page count up. For example, 10 rows at 4 per page gives 10/4 = 2, and
            // since 2*4 ≠ 10 one page is added, making 3. With 8 rows there are exactly 2 pages,
            // and with 0 rows there are 0.
            int m = _dt.Rows.Count / pageNum;
            if (_dt.Rows.Count != (m * pageNum))
            {
                if (_dt.Rows.Count < (m * pageNum))
                    m--;
                else
                    m++;
            }
            MaxIndex = m;
            allNum = _dt.Rows.Count;
        }

        private void btnGo_Click(object sender, RoutedEventArgs e)
        {
            if (IsNumber(pageGo.Text))
            {
                // The regex allows only ASCII digits; a string longer than int range is treated
                // as past the last page. An input of 0 leaves the page
                // unchanged.
                int num;
                if (!int.TryParse(pageGo.Text, out num))
                    num = int.MaxValue;
                if (num > 0 && num <= this.MaxIndex)
                {
                    pIndex = num;
                    ReadDataTable();
                }
                else if (num > MaxIndex)
                {
                    pIndex = MaxIndex;
                    ReadDataTable();
                }
            }
            // The box is cleared whether the input was used, ignored or rejected.
            pageGo.Text = "";
        }
        
        void tbl_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            TextBlock tbl = sender as TextBlock;
            if (tbl == null)
            {
                return;
            }

            // Releasing the button on a number navigates to that page.
            int num = int.Parse(tbl.Text.ToString());

            pIndex = num;

            if (num > MaxIndex)
                pIndex = MaxIndex;
            if (num < 1)
                pIndex = 1;
            ReadDataTable();
        }

        void tbl_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Marking the press handled keeps it from reaching the enclosing Border's
            // bd_MouseLeftButtonDown, so a click on the number navigates once, on release.
            e.Handled = true;
        }
        /// <summary>
        /// 检查字符串是否为纯数字
        /// </summary>
        /// <param name="valString"></param>
        /// <returns></returns>
        public static bool IsNumber(string valString)
        {
            // Empty text fails the match.
            Match m = RegNumber.Match(valString);
            return m.Success;
        }
        
        public void Dispose()
        {
            // 必须为true
            Dispose(true);
            // 通知垃圾回收机制不再调用终结器（析构器）
            GC.SuppressFinalize(this);
        }
        
        // 注意，这里是带~  是C#的析构函数的语法
        ~AppListPager()
        {
            // 必须为false
            Dispose(false);
        }
        
        /// <summary>
        /// disposing is true when called from Dispose() and false from the finalizer; only the true
        /// path touches the DataTable, because during finalization other managed objects may
        /// already be gone.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                // 已经被回收了就不必回收了
                return;
            }
            
            if (disposing)
            {
                // 清理托管资源
                if (_dt != null)
                {
                    _dt.Dispose();
                }
            }
            // 让类型知道自己已经被释放
            _disposed = true;
        }
    }
}
