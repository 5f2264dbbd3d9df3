// The phone's part: its region, creating the app, opening the start page, and the device's screen
// and touch on standard input and output.
using System;
using System.Globalization;
using Stubs;
using ZhangZhongZhangBu;

// The phone's zh-CN region shows numbers with two decimals.
var region = new CultureInfo("zh-CN");
region.NumberFormat.NumberDecimalDigits = 2;
CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = region;
var app = new App();
app.RootFrame.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
Device.Run(app, app.RootFrame, Console.In, Console.Out);
