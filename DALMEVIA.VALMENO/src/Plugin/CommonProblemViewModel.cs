/*
 * Backs a WPF panel that lists the most-clicked common problems and sends item clicks and keyword
 * searches to a detail view. QueryCommonProblemListAsync checks connectivity, then either shows
 * the network-fault panel or shows the progress bar and runs QueryCommonProblemList through a
 * delegate's BeginInvoke. When that finishes, the completion callback hides the progress bar
 * again. The query sorts the results by click count, keeps the top seven and reports failures in
 * message boxes marshalled to the UI thread. Both commands end in ShowCommonProblemQueryView,
 * which replaces the content of the main window's plugin container.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using DALMEVIA.VALMENO.BLL.Common;
using DALMEVIA.VALMENO.BLL.Model;
using DALMEVIA.VALMENO.Common.Controls;
using DALMEVIA.VALMENO.Common.Library;
using DALMEVIA.VALMENO.Framework;

namespace DALMEVIA.VALMENO.Plugin
{
	public class CommonProblemViewModel : ViewModelBase
	{
		private string _keyWords;								//搜索关键字
		private List<Problem> _commonProblemList;		//常见问题列表
		private Visibility _progressBarVisible;				//常见问题进度条可见性
		private Visibility _netFaultPanelVisible;			//网络故障提示信息面板可见性

		/// <summary>
		/// 点击显示完整内容命令
		/// </summary>
		public ICommand ShowContentCommand { get; set; }

		/// <summary>
		/// 搜索内容命令
		/// </summary>
		public ICommand SearchCommand { get; set; }

		/// <summary>
		/// 构造函数
		/// </summary>
		public CommonProblemViewModel()
		{
			_keyWords = string.Empty;
			_commonProblemList = null;
			_progressBarVisible = Visibility.Collapsed;
			_netFaultPanelVisible = Visibility.Collapsed;
			// Both commands share CanExecute, which returns true, so bound controls are never
			// disabled.
			ShowContentCommand = new DelegateCommand(new Action<object>(ShowContent), new Func<object, bool>(CanExecute));
			SearchCommand = new DelegateCommand(new Action<object>(Search), new Func<object, bool>(CanExecute));
		}

		/// <summary>
		/// 搜索关键字
		/// </summary>
		public string KeyWords
		{
			get
			{
				return _keyWords;
			}
			set
			{
				// The equality guard means assigning the current value raises no PropertyChanged.
				if (_keyWords != value)
				{
					_keyWords = value;
					RaisePropertyChanged(() => this.KeyWords);
				}
			}
		}

		/// <summary>
		/// 常见问题列表
		/// </summary>
		public List<Problem> CommonProblemList
		{
			get
			{
				return _commonProblemList;
			}
			set
			{
				// This is a reference comparison, so a new list with the same items still raises a
				// notification.
				if (_commonProblemList != value)
				{
					_commonProblemList = value;
					RaisePropertyChanged(() => this.CommonProblemList);
				}
			}
		}

		/// <summary>
		/// 常见问题进度条可见性
		/// </summary>
		public Visibility ProgressBarVisible
		{
			get
			{
				return _progressBarVisible;
			}
			set
			{
				if (_progressBarVisible != value)
				{
					_progressBarVisible = value;
					RaisePropertyChanged(() => this.ProgressBarVisible);
				}
			}
		}

		/// <summary>
		/// 网络故障提示信息面板可见性
		/// </summary>
		public Visibility NetFaultPanelVisible
		{
			get
			{
				return _netFaultPanelVisible;
			}
			set
			{
				if (_netFaultPanelVisible != value)
				{
					_netFaultPanelVisible = value;
					RaisePropertyChanged(() => this.NetFaultPanelVisible);
				}
			}
		}

		/// <summary>
		/// 异步加载常见问题列表
		/// </summary>
		public void QueryCommonProblemListAsync()
		{
			if (NetWorkHelper.IsConnectedInternet())
			{
				NetFaultPanelVisible = Visibility.Collapsed;
				ProgressBarVisible = Visibility.Visible;
				Action<string> action = QueryCommonProblemList;
				// BeginInvoke runs the query on a thread-pool thread with an empty keyword, so the
				// unfiltered list is fetched. The callback still runs after failures, because the
				// query catches its own exceptions.
				action.BeginInvoke(string.Empty, LoadedCommonProblemListCallback, null);
			}
			else
			{
				NetFaultPanelVisible = Visibility.Visible;
			}
		}

		/// <summary>
		/// 查询常见问题列表
		/// </summary>
		private void QueryCommonProblemList(string keyWords)
		{
			List<Problem> list = null;
			try
			{
				list = CommonProblemHandleBLL.GetCommonProblemList(keyWords);
				// A null result from the BLL is treated as a server failure, and the list stays
				// null.
				if (list == null)
				{
					// Dispatcher.Invoke is needed because this code runs off the UI thread, and it
					// blocks the worker until the box is closed.
					Application.Current.Dispatcher.Invoke(new Action(() => MessageBoxHelper.Show("数据查询失败，服务器异常", "错误！", MessageBoxButton.OK, 347, 187)));
				}
				else
				{
					list = list.OrderByDescending(item => item.clickAmount).ToList();
				}
			}
			catch (WebException ex)
			{
				LogHelper.ErrorLog(GetType().ToString() + " 方法QueryCommonProblemList()执行发生异常：", ex);
				Application.Current.Dispatcher.Invoke(new Action(() => MessageBoxHelper.Show("服务请求异常，请求关闭重启程序！", "错误！", MessageBoxButton.OK, 347, 187)));
			}
			catch (Exception ex)
			{
				LogHelper.ErrorLog(GetType().ToString() + " 方法QueryCommonProblemList()执行发生异常：", ex);
				Application.Current.Dispatcher.Invoke(new Action(() => MessageBoxHelper.Show("数据查询失败，服务器异常", "错误！", MessageBoxButton.OK, 347, 187)));
			}
			if (list != null)
			{
				list = list.Take(7).ToList();
			}
			// After any failure the list is null, which clears the displayed list instead of
			// leaving stale items.
			CommonProblemList = list;
		}

		/// <summary>
		/// 加载完成常见问题列表回调函数
		/// </summary>
		private void LoadedCommonProblemListCallback(IAsyncResult ar)
		{
			ProgressBarVisible = Visibility.Collapsed;
		}

		/// <summary>
		/// 点击显示完整内容命令方法
		/// </summary>
		private void ShowContent(object obj)
		{
			if (obj == null)
			{
				LogHelper.WriteLog(GetType() + "：传入参数为空！");
				MessageBoxHelper.Show("传入参数为空", "错误！", MessageBoxButton.OK, 347, 187);
				return;
			}
			// A non-string argument casts to null and is rejected by the IsNullOrEmpty check
			// below.
			var title = obj as string;
			if (string.IsNullOrEmpty(title))
			{
				LogHelper.WriteLog(GetType() + "：传入参数为空！");
				MessageBoxHelper.Show("传入参数为空", "错误！", MessageBoxButton.OK, 347, 187);
			}
			else
			{
				ShowCommonProblemQueryView(title, "常见问题-->显示完整常见问题");
			}
		}

		/// <summary>
		/// 关键字搜索命令
		/// </summary>
		private void Search(object obj)
		{
			// Whitespace-only input such as "  " is rejected just like empty input.
			if (string.IsNullOrWhiteSpace(KeyWords))
			{
				MessageBoxHelper.Show("请输入要搜索的关键字", "错误！", MessageBoxButton.OK, 347, 187);
			}
			else
			{
				ShowCommonProblemQueryView(KeyWords, "常见问题-->搜索常见问题内容");
			}
		}

		/// <summary>
		/// 显示常见问题查询视图
		/// </summary>
		private void ShowCommonProblemQueryView(string kw, string openWay)
		{
			Window mainWindow = Application.Current.MainWindow;
			// The container is looked up by name, and if the main window has no such element
			// nothing happens.
			Grid grid = mainWindow.FindName("Grid_PluginContainer") as Grid;
			if (grid != null)
			{
				grid.Visibility = Visibility.Visible;
				// The grid is cleared first so that only the new query view occupies it.
				grid.Children.Clear();
				grid.Children.Add(new CommonProblemQueryView(kw, openWay));
			}
		}

		/// <summary>
		/// 是否可以执行
		/// </summary>
		/// <param name="param">传入参数</param>
		private bool CanExecute(object param)
		{
			return true;
		}
	}
}
