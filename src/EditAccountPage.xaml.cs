/*
 * Edits an account's name and notes. Loaded reads accountId from the query, has the shared view
 * model load that account and copies its fields into the text boxes. Saving writes them back
 * through the view model and returns to the previous page, while cancel returns without writing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;

namespace ZhangZhongZhangBu
{
    public partial class EditAccountPage : PhoneApplicationPage
    {
        /// <summary>
        /// Set by Loaded from the query and reused by the save handler, so both refer to the same
        /// account.
        /// </summary>
        private int currentAccountId;

        public EditAccountPage()
        {
            this.DataContext = App.ViewModel;
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(EditAccountPage_Loaded);
        }

        private void EditAccountPage_Loaded(object sender, RoutedEventArgs e)
        {
            currentAccountId = int.Parse(NavigationContext.QueryString["accountId"].ToString());
            App.ViewModel.LoadSpecificAccountFromDatabase(currentAccountId);
            inputAccountName.Text = App.ViewModel.SpecificAccount.Name;
            inputAccountNotes.Text = App.ViewModel.SpecificAccount.Notes;

        }

        /// <summary>
        /// Only the name is required. Notes may be empty, and a name made only of spaces passes
        /// because the check is just Length &gt; 0.
        /// </summary>
        private void ApplicationBarIconButton_Click(object sender, EventArgs e)
        {
            //Save
            //检查合法性
            if (inputAccountName.Text.Length > 0)
            {
                //写入数据库
                App.ViewModel.EditAccount(currentAccountId, inputAccountName.Text, inputAccountNotes.Text);

                //回退一页
                if (NavigationService.CanGoBack) { NavigationService.GoBack(); }
            }
            else { MessageBox.Show("请输入账户名称。"); }
        }

        /// <summary>
        /// Nothing is written, so any text typed into the boxes is dropped.
        /// </summary>
        private void ApplicationBarIconButton_Click_2(object sender, EventArgs e)
        {
            //cancel
            if (NavigationService.CanGoBack) { NavigationService.GoBack(); }
        }
    }
}
