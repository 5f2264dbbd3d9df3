/*
 * Shows one account's transactions. On load it reads the account name and id from the navigation
 * query, shows the lowercased name and the balance from the shared view model, and has the view
 * model load that account's items. Tapping an item opens one of two edit pages depending on
 * whether the item is a transfer, and the app bar button opens the new-transaction page for the
 * same account.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using ZhangZhongZhangBu.Model;

namespace ZhangZhongZhangBu
{
    public partial class AccountPage : PhoneApplicationPage
    {
        public AccountPage()
        {
            // The DataContext is set before InitializeComponent, so bindings created while the
            // XAML loads already see the view model.
            this.DataContext = App.ViewModel;
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(AccountPage_Loaded);
        }

        // Load data for the ViewModel Items
        private void AccountPage_Loaded(object sender, RoutedEventArgs e)
        {
            //设置标题
            PageTitle.Text = NavigationContext.QueryString["accountName"].ToString().ToLower();
            //找出该账户余额
            int currentAccountId = int.Parse(NavigationContext.QueryString["accountId"]);
            // The shown text comes from ToString("C2"), which uses the current culture's currency
            // symbol and two decimals, so a balance of 1234.5 appears as 1,234.50 with that
            // symbol.
            AccountBalance.Text = string.Format("{0:C}", App.ViewModel.QueryAccountBalance(currentAccountId).ToString("C2"));
            //加载逐条账目记录
            App.ViewModel.LoadAccountTransactionItemsFromDatabase(currentAccountId);
        }

        /// <summary>
        /// The accountId query value is forwarded unchanged, so the new-transaction page receives
        /// the account this page shows.
        /// </summary>
        private void ApplicationBarIconButton_Click(object sender, EventArgs e)
        {
            //强制传递账户Id值
            NavigationService.Navigate(new Uri("/NewTransactionPage.xaml?accountId=" + NavigationContext.QueryString["accountId"].ToString(), UriKind.Relative));
        }

        /// <summary>
        /// The sender must be a StackPanel whose DataContext is a TransactionItem, or the casts
        /// throw. An ItemTransferId of 0 opens the plain edit page with only the item id; any other
        /// value opens the transfer page with both ids.
        /// </summary>
        private void GestureListener_Tap(object sender, GestureEventArgs e)
        {
            //处理编辑行为
            StackPanel itemPanel = (StackPanel)sender;
            TransactionItem thisItem = (TransactionItem)itemPanel.DataContext;


            //分情况进入不同的编辑页面
            if (thisItem.ItemTransferId == 0)
            {
                //无转账项
                NavigationService.Navigate(new Uri("/EditTransactionPage.xaml?transactionItemId=" + thisItem.TransactionItemId, UriKind.Relative));
            }
            else
            {
                //转账项
                NavigationService.Navigate(new Uri("/EditTransferPage.xaml?"
                                                        + "transactionItemId=" + thisItem.TransactionItemId
                                                        + "&itemTransferId=" + thisItem.ItemTransferId, UriKind.Relative));
            }
        }
    }
}
