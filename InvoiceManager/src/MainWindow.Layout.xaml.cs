/*
 * Builds the main window's visual tree in code and manages a floating window of e-tax buttons that
 * sits over the window's top-right corner. InitializeComponent creates every element, wires its
 * handlers and registers some containers by name so plugins can find them with FindName.
 * ShowETaxButtons sets the show flag, then creates, positions and shows the floating window, and
 * subscribes to the embedded browser's events when the e-tax plugin is a PluginEntry.
 * CloseETaxButtons only hides that window, so the same instance can be shown again.
 */
using System;
using System.Security.Cryptography;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.ComponentModel;

using DALMEVIA.VALMENO.BLL.Common;
using DALMEVIA.VALMENO.Framework;
using DALMEVIA.VALMENO.Plugin;
using DALMEVIA.VALMENO.BLL.Model;
using DALMEVIA.VALMENO.MainApp.UserControls;
using DALMEVIA.VALMENO.BLL.Update;
using System.Runtime.Remoting.Contexts;
using veltelix;
using System.Net.NetworkInformation;
using System.Windows.Threading;
using CefSharp;
using CefSharp.WinForms;
using DALMEVIA.VALMENO.Plugin.CEFBrowserPlugin;
using SocketLibrary.Common;
using SocketLibrary.Command;

namespace DALMEVIA.VALMENO.MainApp
{
	public partial class MainWindow : Window, IMainForm
	{
		public static object mqLock = new object();

		#region 界面元素（InitializeComponent 中创建）
		/// <summary>
		/// Refers to the window itself; it is assigned at the start of InitializeComponent.
		/// </summary>
		internal MainWindow ZXTEMainWindow;
		internal Border bd2;
		internal Grid gdGuide;
		internal Image imgGuide;
		internal TextBlock tbGuideSkip;
		internal Image imgIKnow;
		internal Image imgGuideShowNext;
		internal Grid gdMain;
		internal Grid gridTop;
		internal ColumnDefinition col_btnLeft;
		internal ColumnDefinition navWidthCol;
		internal ColumnDefinition col_btnRight;
		internal ColumnDefinition col_topRight;
		internal Image logoImage;
		internal Image btnleft;
		internal TabControl tabtopPanl;
		internal Image btnright;
		internal Grid rightTopGrid;
		internal Grid loginGrid;
		internal Button btnLogin;
		internal Button btnReg;
		internal Grid loginedGrid;
		internal Image userAvatar;
		internal TextBlock nsrmc;
		internal Button nsrDropDownButton;
		internal MenuItem mitems;
		internal MenuItem miSysSet;
		internal MenuItem ProxySet;
		internal MenuItem Operational;
		internal MenuItem mHelptaxSet;
		internal MenuItem mabort;
		internal MenuItem mExt;
		internal Button min;
		internal Button max;
		internal Image maxOrRestoreImage;
		internal Button x;
		internal Grid gridCenter;
		internal Grid gdcenter;
		internal Grid dpcenter;
		internal Grid pluginMainUIPanel;
		internal TextBlock noInternetLabel;
		internal Grid gridFullRegionContainer;
		internal Grid grdRightUIContainer;
		internal TextBlock lblcopyrght;
		internal TextBlock taxState;
		internal TextBlock startServer;
		internal Image stpBG;
		internal Image logoConver;
		internal Image navConver;
		internal Image loginConver;
		internal Image menuConver;
		internal Image newMainStpBG;
		/// <summary>
		/// Guards InitializeComponent so that a second call does nothing.
		/// </summary>
		private bool _contentLoaded;
		#endregion



		/// <summary>
		/// Each call builds a new floating window and replaces the old reference. The flag must be
		/// set before SetETaxButtonsPosition runs, because that method places the window only while
		/// the flag is true.
		/// </summary>
		public void ShowETaxButtons(string buttoninfos, string selectedBtnTile)
		{
			_isShowETaxButtons = true;
			_eTaxButtonsFloatingWindow = new ETaxButtonsFloatingWindow(buttoninfos, selectedBtnTile);
			SetETaxButtonsPosition();
			SetETaxButtonsVisible();
			RunHideJs();
			if (_eRevPlugin is PluginEntry)
			{
				PluginEntry temp = _eRevPlugin as PluginEntry;
				temp.MainUI.browser.browser.AddressChanged += Browser_AddressChanged;
				temp.MainUI.browser.browser.FrameLoadEnd += Browser_FrameLoadEnd;
			}

		}

		public void CloseETaxButtons()
		{
			_isShowETaxButtons = false;
			SetETaxButtonsUnvisible();
		}

