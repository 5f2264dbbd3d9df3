/*
 * Edits an existing transaction item. When the query carries transactionItemId, Loaded has the
 * shared view model load that item and fills the category and account pickers, the +/- toggle and
 * the amount box, then clears the query. OK rebuilds the signed amount from the toggle and the box
 * and passes it to the view model with the chosen category and account. Delete asks for
 * confirmation, removes the item, goes back and reloads the view model's collections.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using ZhangZhongZhangBu.Model;

namespace ZhangZhongZhangBu
{
    public partial class EditTransactionPage : PhoneApplicationPage
    {
        public EditTransactionPage()
        {
            this.DataContext = App.ViewModel;
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(EditTransactionPage_Loaded);
        }

        /// <summary>
        /// Stays 0 when the query has no transactionItemId, and save and delete then pass 0 to the
        /// view model.
        /// </summary>
        private int currentTransactionItemId;
        private int selectedIndexCategory;
        private int selectedAccountId;

        /// <summary>
        /// Clearing the query at the end means a later run of Loaded finds no key and leaves the
        /// fields as the user set them.
        /// </summary>
        private void EditTransactionPage_Loaded(object sender, RoutedEventArgs e)
        {
            if (NavigationContext.QueryString.ContainsKey("transactionItemId"))
            {
                //if it's EDIT, not NEW
                currentTransactionItemId = int.Parse(NavigationContext.QueryString["transactionItemId"].ToString());
                App.ViewModel.LoadSpecificTransactionItemFromDatabase(currentTransactionItemId);

                // This maps category Id to list position by subtracting one, so categories must be
                // listed in Id order starting at 1; for example, Id 3 selects index 2.
                selectedIndexCategory = App.ViewModel.SpecificTransactionItem.Category.Id - 1;
                inputCategory.SelectedIndex = selectedIndexCategory;
                selectedAccountId = App.ViewModel.SpecificTransactionItem.Account.Id;
                inputAccount.SelectedItem = App.ViewModel.SetAccount(selectedAccountId);

                // The sign is dropped here and shown by the +/- toggle instead, which decides it
                // again on save.
                withdrawToggle.Content = App.ViewModel.SpecificTransactionItem.ItemAmount < 0 ? "-" : "+";
                inputAmount.Text = Math.Abs(App.ViewModel.SpecificTransactionItem.ItemAmount).ToString();
                // The round trip through float gives group separators and two decimals: an amount
                // of -1234.5 shows as "1,234.50" with the toggle on "-".
                inputAmount.Text = string.Format("{0:N}", float.Parse(inputAmount.Text));
            }

            //清除QueryString
            NavigationContext.QueryString.Clear();
        }

        private void appBarOkButton_Click(object sender, EventArgs e)
        {
            // Only an empty box or exactly "0.00" is rejected; another zero spelling such as "0"
            // passes.
            if (inputAmount.Text.Length > 0 && inputAmount.Text != "0.00")
            {
                //检查合法性
                if (inputName.Text == "") { inputName.Text = "（未命名项目）"; }

                float itemAmount;
                // float.Parse accepts the group separators added by the N format, so "1,234.50"
                // with the toggle on "-" becomes -1234.5.
                if (withdrawToggle.Content.ToString() == "-")
                { itemAmount = 0 - float.Parse(inputAmount.Text); }
                else
                { itemAmount = float.Parse(inputAmount.Text); }


                //写入数据库
                App.ViewModel.EditTransactionItem(currentTransactionItemId,
                    (TransactionCategory)inputCategory.SelectedItem,
                    (TransactionAccount)inputAccount.SelectedItem,
                    itemAmount);

                //回退一页
                if (NavigationService.CanGoBack) { NavigationService.GoBack(); }
            }
            else { MessageBox.Show("请输入金额。"); }
        }

        private void appBarDeleteButton_Click(object sender, EventArgs e)
        {
            // The item is deleted only when the user presses OK; Cancel leaves everything
            // unchanged.
            MessageBoxResult result = MessageBox.Show("该笔帐目将被删除。", "确定删除？", MessageBoxButton.OKCancel);
            if (result == MessageBoxResult.OK)
            {
                //删除
                App.ViewModel.DeleteTransactionItem(currentTransactionItemId);

                //回退一页
                if (NavigationService.CanGoBack) { NavigationService.GoBack(); }

                //刷新账本概览
                App.ViewModel.LoadCollectionsFromDatabase();
            }
        }

        /// <summary>
        /// Any content other than "+" switches back to "+".
        /// </summary>
        private void withdrawToggle_Click(object sender, RoutedEventArgs e)
        {
            //切换支出/收入的开关
            if (withdrawToggle.Content.ToString() == "+")
            {
                withdrawToggle.Content = "-";
            }
            else
                withdrawToggle.Content = "+";
        }

        /// <summary>
        /// Text that is not a number in the current culture becomes "0.00", as an empty box does.
        /// </summary>
        private void inputAmount_LostFocus(object sender, RoutedEventArgs e)
        {
            //格式化数字显示
            if (inputAmount.Text == "") { inputAmount.Text = "0.00"; }
            else
            { inputAmount.Text = float.TryParse(inputAmount.Text, out float amount) ? string.Format("{0:N}", amount) : "0.00"; }
        }

        /// <summary>
        /// Leaves without writing, so the stored item keeps its previous values.
        /// </summary>
        private void appBarCancelButton_Click(object sender, EventArgs e)
        {
            //返回
            if (NavigationService.CanGoBack) { NavigationService.GoBack(); }
        }
    }
}
