/*
 * Code-behind for the main page: it binds the page to the shared view model, rereads the view
 * model's collections each time the page loads, and turns taps, menu items and app bar buttons
 * into navigations that pass account or item ids in the query string. Deleting an account goes
 * through the view model after the user confirms, and then the collections are reloaded.
 */
using System;
using System.Windows;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Windows.Navigation;
using System.Windows.Controls;
using System.IO.IsolatedStorage;
using ZhangZhongZhangBu.Model;
using System.Data.Linq;

namespace ZhangZhongZhangBu
{
    public partial class MainPage : PhoneApplicationPage
    {
        // Constructor
        public MainPage()
        {
            
            // DataContext is set before InitializeComponent, so bindings parsed from XAML see the
            // view model from the start.
            DataContext = App.ViewModel;
            InitializeComponent();

            Loaded += MainPage_Loaded;
        }

        /// <summary>
        /// Loaded fires again each time the page is navigated back to, so returning from an add,
        /// edit or delete page rereads the collections from the database.
        /// </summary>
        private void MainPage_Loaded(object sender, RoutedEventArgs e)
        {
            if (App.ViewModel.IsDataLoaded == false)
            {
                App.ViewModel.LoadData();
            }
            App.ViewModel.LoadCollectionsFromDatabase();
            
        }

        private void ApplicationBarIconButton_Click(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/NewAccountPage.xaml", UriKind.Relative));
        }

        private void GestureListener_Tap(object sender, GestureEventArgs e)
        {
            // The tapped StackPanel carries the bound account as its DataContext.
            StackPanel stackPanel = (StackPanel)sender;
            TransactionAccount account = (TransactionAccount)stackPanel.DataContext;
            // The account name is escaped in the query string; the receiving page sees it unescaped.
            NavigationService.Navigate(new Uri("/AccountPage.xaml?accountName=" + Uri.EscapeDataString(account.Name) + "&accountId=" + account.Id, UriKind.Relative));
        }

        private void ApplicationBarIconButton_Click_1(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/NewTransactionPage.xaml", UriKind.Relative));
        }

        private void ApplicationBarIconButton_Click_2(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/NewTransferPage.xaml", UriKind.Relative));
        }

        private void GestureListener_Tap_1(object sender, GestureEventArgs e)
        {
            StackPanel stackPanel = (StackPanel)sender;
            TransactionItem item = (TransactionItem)stackPanel.DataContext;
            // An ItemTransferId of 0 marks an ordinary income or expense entry. Any other value
            // links the entry to a transfer, so it opens the transfer editor with both ids; for
            // example, item 7 with transfer 3 gives
            // EditTransferPage.xaml?transactionItemId=7&itemTransferId=3.
            if (item.ItemTransferId == 0)
            {
                NavigationService.Navigate(new Uri("/EditTransactionPage.xaml?transactionItemId=" + item.TransactionItemId, UriKind.Relative));
            } 
            else
            {
                NavigationService.Navigate(new Uri("/EditTransferPage.xaml?transactionItemId=" + item.TransactionItemId + "&itemTransferId=" + item.ItemTransferId, UriKind.Relative));
            }
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = (MenuItem)sender;
            TransactionAccount account = (TransactionAccount)menuItem.DataContext;
            NavigationService.Navigate(new Uri("/EditAccountPage.xaml?accountId=" + account.Id, UriKind.Relative));

        }

        private void ApplicationBarMenuItem_Click(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/AboutPage.xaml", UriKind.Relative));
        }

        private void MenuItem_Click_1(object sender, RoutedEventArgs e)
        {
            // Nothing is deleted unless the user presses OK; Cancel leaves the account and its
            // records in place.
            MessageBoxResult m = MessageBox.Show("将要删除该账户及该账户下所有支出/收入记录。", "确定删除？", MessageBoxButton.OKCancel);
            if (m == MessageBoxResult.OK) {
                MenuItem menuItem = (MenuItem)sender;
                TransactionAccount account = (TransactionAccount)menuItem.DataContext;
                App.ViewModel.DeleteAccount(account.Id);
                if (NavigationService.CanGoBack)
                {
                    NavigationService.GoBack();
                }
                // Rereads the bound lists from the database after the delete.
                App.ViewModel.LoadCollectionsFromDatabase();
            }
        }



    }
}