		private void SetETaxButtonsPosition()
		{
			if (_isShowETaxButtons && _eTaxButtonsFloatingWindow != null)
			{
				// Lines up the right edges of the two windows. For example, Left 100, Width 1200
				// and a floating width of 300 give a Left of 1000. The offset of 56 matches the
				// height of the top bar row.
				_eTaxButtonsFloatingWindow.Left = this.Left + this.Width - _eTaxButtonsFloatingWindow.Width;
				_eTaxButtonsFloatingWindow.Top = this.Top + 56;
				// As an owned window it stays above the main window and minimizes along with it.
				_eTaxButtonsFloatingWindow.Owner = this;
			}
		}

		private void SetETaxButtonsUnvisible()
		{
			if (_eTaxButtonsFloatingWindow != null)
			{
				// Hidden keeps the instance alive, so SetETaxButtonsVisible can show it again.
				_eTaxButtonsFloatingWindow.Visibility = System.Windows.Visibility.Hidden;
			}
		}

		private void SetETaxButtonsVisible()
		{
			if (_eTaxButtonsFloatingWindow != null)
			{
				_eTaxButtonsFloatingWindow.Visibility = System.Windows.Visibility.Visible;
			}
		}

		public void ReloadETaxUrl(string url)
		{
			if (_eRevPlugin != null)
			{
				// Calls the plugin's LoadUrl(string) through reflection. Nothing happens while no
				// plugin is set.
				Framework.ReflectionService.ReflectInvokeMethod(_eRevPlugin, "LoadUrl", new Type[] { typeof(string) }, new object[] { url });
			}
		}

		/// <summary>
		/// Is bracketed by BeginInit/EndInit. It fills the root grid with the guide overlay, a main
		/// grid (a 56-pixel top bar, a star-sized center and an auto-height status bar), and the
		/// startup cover images added last. Two full-height containers span all three rows. The
		/// full-region container is registered under two names, and the right overlay under two
		/// more.
		/// </summary>
		public void InitializeComponent()
		{
			if (_contentLoaded)
			{
				return;
			}
			_contentLoaded = true;
			this.BeginInit();

			ZXTEMainWindow = this;
			ZXTEMainWindow.MouseLeftButtonDown += new MouseButtonEventHandler(Window_MouseLeftButtonDown);
			ZXTEMainWindow.Closing += new CancelEventHandler(Window_Closing);
			ZXTEMainWindow.Closed += new EventHandler(Close);
			ZXTEMainWindow.Loaded += new RoutedEventHandler(MWindow_Loaded);
			ZXTEMainWindow.MouseMove += new MouseEventHandler(MWindow_MouseMove);
			ZXTEMainWindow.SizeChanged += new SizeChangedEventHandler(MWindow_SizeChanged);
			ZXTEMainWindow.LocationChanged += new EventHandler(MWindow_LocationChanged);
			ZXTEMainWindow.Initialized += new EventHandler(ZXTEMainWindow_Initialized);

			Grid rootGrid = new Grid();
			this.Content = rootGrid;

			bd2 = new Border();
			rootGrid.Children.Add(bd2);

			// 新手引导
			gdGuide = new Grid();
			gdGuide.Visibility = System.Windows.Visibility.Collapsed;
			Panel.SetZIndex(gdGuide, 1);
			imgGuide = new Image();
			gdGuide.Children.Add(imgGuide);
			tbGuideSkip = new TextBlock();
			tbGuideSkip.HorizontalAlignment = HorizontalAlignment.Right;
			tbGuideSkip.VerticalAlignment = VerticalAlignment.Top;
			tbGuideSkip.Cursor = Cursors.Hand;
			tbGuideSkip.MouseLeftButtonDown += new MouseButtonEventHandler(GuideSkip_MouseLeftButtonUp);
			gdGuide.Children.Add(tbGuideSkip);
			imgIKnow = new Image();
			imgIKnow.HorizontalAlignment = HorizontalAlignment.Center;
			imgIKnow.VerticalAlignment = VerticalAlignment.Bottom;
			imgIKnow.Cursor = Cursors.Hand;
			imgIKnow.MouseLeftButtonDown += new MouseButtonEventHandler(GuideNext_MouseLeftButtonUp);
			gdGuide.Children.Add(imgIKnow);
			imgGuideShowNext = new Image();
			imgGuideShowNext.HorizontalAlignment = HorizontalAlignment.Center;
			imgGuideShowNext.VerticalAlignment = VerticalAlignment.Bottom;
			imgGuideShowNext.Cursor = Cursors.Hand;
			imgGuideShowNext.MouseLeftButtonDown += new MouseButtonEventHandler(GuideShowNext_MouseLeftButtonDown);
			gdGuide.Children.Add(imgGuideShowNext);
			rootGrid.Children.Add(gdGuide);

			// 主界面
			gdMain = new Grid();
			gdMain.RowDefinitions.Add(new RowDefinition { Height = new GridLength(56) });
			gdMain.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
			gdMain.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			rootGrid.Children.Add(gdMain);

			gridTop = new Grid();
			Grid.SetRow(gridTop, 0);
			gridTop.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			col_btnLeft = new ColumnDefinition { Width = GridLength.Auto };
			gridTop.ColumnDefinitions.Add(col_btnLeft);
			navWidthCol = new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) };
			gridTop.ColumnDefinitions.Add(navWidthCol);
			col_btnRight = new ColumnDefinition { Width = GridLength.Auto };
			gridTop.ColumnDefinitions.Add(col_btnRight);
			col_topRight = new ColumnDefinition { Width = GridLength.Auto };
			gridTop.ColumnDefinitions.Add(col_topRight);
			gdMain.Children.Add(gridTop);

