/*
 * Shows the app assembly's version, after the label 版本, in the AppVersion text block.
 */
using Microsoft.Phone.Controls;

namespace ZhangZhongZhangBu
{
    public partial class AboutPage : PhoneApplicationPage
    {
        public AboutPage()
        {
            InitializeComponent();
            AppVersion.Text = "版本 " + typeof(App).Assembly.GetName().Version;
        }
    }
}
