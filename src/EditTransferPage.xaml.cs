/*
 * Lets the user change or delete a transfer, which the view model keeps as two linked items. On
 * load it reads both halves by the ids in the query string and fills the two account pickers
 * according to which half is outgoing. It then clears the query string, so a later Loaded finds no
 * key and keeps what is on screen. OK sends the edited values to EditTransfer; delete asks first
 * and calls DeleteTransfer. Both then go back a page.
 */
using System;
using System.Windows;
using Microsoft.Phone.Controls;
using ZhangZhongZhangBu.Model;

namespace ZhangZhongZhangBu
{
    public partial class EditTransferPage : PhoneApplicationPage
    {
        public EditTransferPage()
        {
            this.DataContext = App.ViewModel;
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(EditTransferPage_Loaded);
        }

        /// <summary>
        /// Id of the half the page was opened from, kept for the OK and delete buttons once the
        /// query string is cleared.
        /// </summary>
        private int currentTransactionItemId;

        /// <summary>
        /// Opened from either half of the transfer: the other half, itemTransferId, gives the other
        /// account, and the "转出" half is in the account that the money leaves.
        /// </summary>
        private void EditTransferPage_Loaded(object sender, RoutedEventArgs e)
        {
            if (NavigationContext.QueryString.ContainsKey("transactionItemId"))
            {
                // The other half is loaded first and its Account read at once, because the next
                // load overwrites SpecificTransactionItem.
                App.ViewModel.LoadSpecificTransactionItemFromDatabase(int.Parse(NavigationContext.QueryString["itemTransferId"]));
                TransactionAccount otherAccount = App.ViewModel.SpecificTransactionItem.Account;
                currentTransactionItemId = int.Parse(NavigationContext.QueryString["transactionItemId"]);
                App.ViewModel.LoadSpecificTransactionItemFromDatabase(currentTransactionItemId);
                TransactionItem item = App.ViewModel.SpecificTransactionItem;

                bool isOut = item.ItemTransferFlow == "转出";
                // Opened from the 转入 half of a transfer from A to B: item.Account is B and
                // otherAccount is A, so the from picker gets A and the to picker gets B.
                inputAccount.SelectedItem = App.ViewModel.SetAccount(isOut ? item.Account.Id : otherAccount.Id);
                inputTransferAccount.SelectedItem = App.ViewModel.SetAccount(isOut ? otherAccount.Id : item.Account.Id);
                // The outgoing half stores a negative amount, so Abs shows -12.5 as 12.50 under
                // the two-decimal region.
                inputAmount.Text = string.Format("{0:N}", Math.Abs(item.ItemAmount));
                inputName.Text = item.ItemName;
                inputDate.Value = item.ItemDate;
            }

            //清除QueryString
            NavigationContext.QueryString.Clear();
        }

        private void appBarOkButton_Click(object sender, EventArgs e)
        {
            if (inputAmount.Text.Length > 0 && inputAmount.Text != "0.00")
            {
                if (inputName.Text == "") { inputName.Text = "（未命名项目）"; }

                //写入数据库
                App.ViewModel.EditTransfer(currentTransactionItemId, float.Parse(inputAmount.Text), inputName.Text, inputDate.Value.Value,
                    (TransactionAccount)inputAccount.SelectedItem,
                    (TransactionAccount)inputTransferAccount.SelectedItem);

                //回退一页
                if (NavigationService.CanGoBack) { NavigationService.GoBack(); }
            }
            else { MessageBox.Show("请输入金额。"); }
        }

        private void appBarDeleteButton_Click(object sender, EventArgs e)
        {
            MessageBoxResult result = MessageBox.Show("该笔转账将被删除。", "确定删除？", MessageBoxButton.OKCancel);
            if (result == MessageBoxResult.OK)
            {
                //删除两笔
                App.ViewModel.DeleteTransfer(currentTransactionItemId);

                //回退一页
                if (NavigationService.CanGoBack) { NavigationService.GoBack(); }
            }
        }

        /// <summary>
        /// Examples: 12.5 becomes 12.50, 1234 becomes 1,234.00, and text that is not a number
        /// becomes 0.00, which OK then refuses.
        /// </summary>
        private void inputAmount_LostFocus(object sender, RoutedEventArgs e)
        {
            //格式化数字显示
            if (inputAmount.Text == "") { inputAmount.Text = "0.00"; }
            else
            { inputAmount.Text = float.TryParse(inputAmount.Text, out float amount) ? string.Format("{0:N}", amount) : "0.00"; }
        }

        private void appBarCancelButton_Click(object sender, EventArgs e)
        {
            //返回
            if (NavigationService.CanGoBack) { NavigationService.GoBack(); }
        }
    }
}
