/*
 * Pages a list in a WPF DataGrid and builds its navigation buttons. ShowPages or ShowPages_PageNum
 * turns the list into a DataTable, copies its rows into _dt, computes the page count and binds the
 * chosen page to the grid. First, previous, next and last buttons, the numbered buttons and the go
 * box each set pIndex and _PageIndex and call ReadDataTable. ReadDataTable copies one page of rows
 * into the grid and then calls DisplayPagingInfo. DisplayPagingInfo enables or disables the arrow
 * buttons and rebuilds the numbered buttons around the current page. One of the two ShowPages
 * methods must run first, since it sets the grid and data that every handler uses.
 */
namespace DALMEVIA.VALMENO.Common.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Ink;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Text.RegularExpressions;

    public partial class MyPager : UserControl
    {
        /// <summary>
        /// Holds a copy of every row of the last non-empty list shown; pages are cut from it.
        /// </summary>
        private DataTable _dt = new DataTable();
        /// <summary>
        /// Rows per page; SetMaxIndex divides by it, so the Num passed in must be above zero.
        /// </summary>
        private int pageNum = 10;
        /// <summary>
        /// Current page, counted from 1, used for slicing and for button state.
        /// </summary>
        private int pIndex = 1;
        public int _PageIndex = 1;
        private DataGrid grdList;
        /// <summary>
        /// Total page count, set by SetMaxIndex.
        /// </summary>
        private int MaxIndex = 1;
        public int allNum = 0;
        /// <summary>
        /// Matches only digit strings with at least one nonzero digit, so "", "0" and "-3" fail
        /// while "007" passes.
        /// </summary>
        static Regex RegNumber = new Regex("^[0-9]*[1-9][0-9]*$");
        public MyPager()
        {
            InitializeComponent();
        }

        public void ShowPages<T>(DataGrid grd, List<T> list, int Num)
        {

            // An empty or null table returns at once, leaving the grid, data and page state from
            // the previous call in place.
            DataTable dt = DataTableExtensionsHelper.ToDataTable(list);
            if (dt == null || dt.Rows.Count == 0)
                return;
            if (dt.Rows.Count == 0) return;
            // Clone copies only the schema; the rows are imported one by one below.
            _dt = dt.Clone();
            grdList = grd;
            pageNum = Num;
            pIndex = 1;
            foreach (DataRow rRows in dt.Rows)
            {
                _dt.ImportRow(rRows);
            }
            SetMaxIndex();
            ReadDataTable();
            // The go box and button are switched on here only when there is more than one page.
            if (MaxIndex > 1)
            {
                pageGo.IsReadOnly = false;
                btnGo.IsEnabled = true;
            }
        }
        public void ShowPages_PageNum<T>(DataGrid grd, List<T> list, int Num, int PageIndex)
        {
            DataTable dt = DataTableExtensionsHelper.ToDataTable(list);
            if (dt == null || dt.Rows.Count == 0)
                return;
            if (dt.Rows.Count == 0) return;
            _dt = dt.Clone();
            grdList = grd;
            pageNum = Num;
            _PageIndex = PageIndex;
            pIndex = PageIndex;
            foreach (DataRow rRows in dt.Rows)
            {
                _dt.ImportRow(rRows);
            }
            SetMaxIndex();
            // The requested page is clamped only after SetMaxIndex, because the page count depends
            // on the row count; for example, page 9 with 3 pages shows page 3.
            if (pIndex > MaxIndex)
                pIndex = MaxIndex;
            if (pIndex < 1)
                pIndex = 1;
            ReadDataTable();
            if (MaxIndex > 1)
            {
                pageGo.IsReadOnly = false;
                btnGo.IsEnabled = true;
            }
        }

        private void ReadDataTable()
        {
            try
            {
                DataTable tableDataInPage = new DataTable();
                tableDataInPage = _dt.Clone();

                // For example, 25 rows, 10 per page and page 3 give startIndex 20; since 25 is
                // below 30 the else loop copies rows 20 to 24, five rows.
                int startIndex = pageNum * (pIndex - 1);
                startIndex = startIndex > 0 ? startIndex : 0;
                if (_dt.Rows.Count >= pageNum * pIndex)
                {
                    for (int i = startIndex; i < pageNum * pIndex; i++)
                    {
                        tableDataInPage.ImportRow(_dt.Rows[i]);
                    }
                }
                else
                {
                    for (int i = startIndex; i < _dt.Rows.Count; i++)
                    {
                        tableDataInPage.ImportRow(_dt.Rows[i]);
                    }
                }
                // The grid binds to a fresh table holding only this page's rows.
                grdList.ItemsSource = tableDataInPage.DefaultView;
                tableDataInPage.Dispose();
            }
            catch
            {
                MessageBox.Show("数据错误");
            }
            finally
            {
                // Runs even after an error, so the buttons and page numbers are always redrawn.
                DisplayPagingInfo();
            }
        }

        private void DisplayPagingInfo()
        {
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
            // Fills the summary text with the page count and the total row count.
            tbkRecords.Text = string.Format("    共{0}页/{1}条记录", MaxIndex, allNum);
            // Shows at most six numbers, starting four before the current page; for page 7 of 20,
            // start is 3 and end is 8, and near the last page the window is cut at MaxIndex.
            int start = pIndex - 4 > 0 ? pIndex - 4 : 1;
            int end = start + 5 > MaxIndex ? MaxIndex : start + 5;
            // The numbered buttons are rebuilt from scratch on each call, with one grid column per
            // number.
            grid.Children.Clear();
            grid.ColumnDefinitions.Clear();
            for (int i = start; i <= end; i++)
            {
                ColumnDefinition colD = new ColumnDefinition();
                grid.ColumnDefinitions.Add(colD);
                Border bd = new Border();
                bd.BorderThickness = new Thickness(1);
                bd.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF84AEE3"));
                bd.Margin = new Thickness(3);
                bd.Width = 30;
                bd.Height = 23;
                bd.Style = this.FindResource("SearchBorderStayle") as Style;
                TextBlock tbl = new TextBlock();
                tbl.HorizontalAlignment = HorizontalAlignment.Center;
                tbl.VerticalAlignment = VerticalAlignment.Center;
                tbl.Text = i.ToString();
                tbl.Style = this.FindResource("MyMouseOverTextBlock") as Style;
                bd.MouseLeftButtonDown += bd_MouseLeftButtonDown;
                // The Tag lets bd_MouseLeftButtonDown find the page number from a click on the
                // border.
                bd.Tag = tbl;
                tbl.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(this.tbl_MouseLeftButtonUp);
                tbl.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.tbl_MouseLeftButtonDown);
                // The current page's number is disabled and drawn white on a filled background.
                if (i == pIndex)
                {
                    tbl.IsEnabled = false;
                    tbl.Foreground = new SolidColorBrush(Colors.White);
                    bd.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF84AEE3"));
                }
                bd.Child = tbl;
                Grid.SetColumn(bd, grid.ColumnDefinitions.Count - 1);
                Grid.SetRow(bd, 0);
                grid.Children.Add(bd);
            }
        }

        void bd_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Border bd = sender as Border;
            TextBlock _tbk = bd.Tag as TextBlock;
            if (_tbk == null)
                return;
            // Reads the page number back from the TextBlock's text and clamps pIndex into
            // 1..MaxIndex.
            int index = int.Parse(_tbk.Text.ToString());
            pIndex = index;
            _PageIndex = index;
            if (index > MaxIndex)
                pIndex = MaxIndex;
            if (index < 1)
                pIndex = 1;
            this.ReadDataTable();
        }
        //首页
        private void btnFirst_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            pIndex = 1;
            _PageIndex = 1;
            ReadDataTable();
        }
        //上一页
        private void btnPrev_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            if (pIndex <= 1)
                return;
            pIndex--;
            // _PageIndex moves with pIndex so callers reading the public field see the new page.
            _PageIndex--;
            ReadDataTable();
        }
        //下一页
        private void btnNext_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            if (pIndex >= MaxIndex)
                return;
            pIndex++;
            _PageIndex++;
            ReadDataTable();
        }

        //尾页
        private void btnLast_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            pIndex = MaxIndex;
            _PageIndex = MaxIndex;
            ReadDataTable();
        }
        //计算最大页码
        private void SetMaxIndex()
        {
            // For example, 25 rows at 10 per page give 2 by integer division; 25 is not 20, so the
            // page count rounds up to 3.
            int index = _dt.Rows.Count / pageNum;
            if (_dt.Rows.Count != index * pageNum)
            {
                if (_dt.Rows.Count < index * pageNum)
                {
                    index = index - 1;
                }
                else
                {
                    index = index + 1;
                }
            }
            MaxIndex = index;
            // allNum is refreshed here, so the summary text always matches _dt.
            allNum = _dt.Rows.Count;
        }

        private void btnGo_Click(object sender, RoutedEventArgs e)
        {
            if (IsNumber(pageGo.Text))
            {
                int idx;
                // A digit string too large for int fails TryParse and becomes int.MaxValue, which
                // the branch below sends to the last page.
                if (!int.TryParse(pageGo.Text, out idx)) idx = int.MaxValue;
                if (idx > 0 && idx <= MaxIndex)
                {
                    pIndex = idx;
                    _PageIndex = idx;
                    ReadDataTable();
                }
                else if (idx > MaxIndex)
                {
                    pIndex = MaxIndex;
                    _PageIndex = MaxIndex;
                    ReadDataTable();
                }
            }
            // The box is cleared whether or not the input was accepted.
            pageGo.Text = "";
        }
        private void tbl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            TextBlock _tbk = sender as TextBlock;
            if (_tbk == null)
                return;
            // Clicking a number's text selects that page when the button is released, clamped like
            // the border handler.
            int index = int.Parse(_tbk.Text.ToString());
            pIndex = index;
            _PageIndex = index;
            if (index > MaxIndex)
                pIndex = MaxIndex;
            if (index < 1)
                pIndex = 1;
            this.ReadDataTable();
        }
        private void tbl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the press as handled stops it from bubbling to the Border, so a click on the
            // text is handled once, by the mouse-up handler.
            e.Handled = true;
        } 
        public static bool IsNumber(String valString)
        {
            // Returns true only for input that RegNumber accepts as a whole.
            Match m = RegNumber.Match(valString);
            return m.Success;
        }   
    }
}
