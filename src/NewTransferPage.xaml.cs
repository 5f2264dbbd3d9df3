/*
 * Creates a transfer from the typed amount, name and date and the two picked accounts. OK hands
 * them to AddTransfer, which writes an outgoing and an incoming item, and then goes back a page;
 * cancel only goes back.
 */
using System;
using System.Windows;
using Microsoft.Phone.Controls;
using ZhangZhongZhangBu.Model;

namespace ZhangZhongZhangBu
{
    public partial class NewTransferPage : PhoneApplicationPage
    {
        public NewTransferPage()
        {
            DataContext = App.ViewModel;
            InitializeComponent();
        }

        // 新转账：确定点击则写入转出、转入两笔账目
        private void appBarOkButton_Click(object sender, EventArgs e)
        {
            // LostFocus turns empty or unparseable input into 0.00, so this test refuses both; the
            // amount goes in positive, and AddTransfer negates it for the from account.
            if (inputAmount.Text.Length > 0 && inputAmount.Text != "0.00")
            {
                if (inputName.Text == "") inputName.Text = "（未命名项目）";
                App.ViewModel.AddTransfer(float.Parse(inputAmount.Text), inputName.Text, inputDate.Value.Value,
                    (TransactionAccount)inputAccount.SelectedItem,
                    (TransactionAccount)inputTransferAccount.SelectedItem);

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

        // 金额失去焦点时格式化数值
        private void inputAmount_LostFocus(object sender, RoutedEventArgs e)
        {
            // The value is shown with the region's group separator, as in 1,234.00, which
            // float.Parse in OK still reads.
            if (inputAmount.Text == "") inputAmount.Text = "0.00";
            else
            inputAmount.Text = float.TryParse(inputAmount.Text, out float amount) ? string.Format("{0:N}", amount) : "0.00";
        }

        // 新转账：取消返回
        private void appBarCancelButton_Click(object sender, EventArgs e)
        {
            if (NavigationService.CanGoBack)
            {
                NavigationService.GoBack();
            }
        }
    }
}
