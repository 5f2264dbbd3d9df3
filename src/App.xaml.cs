/*
 * Starts the app: it hooks the global exception handler, builds the phone frame, and on first run
 * creates the local database in isolated storage with three default accounts and twelve default
 * categories. After that, one shared TransactionViewModel is built over the same connection string
 * and filled from the database. The view model lives in a static field, so every page reaches the
 * same instance through App.ViewModel. Frame setup happens in two steps:
 * InitializePhoneApplication creates the frame and subscribes its handlers, and the first
 * Navigated event makes that frame the root visual and then unsubscribes itself. On activation,
 * data is reloaded only when the view model says it is not loaded.
 */
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Diagnostics;
using System.Resources;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Navigation;
using System.Data.Linq;
using ZhangZhongZhangBu.Model;
using ZhangZhongZhangBu.ViewModel;


namespace ZhangZhongZhangBu
{
    public partial class App : Application
    {
        public int reloadDb { get; set; }

        private bool phoneApplicationInitialized = false;

        /// <summary>
        /// Assigned once in the constructor, after seeding, and read through ViewModel; pages that
        /// read App.ViewModel rely on the constructor having finished.
        /// </summary>
        private static TransactionViewModel viewModel = null;

      
        /// <summary>
        /// 获取 ViewModel To Main Interface。
        /// </summary>
        public static TransactionViewModel ViewModel
        {
            get
            {
                return viewModel;
            }
        }

        /// <summary>
        /// 提供对电话应用程序的根框架的轻松访问。
        /// </summary>
        /// <returns>电话应用程序的根框架。</returns>
        public PhoneApplicationFrame RootFrame { get; private set; }

        /// <summary>
        /// 构造 Application 对象。
        /// </summary>
        public App()
        {
            // 未捕获的异常全局处理程序
            UnhandledException += Application_UnhandledException;

            // 标准 Silverlight 初始化
            InitializeComponent();

            // 特定于电话的初始化
            InitializePhoneApplication();

            // 显示图形分析信息，同时调试。
            if (Debugger.IsAttached)
            {
                Application.Current.Host.Settings.EnableFrameRateCounter = true;

                // Keeps the screen from locking while the user is idle, but only when a debugger
                // is attached.
                PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
            }

            // 使用指定的连接字符串创建新的 TransactionDataContext 对象
            string conn = "Data Source=isostore:/ZhangZhongZhangBu.sdf";
            // The context is disposed right after seeding, and the view model opens its own
            // context from the same connection string, so schema creation and default rows must be
            // committed before the view model is built.
            using (TransactionDataContext db = new TransactionDataContext(conn))
            {
                // Seeding runs only when the database file does not exist, so an existing database
                // and any edits to its accounts and categories are left untouched.
                if (db.DatabaseExists() == false)
                {
                    // 创建数据库
                    db.CreateDatabase();
                    // 创建默认账户
                    TransactionAccount account = new TransactionAccount()
                    {
                        Name = "现金",
                        Notes = "长按可编辑该账户",
                    };
                    // InsertOnSubmit only queues the row; nothing reaches the database until
                    // SubmitChanges below, which writes all three accounts and twelve categories
                    // in one call.
                    db.Accounts.InsertOnSubmit(account);
                    account = new TransactionAccount()
                    {
                        Name = "借记卡",
                        Notes = "长按可编辑该账户",
                    };
                    db.Accounts.InsertOnSubmit(account);
                    account = new TransactionAccount()
                    {
                        Name = "信用卡",
                        Notes = "长按可编辑该账户",
                    };
                    db.Accounts.InsertOnSubmit(account);

                    // 创建默认账目细类
                    TransactionCategory category = new TransactionCategory()
                     {
                         Name = "食物",
                     };
                    db.Categories.InsertOnSubmit(category);
                    category = new TransactionCategory()
                    {
                        Name = "衣服",
                    };
                    db.Categories.InsertOnSubmit(category);
                    category = new TransactionCategory()
                    {
                        Name = "交通",
                    };
                    db.Categories.InsertOnSubmit(category);
                    category = new TransactionCategory()
                    {
                        Name = "娱乐",
                    };
                    db.Categories.InsertOnSubmit(category);
                    category = new TransactionCategory()
                    {
                        Name = "通讯",
                    };
                    db.Categories.InsertOnSubmit(category);
                    category = new TransactionCategory()
                    {
                        Name = "理财",
                    };
                    db.Categories.InsertOnSubmit(category);
                    category = new TransactionCategory()
                    {
                        Name = "教育",
                    };
                    db.Categories.InsertOnSubmit(category);
                    category = new TransactionCategory()
                    {
                        Name = "礼品",
                    };
                    db.Categories.InsertOnSubmit(category);
                    category = new TransactionCategory()
                    {
                        Name = "居家",
                    };
                    db.Categories.InsertOnSubmit(category);
                    category = new TransactionCategory()
                    {
                        Name = "医疗",
                    };
                    db.Categories.InsertOnSubmit(category);
                    category = new TransactionCategory()
                    {
                        Name = "收入",
                    };
                    db.Categories.InsertOnSubmit(category);
                    category = new TransactionCategory()
                    {
                        Name = "其他",
                    };
                    db.Categories.InsertOnSubmit(category);

                    // 将新记录提交到数据库
                    db.SubmitChanges();
                }
            }


            // Built after the using block so it sees the seeded rows; LoadCollectionsFromDatabase
            // fills the collections that the pages bind to.
            viewModel = new TransactionViewModel(conn);
            viewModel.LoadCollectionsFromDatabase();

        }

        // 在启动应用程序(例如通过用户的“开始”菜单)时执行的代码
        // 此代码在重新激活应用程序时不执行
        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
        }

        // 在激活应用程序(置于前台)时执行的代码
        // 此代码在首次启动应用程序时不执行
        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
            // 确保数据已加载
            if (viewModel.IsDataLoaded == false)
            {
                // Handles a return from the background while the view model's data is not yet
                // loaded; when IsDataLoaded is already true, nothing is reloaded.
                viewModel.LoadData();
            }

        }

        // 在停用应用程序(发送到后台)时执行的代码
        // 此代码在应用程序关闭时不执行
        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
        }

        // 在应用程序关闭(例如，用户点击“后退”)时执行的代码
        // 此代码在应用程序停用时不执行
        private void Application_Closing(object sender, ClosingEventArgs e)
        {
        }

        // 导航失败时执行的代码
        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                // 导航已失败；强行进入调试器
                Debugger.Break();
            }
        }

        // 出现未处理的异常时执行的代码
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                // 出现未处理的异常；强行进入调试器
                Debugger.Break();
            }
        }

        #region 电话应用程序初始化
        private void InitializePhoneApplication()
        {
            // This guard makes a second call do nothing, so the frame and its handlers are created
            // only once.
            if (phoneApplicationInitialized)
                return;

            // TransitionFrame is a PhoneApplicationFrame that plays page transitions; it is not
            // shown until the first navigation completes.
            RootFrame = new TransitionFrame();
            RootFrame.Navigated += CompleteInitializePhoneApplication;
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;
            phoneApplicationInitialized = true;
        }

        // 请勿向此方法中添加任何其他代码
        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // The frame becomes the root visual only after its first page has loaded, so the
            // startup screen stays up until then.
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;

            // Unsubscribing makes this run only once; later navigations do not touch RootVisual.
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }
        #endregion
    }
}
