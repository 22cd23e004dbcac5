namespace DALMEVIA.VALMENO.Plugin
{
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;
	using System.Windows.Media;
	using System.Windows.Media.Imaging;
	
	
	/// <summary>
	/// PluginMainUI
	/// </summary>
	public class PluginMainUI : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector
	{
		
		private MessageCenter _messageCenter;

		internal System.Windows.Controls.TabControl tab;

		internal System.Windows.Controls.TabItem itemPersonInformation;

		internal System.Windows.Controls.TabControl tbPersonInformation;

		internal System.Windows.Controls.Grid gdPersonInformation;

		internal System.Windows.Controls.Grid gdMPwd;

		internal System.Windows.Controls.TabItem itemEnterprise;

		internal System.Windows.Controls.Grid dgEnterprise;

		internal System.Windows.Controls.TabItem itemEnterpriseList;

		internal System.Windows.Controls.Grid dgEnterpriseList;

		internal System.Windows.Controls.TabItem itemAssociationlist;

		internal System.Windows.Controls.Grid dgAssociationlist;
		
		internal System.Windows.Controls.TabItem itemMessageCenter;
		
		internal System.Windows.Controls.Grid dgMessageCenter;
		
		internal System.Windows.Controls.TabItem itemIntegralQuery;
		
		internal System.Windows.Controls.Grid dgIntegralQuery;
		
		private bool _contentLoaded;
		
		private bool isFromLogin = true;
		
		public PluginMainUI()
		{
			this.InitializeComponent();
		}
		
		private void tbPersonInformation_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			if ((e.Source is System.Windows.Controls.TabControl) && (DALMEVIA.VALMENO.BLL.Model.UserAndSoftInfo.loginReturnInfo.isIndividualUser))
			{
				e.Handled = true;
				System.Windows.Controls.TabItem item = ((System.Windows.Controls.TabItem)(this.tbPersonInformation.SelectedItem));
				if (item.Header.Equals("个人信息"))
				{
					this.gdPersonInformation.Children.Clear();
					DALMEVIA.VALMENO.Plugin.PersonInformation personInfo = new DALMEVIA.VALMENO.Plugin.PersonInformation();
					this.gdPersonInformation.Children.Add(personInfo);
				}
				else if (item.Header.Equals("修改密码"))
				{
					this.gdMPwd.Children.Clear();
					DALMEVIA.VALMENO.Plugin.ModifyPassword mPassword = new DALMEVIA.VALMENO.Plugin.ModifyPassword();
					this.gdMPwd.Children.Add(mPassword);
				}
			}
		}
		
		private void TabItem_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			if (((e == null) || (e.Source is System.Windows.Controls.TabItem)))
			{
				System.Windows.Controls.TabItem item = ((System.Windows.Controls.TabItem)(sender));
				if (item.Header.Equals("个人信息"))
				{
					if (DALMEVIA.VALMENO.BLL.Model.UserAndSoftInfo.loginReturnInfo.isIndividualUser)
					{
						this.tbPersonInformation.SelectedIndex = 0;
					}
				}
				else if (item.Header.Equals("企业信息"))
				{
					this.dgEnterprise.Children.Clear();
					DALMEVIA.VALMENO.Plugin.EnterpriseDetails enterpriseDetails = new DALMEVIA.VALMENO.Plugin.EnterpriseDetails(DALMEVIA.VALMENO.BLL.Model.UserAndSoftInfo.loginReturnInfo.TAXPAYERID, DALMEVIA.VALMENO.BLL.Model.UserAndSoftInfo.loginReturnInfo.ORGID);
					this.dgEnterprise.Children.Add(enterpriseDetails);
				}
				else if (item.Header.Equals("企业列表"))
				{
					this.dgEnterpriseList.Children.Clear();
					DALMEVIA.VALMENO.Plugin.EnterpriseList enterpriseList = new DALMEVIA.VALMENO.Plugin.EnterpriseList(this, this.dgEnterpriseList);
					this.dgEnterpriseList.Children.Add(enterpriseList);
				}
				else if (item.Header.Equals("关联列表"))
				{
					this.dgAssociationlist.Children.Clear();
					DALMEVIA.VALMENO.Plugin.AssociatedInformation associatedInformation = new DALMEVIA.VALMENO.Plugin.AssociatedInformation(this, this.dgAssociationlist, DALMEVIA.VALMENO.BLL.Model.UserAndSoftInfo.loginReturnInfo.TAXPAYERID, DALMEVIA.VALMENO.BLL.Model.UserAndSoftInfo.loginReturnInfo.ORGID, this.tab);
					this.dgAssociationlist.Children.Add(associatedInformation);
				}
				else if (item.Header.Equals("消息中心"))
				{
					this.dgMessageCenter.Children.Clear();
					if (this._messageCenter == null)
					{
						this._messageCenter = new MessageCenter();
					}
					this.dgMessageCenter.Children.Add(this._messageCenter);
				}
				else if (item.Header.Equals("积分查询"))
				{
					this.dgIntegralQuery.Visibility = System.Windows.Visibility.Hidden;
					this.dgIntegralQuery.Children.Clear();
					DALMEVIA.VALMENO.Plugin.IntegralQuery integralQuery=new DALMEVIA.VALMENO.Plugin.IntegralQuery(0);
					this.dgIntegralQuery.Children.Add(integralQuery);
				}
				else if (item.Header.Equals("经验值查询"))
				{
					this.dgIntegralQuery.Visibility = System.Windows.Visibility.Hidden;
					this.dgIntegralQuery.Children.Clear();
					DALMEVIA.VALMENO.Plugin.IntegralQuery integralQuery = new DALMEVIA.VALMENO.Plugin.IntegralQuery(1);
					this.dgIntegralQuery.Children.Add(integralQuery);
				}
			}
		}
		
		private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
		{
			if(this.isFromLogin)
			{
				this.Refresh(0);
			}
		}
		public void UpdatePanel()
		{
			this.Refresh(0);
		}
		/// <summary>
		/// 此方法用于多插件消息中心互相跳转
		/// </summary>
		public void JumpToMessageCenter()
		{
			DALMEVIA.VALMENO.Framework.GlobalManager.instance.SwitchtabPluginParam = "消息中心";
		}
		private void tab_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			System.Windows.Controls.TabItem item = ((System.Windows.Controls.TabItem)(this.tab.SelectedItem));
			if((object)item != null)
			{
				if (item.Header.Equals("个人信息"))
				{
					this.itemPersonInformation.Background = new ImageBrush(new BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/UserCernerImg/user_information_slected.png", UriKind.Absolute)));
					this.itemEnterprise.Background = new ImageBrush(new BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/UserCernerImg/user_company_normal.png", UriKind.Absolute)));
					this.itemEnterpriseList.Background = new ImageBrush(new BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/UserCernerImg/user_list_normal.png", UriKind.Absolute)));
					this.itemAssociationlist.Background = new ImageBrush(new BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/UserCernerImg/user_list_normal.png", UriKind.Absolute)));
					this.itemIntegralQuery.Background = new ImageBrush(new BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/UserCernerImg/user_list_normal.png", UriKind.Absolute)));
					this.itemMessageCenter.Background = new ImageBrush(new BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/UserCernerImg/user_notification_normal.png", UriKind.Absolute)));
				}
				else if (item.Header.Equals("企业信息"))
				{
					this.itemEnterprise.Background = new ImageBrush(new BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/UserCernerImg/user_company_slected.png", UriKind.Absolute)));
					this.itemEnterpriseList.Background = new ImageBrush(new BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/UserCernerImg/user_list_normal.png", UriKind.Absolute)));
					this.itemAssociationlist.Background = new ImageBrush(new BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/UserCernerImg/user_list_normal.png", UriKind.Absolute)));
					this.itemPersonInformation.Background = new ImageBrush(new BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/UserCernerImg/user_information_normal.png", UriKind.Absolute)));
					this.itemIntegralQuery.Background = new ImageBrush(new BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/UserCernerImg/user_list_normal.png", UriKind.Absolute)));
					this.itemMessageCenter.Background = new ImageBrush(new BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/UserCernerImg/user_notification_normal.png", UriKind.Absolute)));
				}
				else if (item.Header.Equals("企业列表"))
				{
					this.itemEnterpriseList.Background = new ImageBrush(new BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/UserCernerImg/user_list_slected.png", UriKind.Absolute)));
					this.itemAssociationlist.Background = new ImageBrush(new BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/UserCernerImg/user_list_normal.png", UriKind.Absolute)));
					this.itemPersonInformation.Background = new ImageBrush(new BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/UserCernerImg/user_information_normal.png", UriKind.Absolute)));
					this.itemEnterprise.Background = new ImageBrush(new BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/UserCernerImg/user_company_normal.png", UriKind.Absolute)));
					this.itemIntegralQuery.Background = new ImageBrush(new BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/UserCernerImg/user_list_normal.png", UriKind.Absolute)));
					this.itemMessageCenter.Background = new ImageBrush(new BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/UserCernerImg/user_notification_normal.png", UriKind.Absolute)));
				}
				else if (item.Header.Equals("关联列表"))
				{
					this.itemEnterpriseList.Background = new ImageBrush(new BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/UserCernerImg/user_list_normal.png", UriKind.Absolute)));
					this.itemAssociationlist.Background = new ImageBrush(new BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/UserCernerImg/user_list_slected.png", UriKind.Absolute)));
					this.itemPersonInformation.Background = new ImageBrush(new BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/UserCernerImg/user_information_normal.png", UriKind.Absolute)));
					this.itemEnterprise.Background = new ImageBrush(new BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/UserCernerImg/user_company_normal.png", UriKind.Absolute)));
					this.itemIntegralQuery.Background = new ImageBrush(new BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/UserCernerImg/user_list_normal.png", UriKind.Absolute)));
					this.itemMessageCenter.Background = new ImageBrush(new BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/UserCernerImg/user_notification_normal.png", UriKind.Absolute)));
				}
				else if (item.Header.Equals("消息中心"))
				{
					this.itemMessageCenter.Background = new ImageBrush(new BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/UserCernerImg/user_notification_slected.png", UriKind.Absolute)));
					this.itemEnterpriseList.Background = new ImageBrush(new BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/UserCernerImg/user_list_normal.png", UriKind.Absolute)));
					this.itemAssociationlist.Background = new ImageBrush(new BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/UserCernerImg/user_list_normal.png", UriKind.Absolute)));
					this.itemPersonInformation.Background = new ImageBrush(new BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/UserCernerImg/user_information_normal.png", UriKind.Absolute)));
					this.itemEnterprise.Background = new ImageBrush(new BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/UserCernerImg/user_company_normal.png", UriKind.Absolute)));
					this.itemIntegralQuery.Background = new ImageBrush(new BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/UserCernerImg/user_list_normal.png", UriKind.Absolute)));
				}
				else if (item.Header.Equals("积分查询"))
				{
					this.itemEnterpriseList.Background = new ImageBrush(new BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/UserCernerImg/user_list_normal.png", UriKind.Absolute)));
					this.itemAssociationlist.Background = new ImageBrush(new BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/UserCernerImg/user_list_normal.png", UriKind.Absolute)));
					this.itemPersonInformation.Background = new ImageBrush(new BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/UserCernerImg/user_information_normal.png", UriKind.Absolute)));
					this.itemEnterprise.Background = new ImageBrush(new BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/UserCernerImg/user_company_normal.png", UriKind.Absolute)));
					this.itemIntegralQuery.Background = new ImageBrush(new BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/UserCernerImg/user_list_slected.png", UriKind.Absolute)));
					this.itemMessageCenter.Background = new ImageBrush(new BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/UserCernerImg/user_notification_normal.png", UriKind.Absolute)));
				}
				else if(item.Header.Equals("经验值查询"))
				{
					this.itemEnterpriseList.Background = new ImageBrush(new BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/UserCernerImg/user_list_normal.png", UriKind.Absolute)));
					this.itemAssociationlist.Background = new ImageBrush(new BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/UserCernerImg/user_list_normal.png", UriKind.Absolute)));
					this.itemPersonInformation.Background = new ImageBrush(new BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/UserCernerImg/user_information_normal.png", UriKind.Absolute)));
					this.itemEnterprise.Background = new ImageBrush(new BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/UserCernerImg/user_company_normal.png", UriKind.Absolute)));
					this.itemIntegralQuery.Background = new ImageBrush(new BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/UserCernerImg/user_list_slected.png", UriKind.Absolute)));
					this.itemMessageCenter.Background = new ImageBrush(new BitmapImage(new Uri("pack://siteoforigin:,,,/Resource/UserCernerImg/user_notification_normal.png", UriKind.Absolute)));
				}
			}
		}
		public void Refresh(int index)
		{
			if (this.isFromLogin)
			{
				this.isFromLogin = false;
			}
			this.tab.Items.Clear();
			if (DALMEVIA.VALMENO.BLL.Model.UserAndSoftInfo.loginReturnInfo.isIndividualUser)
			{
				this.tab.Items.Add(this.itemPersonInformation);
				if (!string.IsNullOrEmpty(DALMEVIA.VALMENO.BLL.Model.UserAndSoftInfo.taxpayer_No))
				{
					this.tab.Items.Add(this.itemEnterprise);
				}
				this.tab.Items.Add(this.itemEnterpriseList);
				this.tab.Items.Add(this.itemMessageCenter);
                this.itemMessageCenter.Width = this.tab.Width;
                this.itemIntegralQuery.Header = "积分查询";
				this.tab.Items.Add(this.itemIntegralQuery);
			}
			else
			{
				this.tab.Items.Add(this.itemEnterprise);
				this.tab.Items.Add(this.itemAssociationlist);
				this.tab.Items.Add(this.itemMessageCenter);
                this.itemMessageCenter.Width = this.tab.Width;
                this.itemIntegralQuery.Header = "经验值查询";
				this.tab.Items.Add(this.itemIntegralQuery);
            }
			if (string.IsNullOrEmpty(DALMEVIA.VALMENO.BLL.Model.UserAndSoftInfo.taxpayer_No))
			{
				this.tab.SelectedIndex = 0;
			}
			else
			{
				this.tab.SelectedIndex = index;
			}
			#region 判断插件之间跳转的参数
            if (!string.IsNullOrEmpty(DALMEVIA.VALMENO.Framework.GlobalManager.instance.SwitchtabPluginParam))
            {
                if (this.tab.Items.Count > 0)
                {
                    for (int i = 0; i < this.tab.Items.Count; i++)
                    {
                        System.Windows.Controls.TabItem item = ((System.Windows.Controls.TabItem)(this.tab.Items[i]));
                        if (item.Header.Equals(DALMEVIA.VALMENO.Framework.GlobalManager.instance.SwitchtabPluginParam))
                        {
                            if (item.Header.ToString() == "消息中心")
                            {
                                if (this._messageCenter == null)
                                {
                                    this._messageCenter = new MessageCenter();
                                }
                                this._messageCenter.refresh();
                            }
                            this.tab.SelectedItem = item;
                            index = this.tab.SelectedIndex;
                            DALMEVIA.VALMENO.Framework.GlobalManager.instance.SwitchtabPluginParam = "";
                            break;
                        }
                    }
                }
            }
			#endregion
			this.TabItem_PreviewMouseLeftButtonDown(this.tab.SelectedItem, null);
		}		
		
		[System.Diagnostics.DebuggerNonUserCode()]
		[System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
		public void InitializeComponent()
		{
			if (_contentLoaded)
			{
				return;
			}
			_contentLoaded = true;
			System.Uri resourceLocater = new System.Uri("/DALMEVIA.VALMENO.Plugin.UserCenter;component/pluginmainui.xaml", System.UriKind.Relative);
			System.Windows.Application.LoadComponent(this, resourceLocater);
		}
		
		[System.Diagnostics.DebuggerNonUserCode()]
		[System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
		void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
		{
			switch (connectionId)
			{
			case 1:
				((DALMEVIA.VALMENO.Plugin.PluginMainUI)(target)).Loaded += new System.Windows.RoutedEventHandler(this.UserControl_Loaded);
				return;
			case 2:
				this.tab = ((System.Windows.Controls.TabControl)(target));
				this.tab.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.tab_SelectionChanged);
				return;
			case 3:
				this.itemPersonInformation = ((System.Windows.Controls.TabItem)(target));
				this.itemPersonInformation.PreviewMouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.TabItem_PreviewMouseLeftButtonDown);
				return;
			case 4:
				this.tbPersonInformation = ((System.Windows.Controls.TabControl)(target));
				this.tbPersonInformation.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.tbPersonInformation_SelectionChanged);
				return;
			case 5:
				this.gdPersonInformation = ((System.Windows.Controls.Grid)(target));
				return;
			case 6:
				this.gdMPwd = ((System.Windows.Controls.Grid)(target));
				return;
			case 7:
				this.itemEnterprise = ((System.Windows.Controls.TabItem)(target));
				this.itemEnterprise.PreviewMouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.TabItem_PreviewMouseLeftButtonDown);
				return;
			case 8:
				this.dgEnterprise = ((System.Windows.Controls.Grid)(target));
				return;
			case 9:
				this.itemEnterpriseList = ((System.Windows.Controls.TabItem)(target));
				this.itemEnterpriseList.PreviewMouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.TabItem_PreviewMouseLeftButtonDown);
				return;
			case 10:
				this.dgEnterpriseList = ((System.Windows.Controls.Grid)(target));
				return;
			case 11:
				this.itemAssociationlist = ((System.Windows.Controls.TabItem)(target));
				this.itemAssociationlist.PreviewMouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.TabItem_PreviewMouseLeftButtonDown);
				return;
			case 12:
				this.dgAssociationlist = ((System.Windows.Controls.Grid)(target));
				return;
			case 13:
				this.itemMessageCenter = ((System.Windows.Controls.TabItem)(target));
				this.itemMessageCenter.PreviewMouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.TabItem_PreviewMouseLeftButtonDown);
				return;
			case 14:
				this.dgMessageCenter = ((System.Windows.Controls.Grid)(target));
				return;
			case 15:
				this.itemIntegralQuery = ((System.Windows.Controls.TabItem)(target));
				this.itemIntegralQuery.PreviewMouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.TabItem_PreviewMouseLeftButtonDown);
				return;
			case 16:
				this.dgIntegralQuery = ((System.Windows.Controls.Grid)(target));
				return;
			}
			this._contentLoaded = true;
		}
	}
}

namespace DALMEVIA.VALMENO.Plugin.Properties
{
	/// <summary>
	///这是个类型化的资源类用于各种查找本地化字符串等 .
	/// </summary>
	// 此类由 StronglyTypedResourceBuilder 类通过类似于 ResGen 或 Visual Studio 的工具自动生成。
	// 若要添加或删除成员，请编辑 .ResX 文件，然后重新运行 ResGen
	// (以 /str 作为命令选项)，或重新生成 VS 项目。
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
	[global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
	internal class Resources
	{

		private static global::System.Resources.ResourceManager resourceMan;

		private static global::System.Globalization.CultureInfo resourceCulture;

		[global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		internal Resources()
		{
		}

		/// <summary>
		///返回此类使用的常规缓存的资源管理器实例。
		/// </summary>
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static global::System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if (object.ReferenceEquals(resourceMan, null))
				{
					global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("DALMEVIA.VALMENO.Plugin.Properties.Resources", typeof(Resources).Assembly);
					resourceMan = temp;
				}
				return resourceMan;
			}
		}

		/// <summary>
		///使用此强类型资源类，为所有资源查找
		///重写当前线程的 CurrentUICulture 属性
		/// </summary>
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static global::System.Globalization.CultureInfo Culture
		{
			get
			{
				return resourceCulture;
			}
			set
			{
				resourceCulture = value;
			}
		}
	}
}

namespace DALMEVIA.VALMENO.Plugin.Properties
{
    /// <summary>
    /// Settings 
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "12.0.0.0")]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }
    }
}
