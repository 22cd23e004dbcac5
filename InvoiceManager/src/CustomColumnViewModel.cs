/*
 * Shows the tax-info label list as randomly placed, coloured bubble balls in a supplied Grid, lets
 * the user toggle each label, and saves the checked set to the server. On load, ShowBubbleBalls
 * fetches the list, clears and sizes the grid, then a background task adds one ball per label,
 * each in a distinct random cell, marshalling each creation to the UI dispatcher. Each ball is
 * two-way bound to its label object in _taxLabels, so toggling a ball edits that shared list in
 * place. Save and the close prompt both go through SaveCustomColumns, which sends the comma-joined
 * checked labels and reloads the TaxConsultingView list. A JSON snapshot taken at load is compared
 * with a fresh one on close to decide whether to ask about saving.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Input;
using DALMEVIA.VALMENO.Common.Library;
using DALMEVIA.VALMENO.Common.Controls;
using DALMEVIA.VALMENO.BLL.Model;
using System.Windows.Controls;
using System.Windows;
using DALMEVIA.VALMENO.BLL.Common;
using System.Windows.Data;
using System.Windows.Media;
using DALMEVIA.VALMENO.Framework;
using System.Threading.Tasks;
using System.Threading;
using System.Linq;
using Newtonsoft.Json;

namespace DALMEVIA.VALMENO.MainApp
{
    /// <summary>
    /// 栏目定制 
    /// </summary>
    public class CustomColumnViewModel:ViewModelBase
    {
        /// <summary>
        /// 气泡球放置的容器对象
        /// </summary>
        private Grid _grid_bubbleBall;

        /// <summary>
        /// 财税资讯标签列表
        /// </summary>
        private List<TaxLabel> _taxLabels;

        /// <summary>
        /// 记录修改之前得到的栏目字符串
        /// </summary>
        private string _oldLabelsString = string.Empty;

        /// <summary>
        /// 记录修改之后最后得到的栏目字符串
        /// </summary>
        private string _newLabelsString = string.Empty;

        /// <summary>
        /// Shared generator used only to pick each ball's background colour in CreateBall.
        /// </summary>
        private Random ran = new Random();

        /// <summary>
        /// 财税资讯视图对象
        /// </summary>
        private TaxConsultingView _vmTaxConsulting;
 
        #region public property
        /// <summary>
        /// 加载栏目定制的命令
        /// </summary>
        public ICommand LoadedCommand { get; set; }
        public ICommand TmpDoubleClickCommand { get; set; } 
        /// <summary>
        /// 保存栏目定制的命令
        /// </summary>
        public ICommand SaveCommand { get; set; }
        /// <summary>
        /// 关闭栏目定制的命令
        /// </summary>
        public ICommand CloseCommand { get; set; }
        #endregion
        #region constructed function
        /// <summary>
        /// 构造器
        /// </summary>
        /// <param name="grid">气泡球放置的容器对象</param>
        /// <param name="vmTaxConsulting">财税咨讯视图对象</param>
        public CustomColumnViewModel(Grid grid, TaxConsultingView vmTaxConsulting)
        {
            // Every later method dereferences these two without a null check, so both must be
            // supplied.
            _grid_bubbleBall = grid;
            _vmTaxConsulting = vmTaxConsulting;

            // All three commands use CanExecute, which returns true, so they are always enabled.
            LoadedCommand = new DelegateCommand(Loaded, CanExecute);
            SaveCommand = new DelegateCommand(Save, CanExecute);
            CloseCommand = new DelegateCommand(Close, CanExecute);
        }
        #endregion
        #region private method

        #region OnLoaded Method

        /// <summary>
        /// 页面加载时触发
        /// </summary>
        /// <param name="obj"></param>
        private void Loaded(object obj)
        {
            // The grid is cleared and rebuilt from freshly fetched data on every load, so repeated
            // loads do not stack balls.
            ShowBubbleBalls();
        }

        /// <summary>
        /// 显示[财税资讯标签]气泡球
        /// </summary>
        private void ShowBubbleBalls()
        {
            // The balls bind to the objects in this same list, and Save and IsLabelsStringChange
            // read the user's choices back from it.
            _taxLabels = GetTaxLabelList();
            List<TaxLabel> labelList = _taxLabels;
            // On a failed fetch the grid is left untouched and no balls are created.
            if (labelList != null)
            {
                ResetGrid();
                // Row and column definitions must exist before the balls are placed, because balls
                // are assigned to cells by index and CreateBall reads RowDefinitions.Count.
                SetBubbleBallPanel(labelList.Count);
                RandomFillBallsToGrid(labelList);
            }

            //缓存修改之前的初始字符串
            _oldLabelsString = JsonConvert.SerializeObject(labelList);
        }

        /// <summary>
        /// 获取财税资讯标签列表
        /// </summary>
        /// <returns></returns>
        private List<TaxLabel> GetTaxLabelList()
        {
            // Returns null after showing a message when the service returns null or throws; an
            // empty list is returned as is, without a message.
            List<TaxLabel> labelList = null;
            try
            {
                labelList = TaxConsultingHandleBLL.GetTaxConsultingLabelList();
                if (labelList == null)
                {
                    MessageBoxHelper.Show("读取财税资讯标签有误！");
                }
            }
            catch (System.Net.WebException ex)
            {
                LogHelper.ErrorLog(GetType().ToString() + ".GetTaxLabelList", ex);
                MessageBoxHelper.Show("服务器连接异常,请您先检查网络状态！");
                return null;
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog(GetType().ToString() + ".GetTaxLabelList", ex);
                MessageBoxHelper.Show("读取财税资讯标签有误！");
                return null;
            }
            return labelList;
        }

        /// <summary>
        /// 随机创建气泡球放到容器中去
        /// </summary>
        /// <param name="labelList">数据源对象</param>
        private void RandomFillBallsToGrid(List<TaxLabel> labelList)
        {
            // Runs off the UI thread; WPF elements must be created on their owner thread, so each
            // ball is built inside Dispatcher.Invoke.
            Task createBallTask = new Task(() =>
            {
                int ballCount = labelList.Count;
                // Uses the same row and column counts as SetBubbleBallPanel, and the cell count is
                // never below the ball count (7 labels give 3x3 = 9 cells), so a free cell always
                // remains.
                var cellList = CreateCells(ballCount);
                foreach (TaxLabel label in labelList)
                {
                    Random tmpRandow = new System.Random();
                    // Picks one of the cells still free.
                    int cellListIndex = tmpRandow.Next(cellList.Count);
                    Cell cell = cellList.ElementAt(cellListIndex);
                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            CreateBall(cell, label);
                        }));

                    // Removing the used cell gives each ball its own cell; Invoke is synchronous,
                    // so the ball has been added before removal.
                    cellList.RemoveAt(cellListIndex);
                    // Spaces the balls out so they appear one by one; 9 labels take about 450 ms.
                    Thread.Sleep(50);
                }
            });

            createBallTask.Start();
        }

        /// <summary>
        /// 创建单个气泡球
        /// </summary>
        /// <param name="cell">Grid的行列坐标对象</param>
        /// <param name="label">财税资讯标签</param>
        private void CreateBall(Cell cell, TaxLabel label)
        {
            BubbleBall ball = new BubbleBall();

            // Ball content shows the label's label text.
            Binding bingLabelText = new Binding("label");
            bingLabelText.Source = label;
            bingLabelText.Mode = BindingMode.TwoWay;
            BindingOperations.SetBinding(ball, ContentControl.ContentProperty, bingLabelText);

            // isChecked is a string that GetFormatTaxLabelString treats as checked when it equals
            // "1", so the binding passes through StringToBool to reach IsCheckedProperty.
            Binding bingLabelIsChecked = new Binding("isChecked");
            bingLabelIsChecked.Source = label;
            bingLabelIsChecked.Mode = BindingMode.TwoWay;
            bingLabelIsChecked.Converter = new StringToBool();
            BindingOperations.SetBinding(ball, BubbleBall.IsCheckedProperty, bingLabelIsChecked);



            Random ranWidth = new Random();
            // The inner call gives an upper bound from 40 to 99 and the outer picks below it, so
            // the offset is 40 to 98; a 100-wide ball with a left margin of up to 60 still ends
            // within a 160-wide column.
            int baseWidth = ranWidth.Next(40, ranWidth.Next(40, 100));
            if (baseWidth > 60)
            {
                if (cell.Column == 0)
                {
                    baseWidth = 0;
                }
                else
                {
                    baseWidth = 60 - baseWidth;
                }
            }

            Random ranHeight = new Random();
            // Same scheme vertically: 30 to 68, and a top margin of up to 34 keeps a 100-high ball
            // inside a 134-high row.
            int baseHeight = ranHeight.Next(30, ranHeight.Next(30, 70));
            if (baseHeight > 34)
            {
                // Row 0 uses a fixed 22 instead of a negative offset; other rows get 34 minus the
                // draw, -1 to -34, shifting the ball up into the row above.
                if (cell.Row == 0)
                {
                    baseHeight = 22;
                }
                else
                {
                    baseHeight = 34 - baseHeight;
                }
            }
            else
            {
                // In the last row, an in-range offset above 12 is capped at 12.
                if (cell.Row == _grid_bubbleBall.RowDefinitions.Count - 1 && baseHeight > 12)
                {
                    baseHeight = 12;
                }
            }

            ball.HorizontalAlignment = HorizontalAlignment.Left;
            ball.VerticalAlignment = VerticalAlignment.Top;
            ball.Margin = new Thickness(baseWidth, baseHeight, 0, 0);

            string[] arr = new string[] { "#FF3366", " #99FFCC", "#FFCC00", "#FF99CC", "#9933CC", "#66CCFF", "#FF6600", "#99CC00" };
            // Background is one of the eight listed colours, chosen independently of position.
            string str = arr[ran.Next(arr.Length)];
            ball.Background = new SolidColorBrush()
            {
                Color = (Color)ColorConverter.ConvertFromString(str)
            };

            ball.Foreground = new SolidColorBrush(Colors.White);
            ball.FontSize = 14;
            ball.Width = 100;
            ball.Height = 100;
            ball.HorizontalContentAlignment = HorizontalAlignment.Center;
            ball.VerticalContentAlignment = VerticalAlignment.Center;

            ball.ShineBallHeight = 70;
            ball.ShineBallWidth = 70;
            ball.ShineBallOffsetX = -9;//确保显示效果左右居中
            ball.ShineBallOffsetY = -10;

            // Coordinates come from CreateCells, which matches the definitions added in
            // SetBubbleBallPanel.
            Grid.SetRow(ball, cell.Row);
            Grid.SetColumn(ball, cell.Column);
            _grid_bubbleBall.Children.Add(ball);
        }

        /// <summary>
        /// 根据当前需要放置的气泡球个数建立表格
        /// </summary>
        /// <param name="ballCount">气泡个数</param>
        /// <returns></returns>
        private List<Cell> CreateCells(int ballCount)
        {
            // Builds every cell in row-major order; the caller removes cells as balls use them.
            List<Cell> cellList = new List<Cell>();
            int rowCount, columnCount;
            BuildGridRowColumnCount(ballCount, out rowCount, out columnCount);

            for (int i = 0; i < rowCount; i++)
            {
                for (int j = 0; j < columnCount; j++)
                {
                    Cell cell = new Cell()
                    {
                        Row = i,
                        Column = j,
                    };
                    cellList.Add(cell);
                }
            }

            return cellList;
        }

        /// <summary>
        /// 根据气泡个数来指定容器面板的宽高
        /// </summary>
        /// <param name="ballCount"></param>
        private void SetBubbleBallPanel(int ballCount)
        {
            int panelWidth, panelHeight;
            // Width and height come from the same row and column counts as the definitions below,
            // so the default star sizing gives each row 134 and each column 160; 7 balls give a
            // 480 by 402 panel.
            BuildGridWidthHeight(ballCount, out panelWidth, out panelHeight);
            _grid_bubbleBall.Width = panelWidth;
            _grid_bubbleBall.Height = panelHeight;

            int rowCount, columnCount;
            BuildGridRowColumnCount(ballCount, out rowCount, out columnCount);
            for (int i = 0; i < rowCount; i++)
            {
                RowDefinition row = new RowDefinition();
                _grid_bubbleBall.RowDefinitions.Add(row);
            }

            for (int j = 0; j < columnCount; j++)
            {
                ColumnDefinition column = new ColumnDefinition();
                _grid_bubbleBall.ColumnDefinitions.Add(column);
            }
        }

        /// <summary>
        /// 清空布局容器中所有的元素
        /// </summary>
        private void ResetGrid()
        {
            //清空已添加布局行
            if (_grid_bubbleBall.RowDefinitions != null)
            {
                // Without these clears a reload would append definitions to the old ones and the
                // grid would have more rows and columns than cells.
                _grid_bubbleBall.RowDefinitions.Clear();
            }

            //清空已添加布局列
            if (_grid_bubbleBall.ColumnDefinitions != null)
            {
                _grid_bubbleBall.ColumnDefinitions.Clear();
            }

            //清空容器中所有的内容
            if (_grid_bubbleBall.Children != null)
            {
                _grid_bubbleBall.Children.Clear();
            }
        }

        /// <summary>
        /// 根据气泡球的个数获取该放置在几行几列中较为美观
        /// </summary>
        /// <param name="ballCount"></param>
        /// <param name="rowCount"></param>
        /// <param name="columnCount"></param>
        private void BuildGridRowColumnCount(int ballCount, out int rowCount, out int columnCount)
        {
            // Maps ball count to layout: 0 or 1 gives 1x1, 2 gives 2 rows by 1 column, 3 or 4
            // gives 2x2, and 5 or more gives 3 rows with enough columns to fit.
            switch (ballCount)
            {
                case 0:
                case 1:
                    {
                        rowCount = 1;
                        columnCount = 1;
                        break;
                    }
                case 2:
                    {
                        rowCount = 2;
                        columnCount = 1;
                        break;
                    }
                case 3:
                case 4:
                    {
                        rowCount = 2;
                        columnCount = 2;
                        break;
                    }
                default:
                    {
                        // Negative counts fall into default and are treated like 0.
                        if (ballCount < 0)
                        {
                            rowCount = 1;
                            columnCount = 1;
                        }
                        else
                        {
                            rowCount = 3;//行固定为3行，列通过气泡个数计算
                            int temColumn;
                            // Columns are the count divided by 3, rounded up: 7 gives 2 remainder
                            // 1, so 3 columns; 9 gives exactly 3.
                            int result = Math.DivRem(ballCount, rowCount, out temColumn);
                            if (temColumn > 0)
                            {
                                columnCount = result + 1;
                            }
                            else
                            {
                                columnCount = result;
                            }
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// 根据气泡球的个数获取总的面板的宽高
        /// </summary>
        /// <param name="ballCount"></param>
        /// <param name="panelWidth"></param>
        /// <param name="panelHeight"></param>
        private void BuildGridWidthHeight(int ballCount, out int panelWidth, out int panelHeight)
        {
            int rowCount, columnCount;
            BuildGridRowColumnCount(ballCount, out rowCount, out columnCount);

            // Derived from the same row and column counts, e.g. 3 rows by 4 columns gives 402 high
            // by 640 wide.
            panelHeight = rowCount * 134;//每行高134
            panelWidth = columnCount * 160;//每列宽160
        }

        #endregion

        #region OnSave Method
        /// <summary>
        /// 保存对栏目定制的修改
        /// </summary>
        /// <param name="obj">栏目定制视图对象</param>
        private void Save(object obj)
        {
            // The view closes only on success; on failure the message has already been shown and
            // the user stays in the editor.
            if (SaveCustomColumns(obj, true))
            {
                CloseView(obj);
            }
        }

        /// <summary>
        /// 保存用户定制的栏目信息到服务器
        /// </summary>
        /// <param name="obj">栏目定制视图对象</param>
        /// <param name="isTip">是否提醒用户保存成功</param>
        private bool SaveCustomColumns(object obj, bool isTip)
        {
            // With isTip true (the Save command) the user sees a success message and the local
            // cache is refreshed; on the close prompt path (false) both are skipped, but the
            // TaxConsultingView list is reloaded either way.
            try
            {
                string combIds = GetFormatTaxLabelString();
                // Null only when GetFormatTaxLabelString threw; an empty string, meaning no label
                // checked, is still sent to the server.
                if (combIds != null)
                {
                    bool isSuccess = TaxConsultingHandleBLL.UpdateTaxLabels(combIds);

                    if (isSuccess)
                    {
                        if (isTip)
                        {
                            MessageBoxHelper.Show("定制成功！");

                            //同步更新本地缓存数据
                            MainWinBLL.AddLocalTaxConsultingInfo();
                        }

                        // Refreshes the list shown behind this editor so it reflects the new
                        // selection.
                        _vmTaxConsulting.LoadTaxConsultingList();
                        return true;
                    }
                    else
                    {
                        MessageBoxHelper.Show("栏目定制失败！");
                        return false;
                    }
                }
                else
                {
                    LogHelper.WriteLog(GetType().ToString() + ".GetFormatTaxLabelString：执行该方法发生异常，详见异常日志");
                    MessageBoxHelper.Show("获取定制的栏目数据有误！");
                    return false;
                }

            }
            catch (System.Net.WebException ex)
            {
                LogHelper.ErrorLog(GetType().ToString() + ".Save", ex);
                MessageBoxHelper.Show("服务器连接异常,请您先检查网络状态！");
                return false;
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog(GetType().ToString() + ".Save", ex);
                MessageBoxHelper.Show("栏目定制失败！");
                return false;
            }
        }

        /// <summary>
        /// 从标签列表中获取格式化的逗号隔开的标签字符串
        /// </summary>
        /// <returns></returns>
        private string GetFormatTaxLabelString()
        {
            // Joins the label text of every item whose isChecked is "1": A ("1"), B ("0"), C ("1")
            // builds "A,C," and the trailing comma is trimmed to "A,C"; a null list yields an
            // empty string.
            StringBuilder sbLabels = new StringBuilder();
            try
            {
                if (_taxLabels != null)
                {
                    _taxLabels.ForEach(item =>
                    {
                        if (item.isChecked == "1")
                        {
                            sbLabels.AppendFormat("{0},", item.label);
                        }
                    });
                }
                return sbLabels.ToString().TrimEnd(',');
            }
            catch (Exception ex)
            {
                LogHelper.ErrorLog(GetType().ToString() + ".GetTaxLabels", ex);
                return null;
            }
        }
        #endregion

        #region OnClose Method

        /// <summary>
        /// 关闭栏目定制之前先询问是否需要保存内容
        /// </summary>
        /// <param name="obj">栏目定制视图对象</param>
        private void Close(object obj)
        {
            // The user is asked only when the serialized list differs from the load snapshot;
            // toggling a ball and then toggling it back compares equal, so no prompt.
            if (IsLabelsStringChange())
            {
                if (MessageBoxHelper.Show("栏目定制发生改变，是否需要保存？", "提示", System.Windows.MessageBoxButton.YesNo))
                {
                    // The save result is ignored here; the view closes below whether it succeeded,
                    // failed or the user answered No.
                    SaveCustomColumns(obj, false);
                }
            }

            CloseView(obj);
        }

        /// <summary>
        /// 关闭栏目定制界面
        /// </summary>
        /// <param name="obj"></param>
        private void CloseView(object obj)
        {
            // Expects the CustomColumnView as the command parameter, hosted directly in a Grid;
            // otherwise it only logs and shows a message, and the editor stays open.
            CustomColumnView view = obj as CustomColumnView;
            if (view != null)
            {
                Grid parentGrid = view.Parent as Grid;
                if (parentGrid != null)
                {
                    parentGrid.Children.Remove(view);
                    parentGrid.Visibility = Visibility.Collapsed;

                    // Hides the editor panel on the TaxConsultingView and shows its main area
                    // again, reaching into that view's fields directly.
                    _vmTaxConsulting._customColumnPanel.Visibility = Visibility.Collapsed;//关闭栏目定制界面
                    _vmTaxConsulting.gdmain.Visibility = Visibility.Visible;//显示栏目咨讯界面
                }
                else
                {
                    LogHelper.WriteLog(GetType().ToString() + ".Close方法中：栏目定制界面的容器为空！");
                    MessageBoxHelper.Show("关闭窗口故障，请直接切换需要到达的界面！");
                }
            }
            else
            {
                LogHelper.WriteLog(GetType().ToString() + ".Close方法中：传入的栏目定制用户控件为空！");
                MessageBoxHelper.Show("关闭窗口故障，请直接切换需要到达的界面！");
            }
        }

        /// <summary>
        /// 判断栏目列表是否被用户修改过。
        /// </summary>
        /// <returns></returns>
        private bool IsLabelsStringChange()
        {
            // Re-serializes the live list so changes made through the ball bindings are captured,
            // then compares ordinally with the load snapshot.
            _newLabelsString = JsonConvert.SerializeObject(_taxLabels);
            if (string.Compare(_newLabelsString, _oldLabelsString) != 0)
            {
                return true;
            }
            return false;
        }

        #endregion
        #endregion

        #region public method

        /// <summary>
        /// 检测命令是否可执行
        /// </summary>
        /// <param name="param">传入的参数</param>
        /// <returns>如果可执行返回True，否则返回False</returns>
        private bool CanExecute(object param)
        {
            // No condition is checked, so every command bound to this stays executable.
            return true;
        }

        #endregion

        /// <summary>
        /// 内部类
        /// </summary>
        private class Cell
        {
            /// <summary>
            /// 行
            /// </summary>
            public int Row { get; set; }

            /// <summary>
            /// 列
            /// </summary>
            public int Column { get; set; }
        }
    }
}
