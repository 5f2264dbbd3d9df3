/*
 * Form page that creates an account from the entered name and notes through the shared view model
 * and then returns to the previous page; cancel returns without saving.
 */
using System;
using System.Data.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using ZhangZhongZhangBu.Model;

namespace ZhangZhongZhangBu
{
    public partial class NewAccountPage : PhoneApplicationPage
    {
        public NewAccountPage()
        {
            DataContext = App.ViewModel;
            InitializeComponent();
        }


        private void ApplicationBarIconButton_Click(object sender, EventArgs e)
        {
            // An empty name blocks saving and shows a prompt. Notes may be empty, and a name made
            // only of spaces passes this check.
            if (inputAccountName.Text.Length > 0)
            {
                TransactionAccount newAccount = new TransactionAccount
                {
                    Name = inputAccountName.Text,
                    Notes = inputAccountNotes.Text
                };
                App.ViewModel.AddAccount(newAccount);

                if (NavigationService.CanGoBack)
                {
                    NavigationService.GoBack();
                }
            }
            else
            {
                MessageBox.Show("请输入账户名称。");
            }
        }

        private void ApplicationBarIconButton_Click_1(object sender, EventArgs e)
        {
            if (NavigationService.CanGoBack)
            {
                NavigationService.GoBack();
            }
        }
    }
}