			logoImage = new Image();
			Grid.SetColumn(logoImage, 0);
			gridTop.Children.Add(logoImage);

			btnleft = new Image();
			Grid.SetColumn(btnleft, 1);
			btnleft.Cursor = Cursors.Hand;
			btnleft.MouseLeftButtonDown += new MouseButtonEventHandler(btnleft_MouseLeftButtonDown);
			gridTop.Children.Add(btnleft);

			tabtopPanl = new TabControl();
			Grid.SetColumn(tabtopPanl, 2);
			tabtopPanl.AddHandler(ScrollViewer.ScrollChangedEvent, new ScrollChangedEventHandler(ScrollViewer_ScrollChanged));
			tabtopPanl.SelectionChanged += new SelectionChangedEventHandler(tabtopPanl_SelectionChanged);
			gridTop.Children.Add(tabtopPanl);

			btnright = new Image();
			Grid.SetColumn(btnright, 3);
			btnright.Cursor = Cursors.Hand;
			btnright.MouseLeftButtonDown += new MouseButtonEventHandler(btnright_MouseLeftButtonDown);
			gridTop.Children.Add(btnright);

			rightTopGrid = new Grid();
			Grid.SetColumn(rightTopGrid, 4);
			gridTop.Children.Add(rightTopGrid);
			StackPanel rightTopPanel = new StackPanel { Orientation = Orientation.Horizontal };
			rightTopGrid.Children.Add(rightTopPanel);

			// 未登录
			loginGrid = new Grid();
			StackPanel loginPanel = new StackPanel { Orientation = Orientation.Horizontal };
			btnLogin = new Button();
			btnLogin.Click += new RoutedEventHandler(btnLogin_Click);
			loginPanel.Children.Add(btnLogin);
			btnReg = new Button();
			btnReg.Click += new RoutedEventHandler(btnReg_Click);
			loginPanel.Children.Add(btnReg);
			loginGrid.Children.Add(loginPanel);
			rightTopPanel.Children.Add(loginGrid);

			// 已登录
			loginedGrid = new Grid();
			StackPanel loginedPanel = new StackPanel { Orientation = Orientation.Horizontal };
			userAvatar = new Image();
			loginedPanel.Children.Add(userAvatar);
			nsrmc = new TextBlock();
			nsrmc.VerticalAlignment = VerticalAlignment.Center;
			nsrmc.MouseEnter += new MouseEventHandler(LoginedGrid_MouseEnter);
			nsrmc.MouseLeave += new MouseEventHandler(LoginedGrid_MouseLeave);
			loginedPanel.Children.Add(nsrmc);
			nsrDropDownButton = new Button();
			nsrDropDownButton.MouseLeftButtonDown += new MouseButtonEventHandler(NsrDropDownButton_MouseLeftButtonDown);
			loginedPanel.Children.Add(nsrDropDownButton);
			loginedGrid.Children.Add(loginedPanel);
			rightTopPanel.Children.Add(loginedGrid);

