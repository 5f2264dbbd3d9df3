/*
 * Form page for a new income or expense entry: the sign toggle, amount, name, category, date and
 * account controls are combined into a TransactionItem, handed to the shared view model, and then
 * the page goes back. When the page is opened with an accountId in the query string, that account
 * is preselected.
 */
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using ZhangZhongZhangBu.Model;

namespace ZhangZhongZhangBu
{
    public partial class NewTransactionPage : PhoneApplicationPage
    {
        public NewTransactionPage()
        {
            DataContext = App.ViewModel;
            InitializeComponent();
           
            Loaded += NewTransactionPage_Loaded;
                
        }

        // 新账目：确定点击则将数据保存至数据库
        private void appBarOkButton_Click(object sender, EventArgs e)
        {
            // Works together with inputAmount_LostFocus: only text that is neither empty nor its
            // "0.00" placeholder counts as an amount.
            if (inputAmount.Text.Length >0 && inputAmount.Text!="0.00")
            {
                // A blank name is replaced with a placeholder label before saving, so the entry
                // always has a name.
                if (inputName.Text == "") inputName.Text = "（未命名项目）";
                float amount;
                // The toggle's text decides the sign: with "-" showing, an entered 12.50 is stored
                // as -12.5, and with "+" it stays 12.5.
                if (withdrawToggle.Content.ToString() == "-") amount = -float.Parse(inputAmount.Text);
                else amount = float.Parse(inputAmount.Text);
                TransactionItem newItem = new TransactionItem
                {
                    ItemAmount = amount,
                    ItemName = inputName.Text,
                    Category = (TransactionCategory)inputCategory.SelectedItem,
                    ItemDate = inputDate.Value.Value,
                    Account = (TransactionAccount)inputAccount.SelectedItem,
                };
                App.ViewModel.AddTransactionItem(newItem);

                if (NavigationService.CanGoBack)
                {
                    NavigationService.GoBack();
                }
            }
            else
            {
                MessageBox.Show("请输入金额。");
            }
        }

        // 新账目：预填账户
        private void NewTransactionPage_Loaded(object sender, RoutedEventArgs e)
        {
            if (NavigationContext.QueryString.ContainsKey("accountId"))
            {
                int accountId = int.Parse(NavigationContext.QueryString["accountId"].ToString());
                inputAccount.SelectedItem = App.ViewModel.SetAccount(accountId);
                // Clearing the query string stops a later Loaded, such as on returning to this
                // page, from resetting the account the user picked.
                NavigationContext.QueryString.Clear();
            }
            
            // Focus moves to the amount only while it is empty, so reloading the page does not
            // pull focus from a field that is already filled.
            if (inputAmount.Text == "") inputAmount.Focus();
        }

        // 收入、支出切换
        private void withdrawToggle_Click(object sender, RoutedEventArgs e)
        {
            // The toggle flips between "+" and "-"; any content other than "+" becomes "+" on the
            // next tap.
            if (withdrawToggle.Content.ToString() == "+")
            {
                withdrawToggle.Content = "-";
            }
            else withdrawToggle.Content = "+";
        }

        // 金额失去焦点时格式化数值
        private void inputAmount_LostFocus(object sender, RoutedEventArgs e)
        {
            // An empty field, or one that is not a number, becomes "0.00", which the OK handler treats as no amount.
            if (inputAmount.Text == "") inputAmount.Text = "0.00";
            else
            inputAmount.Text = float.TryParse(inputAmount.Text, out float amount) ? string.Format("{0:N}", amount) : "0.00";
        }

        // 新账目：取消返回
        private void appBarCancelButton_Click(object sender, EventArgs e)
        {
            if (NavigationService.CanGoBack)
            {
                NavigationService.GoBack();
            }
        }
    }
}