			// 系统菜单
			Menu mainMenu = new Menu();
			mainMenu.VerticalAlignment = VerticalAlignment.Center;
			mitems = new MenuItem();
			miSysSet = new MenuItem();
			miSysSet.Click += new RoutedEventHandler(MenuItem_Click);
			mitems.Items.Add(miSysSet);
			ProxySet = new MenuItem();
			ProxySet.Click += new RoutedEventHandler(ProxySet_Click);
			mitems.Items.Add(ProxySet);
			Operational = new MenuItem();
			Operational.Click += new RoutedEventHandler(Operational_Click);
			mitems.Items.Add(Operational);
			mHelptaxSet = new MenuItem();
			mHelptaxSet.Click += new RoutedEventHandler(mHelptaxSet_Click);
			mitems.Items.Add(mHelptaxSet);
			mabort = new MenuItem();
			mabort.Click += new RoutedEventHandler(mabort_Click);
			mitems.Items.Add(mabort);
			mExt = new MenuItem();
			mExt.Click += new RoutedEventHandler(mExt_Click);
			mitems.Items.Add(mExt);
			mainMenu.Items.Add(mitems);
			rightTopPanel.Children.Add(mainMenu);

			min = new Button();
			min.Click += new RoutedEventHandler(min_Click);
			rightTopPanel.Children.Add(min);
			max = new Button();
			max.Click += new RoutedEventHandler(max_Click);
			maxOrRestoreImage = new Image();
			max.Content = maxOrRestoreImage;
			rightTopPanel.Children.Add(max);
			x = new Button();
			x.Click += new RoutedEventHandler(x_Click);
			rightTopPanel.Children.Add(x);

			// 中间区域
			gridCenter = new Grid();
			Grid.SetRow(gridCenter, 1);
			gdMain.Children.Add(gridCenter);
			gdcenter = new Grid();
			gdcenter.Visibility = System.Windows.Visibility.Hidden;
			gridCenter.Children.Add(gdcenter);
			dpcenter = new Grid();
			gridCenter.Children.Add(dpcenter);
			pluginMainUIPanel = new Grid();
			dpcenter.Children.Add(pluginMainUIPanel);
			noInternetLabel = new TextBlock();
			noInternetLabel.HorizontalAlignment = HorizontalAlignment.Center;
			noInternetLabel.VerticalAlignment = VerticalAlignment.Center;
			noInternetLabel.Visibility = System.Windows.Visibility.Collapsed;
			dpcenter.Children.Add(noInternetLabel);

			gridFullRegionContainer = new Grid();
			Grid.SetRow(gridFullRegionContainer, 0);
			Grid.SetRowSpan(gridFullRegionContainer, 3);
			gdMain.Children.Add(gridFullRegionContainer);
			// 插件区之上的覆盖层：016 的常见问题查询页开在这里，关闭时收起，下面的页面仍在
			grdRightUIContainer = new Grid();
			Grid.SetRow(grdRightUIContainer, 0);
			Grid.SetRowSpan(grdRightUIContainer, 3);
			grdRightUIContainer.Visibility = System.Windows.Visibility.Collapsed;
			gdMain.Children.Add(grdRightUIContainer);
			// 插件按名称查找的容器（FindName）：整区容器，覆盖层
			NameScope.SetNameScope(this, new NameScope());
			foreach (string containerName in new string[] { "Grid_PluginContainer", "frameMain" })
			{
				this.RegisterName(containerName, gridFullRegionContainer);
			}
			this.RegisterName("grdRightUIContainer", grdRightUIContainer);
			this.RegisterName("MainContent", grdRightUIContainer);

			// 底部状态栏
			Grid bottomGrid = new Grid();
			Grid.SetRow(bottomGrid, 2);
			gdMain.Children.Add(bottomGrid);
			lblcopyrght = new TextBlock();
			lblcopyrght.HorizontalAlignment = HorizontalAlignment.Left;
			bottomGrid.Children.Add(lblcopyrght);
			StackPanel statePanel = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
			taxState = new TextBlock();
			statePanel.Children.Add(taxState);
			startServer = new TextBlock();
			startServer.Cursor = Cursors.Hand;
			startServer.MouseLeftButtonDown += new MouseButtonEventHandler(startServer_MouseLeftButtonDown);
			statePanel.Children.Add(startServer);
			bottomGrid.Children.Add(statePanel);

			// 启动遮罩
			stpBG = new Image();
			rootGrid.Children.Add(stpBG);
			logoConver = new Image();
			rootGrid.Children.Add(logoConver);
			navConver = new Image();
			rootGrid.Children.Add(navConver);
			loginConver = new Image();
			rootGrid.Children.Add(loginConver);
			menuConver = new Image();
			rootGrid.Children.Add(menuConver);
			newMainStpBG = new Image();
			rootGrid.Children.Add(newMainStpBG);

			this.EndInit();
		}


        private delegate bool floatingButtonDelegate();

	}
}
