/*
 * Drives the app with scripted screen commands through Device.Run, then checks the text the screen
 * printed and the rows left in the app's database. Each Run builds a fresh App on the zh-CN
 * culture and opens MainPage, so a test that calls Run twice restarts the app and finds what the
 * first run saved in the same current directory. Database opens a new TransactionDataContext on
 * each call, so every check reads the saved rows, and Balance reads one account's stored balance
 * by name.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Stubs;
using Xunit;
using ZhangZhongZhangBu;
using ZhangZhongZhangBu.Model;

// The tests share App.ViewModel and the current directory.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test drives the app as example/Program.cs does, in a fresh current directory.
public class JobTests
{
    /// <summary>
    /// xUnit builds a new instance for every test, so each test starts in its own new empty
    /// temporary directory.
    /// </summary>
    public JobTests()
    {
        Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory().FullName);
    }

    private static App Start()
    {
        // A culture made with the constructor can be changed, so two decimal digits take effect:
        // 1234.5 shows as 1,234.50 and -7 as currency shows as -¥7.00, as the tests below expect.
        var region = new CultureInfo("zh-CN");
        region.NumberFormat.NumberDecimalDigits = 2;
        CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = region;
        var app = new App();
        app.RootFrame.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
        return app;
    }

    // Returns what the screen showed.
    private static string Run(App app, params string[] commands)
    {
        // The commands go in as one line each, and everything the app writes to the screen is
        // captured here.
        var screen = new StringWriter();
        Device.Run(app, app.RootFrame, new StringReader(string.Join("\n", commands)), screen);
        return screen.ToString();
    }

    private static string Run(params string[] commands) => Run(Start(), commands);

    private static TransactionDataContext Database() => new TransactionDataContext("Data Source=isostore:/ZhangZhongZhangBu.sdf");

    private static float Balance(string account) => Database().Accounts.Single(a => a.Name == account).Balance;

    /// <summary>
    /// Records an entry of 5 with the form's defaults; the first test shows these are account 现金
    /// and category 食物, saved as -5.
    /// </summary>
    private static readonly string[] Spend5 = { "tap 记一笔", "type inputAmount 5", "tap 确定" };

    /// <summary>
    /// Picks account index 1 as the source and index 0 as the target, so 借记卡 ends at -200 and 现金 at
    /// +200.
    /// </summary>
    private static readonly string[] Transfer200 = { "tap 转账", "type inputAmount 200", "pick inputAccount 1", "pick inputTransferAccount 0", "tap 确定" };

    [Fact]
    public void Launch_SeedsTheDatabaseOnceAndKeepsTheData()
    {
        // The second Run restarts the app with no commands; the seed data must still appear only
        // once, and the earlier entry must survive.
        Run(Spend5);
        string screen = Run();

        var db = Database();
        Assert.Equal(new[] { "现金", "借记卡", "信用卡" }, db.Accounts.Select(a => a.Name));
        Assert.Equal(12, db.Categories.Count());
        TransactionItem item = Assert.Single(db.Items);
        Assert.Equal(("现金", "食物", -5f), (item.Account.Name, item.Category.Name, item.ItemAmount));
        Assert.Contains("现金  -5  长按可编辑该账户", screen);
        Assert.Contains("0. " + item.ItemDate + "  （未命名项目）  -5  现金", screen);
    }

    [Fact]
    public void SwitchAwayAndBack_LoadsTheDataWhenNotLoaded()
    {
        App app = Start();
        // The flag and the list are cleared by hand, so only the switch away and back can have
        // reloaded the three accounts.
        App.ViewModel.IsDataLoaded = false;
        App.ViewModel.AllAccounts = null;
        Run(app, "switch");
        Assert.True(App.ViewModel.IsDataLoaded);
        Assert.Equal(3, App.ViewModel.AllAccounts.Count);
    }

    [Fact]
    public void NewAccount_SavesNameAndNotes_RejectsAnEmptyName_Cancels()
    {
        // The second new account has an empty name and is rejected, then cancelled, so the count
        // is the three seeded accounts plus 工资.
        string screen = Run("tap 新账户", "type inputAccountName 工资", "type inputAccountNotes 每月", "tap 保存",
            "tap 新账户", "tap 保存", "tap 取消");
        Assert.Contains("请输入账户名称。", screen);
        Assert.Equal("每月", Assert.Single(Database().Accounts, a => a.Name == "工资").Notes);
        Assert.Equal(4, Database().Accounts.Count());
    }

    [Fact]
    public void EditAccount_FillsAndSaves_RejectsAnEmptyName_Cancels()
    {
        // A type command with no text clears the box, so the second save has an empty name; the
        // screen line [现金] shows the form opened filled in.
        string screen = Run("hold accountList 1 编辑", "type inputAccountName 储蓄卡", "tap 保存",
            "hold accountList 0 编辑", "type inputAccountName", "tap 保存", "tap 取消");
        Assert.Contains("inputAccountName: [现金]", screen);
        Assert.Contains("请输入账户名称。", screen);
        Assert.Equal(new[] { "现金", "储蓄卡", "信用卡" }, Database().Accounts.Select(a => a.Name));
    }

    [Fact]
    public void DeleteAccount_AfterOk_RemovesItsEntriesAndTheOtherHalfOfItsTransfers()
    {
        // One entry plus two transfer halves make 3 items, and the cancelled delete keeps them
        // all.
        Run(Spend5.Concat(Transfer200).Concat(new[] { "hold accountList 1 删除", "cancel" }).ToArray());
        Assert.Equal(3, Database().Items.Count());

        // Deleting 借记卡 also takes the 现金 half of the transfer, so only the -5 entry remains and 现金
        // drops from 195 back to -5.
        Run("hold accountList 1 删除", "ok");
        var db = Database();
        Assert.Equal(new[] { "现金", "信用卡" }, db.Accounts.Select(a => a.Name));
        Assert.Equal(-5f, Assert.Single(db.Items).ItemAmount);
        Assert.Equal(-5f, Balance("现金"));
    }

    [Fact]
    public void AccountPage_ShowsTitleBalanceAndThatAccountsEntries()
    {
        // An entry of 5 on 现金 and one of 7 named 车费 on 借记卡; the page of account 1 must show -¥7.00
        // and list only the 车费 entry.
        string screen = Run(Spend5.Concat(new[] { "tap 记一笔", "type inputAmount 7", "type inputName 车费", "pick inputAccount 1", "tap 确定", "item accountList 1" }).ToArray());
        Assert.Contains("==== AccountPage\n借记卡\n-¥7.00\nitemList:\n  0. ", screen.Replace("\r", ""));
        Assert.Equal("车费", Assert.Single(App.ViewModel.AccountTransactionItems).ItemName);
    }

    [Fact]
    public void NewEntry_SavesEveryField_RejectsAnEmptyOrMalformedAmount()
    {
        // The amount is refused three times: empty at first, cleared, and malformed as 1..2;
        // 1234.5 is accepted after tap - makes it an income under category 10.
        string screen = Run("tap 记一笔", "tap 确定", "type inputAmount", "tap 确定", "type inputAmount 1..2", "tap 确定",
            "type inputAmount 1234.5", "tap -", "type inputName 工资", "pick inputCategory 10", "pick inputAccount 1", "date inputDate 2026-03-04", "tap 确定");
        // Splitting on the message gives one more piece than it has occurrences, so 4 pieces mean
        // 3 rejections.
        Assert.Equal(3, screen.Split("请输入金额。").Length - 1);
        Assert.Contains("inputAmount: [1,234.50]", screen);
        TransactionItem item = Assert.Single(Database().Items);
        Assert.Equal((1234.5f, "工资", "收入", "借记卡", new DateTime(2026, 3, 4)), (item.ItemAmount, item.ItemName, item.Category.Name, item.Account.Name, item.ItemDate));
        Assert.Equal(1234.5f, Balance("借记卡"));
    }

    [Fact]
    public void NewEntryFromAnAccountPage_PreselectsThatAccount()
    {
        string screen = Run("item accountList 2", "tap 记一笔", "type inputAmount 3", "tap 确定");
        Assert.Contains("inputAccount: <信用卡>", screen);
        Assert.Equal("信用卡", Assert.Single(Database().Items).Account.Name);
        Assert.Contains("信用卡\n-¥3.00", screen.Replace("\r", ""));
    }

    [Fact]
    public void EditEntry_SavesCategoryAccountAmountNameAndDate()
    {
        // Moving the entry from 现金 to 信用卡 must take the -5 off 现金 and put -8 on 信用卡.
        string screen = Run(Spend5.Concat(new[] { "item itemList 0", "pick inputCategory 2", "pick inputAccount 2", "type inputAmount 1..2", "type inputAmount 8",
            "type inputName 地铁", "date inputDate 2025-05-06", "tap 确定", "item itemList 0" }).ToArray());
        Assert.Contains("inputAmount: [8.00]\n(-)\ninputName: [地铁]\ninputCategory: <交通>\ninputAccount: <信用卡>\ninputDate: 2025-05-06", screen.Replace("\r", ""));
        TransactionItem item = Assert.Single(Database().Items);
        Assert.Equal((-8f, "地铁", "交通", "信用卡", new DateTime(2025, 5, 6)), (item.ItemAmount, item.ItemName, item.Category.Name, item.Account.Name, item.ItemDate));
        Assert.Equal((0f, -8f), (Balance("现金"), Balance("信用卡")));
    }

    [Fact]
    public void EditEntry_KeepsTheSignOfAnIncome()
    {
        // The sign shows as (+) after tap -, and changing the category must not turn the 100 back
        // into a spending.
        string screen = Run("tap 记一笔", "type inputAmount 100", "tap -", "tap 确定", "item itemList 0", "pick inputCategory 10", "tap 确定");
        Assert.Contains("inputAmount: [100.00]\n(+)", screen.Replace("\r", ""));
        Assert.Equal(100f, Assert.Single(Database().Items).ItemAmount);
        Assert.Equal(100f, Balance("现金"));
    }

    [Fact]
    public void DeleteEntry_AfterOk_RemovesItAndRestoresTheBalance()
    {
        // Cancel at the prompt, then cancel the form: the entry stays.
        Run(Spend5.Concat(new[] { "item itemList 0", "tap 删除", "cancel", "tap 取消" }).ToArray());
        Assert.Single(Database().Items);

        Run("item itemList 0", "tap 删除", "ok");
        Assert.Empty(Database().Items);
        Assert.Equal(0f, Balance("现金"));
    }

    [Fact]
    public void NewTransfer_WritesTwoLinkedEntriesAndMovesTheMoney()
    {
        // The malformed amount is typed over by Transfer200's own amount before confirming.
        Run(new[] { "tap 转账", "type inputAmount 1..2" }.Concat(Transfer200.Skip(1)).ToArray());
        // Ordered by amount, the -200 half comes first; each half names the other's account index
        // and the other's TransactionItemId.
        var items = Database().Items.OrderBy(i => i.ItemAmount).ToList();
        Assert.Equal(("借记卡", "转出", 0, -200f), (items[0].Account.Name, items[0].ItemTransferFlow, items[0].ItemTransferOtherAccountIndex, items[0].ItemAmount));
        Assert.Equal(("现金", "转入", 1, 200f), (items[1].Account.Name, items[1].ItemTransferFlow, items[1].ItemTransferOtherAccountIndex, items[1].ItemAmount));
        Assert.Equal((items[1].TransactionItemId, items[0].TransactionItemId), (items[0].ItemTransferId, items[1].ItemTransferId));
        Assert.Null(items[0].Category);
        Assert.Equal((-200f, 200f), (Balance("借记卡"), Balance("现金")));
    }

    [Fact]
    public void EditAndDeleteTransfer_FromEitherHalf()
    {
        // Both halves must open the same form after editing one, so the expected text must appear
        // exactly twice.
        string screen = Run(Transfer200.Concat(new[] { "item itemList 0", "type inputAmount 1..2", "type inputAmount 150", "tap 确定", "item itemList 1" }).ToArray());
        Assert.Equal(2, screen.Replace("\r", "").Split("inputAmount: [150.00]\ninputName: [（未命名项目）]\ninputAccount: <借记卡>\ninputTransferAccount: <现金>").Length - 1);
        Assert.Equal((-150f, 150f), (Balance("借记卡"), Balance("现金")));

        // Deleting from the other half removes both entries and returns both balances to 0.
        Run("item itemList 1", "tap 删除", "ok");
        Assert.Empty(Database().Items);
        Assert.Equal((0f, 0f), (Balance("借记卡"), Balance("现金")));
    }

    [Fact]
    public void About_OpensAndGoesBack()
    {
        string screen = Run("tap 关于", "back");
        Assert.Contains("==== AboutPage\nZhangZhongZhangBu\n版本 1.0.0.0\n==== MainPage", screen.Replace("\r", ""));
    }

    [Fact]
    public void AccountPage_TitleKeepsAnAmpersandInTheName()
    {
        // Frame.Navigate splits a query on '&', so a name carried there unescaped would be cut;
        // the title must still show the whole name.
        string screen = Run("tap 新账户", "type inputAccountName 工资&奖金", "tap 保存", "item accountList 3");
        Assert.Contains("==== AccountPage\n工资&奖金\n", screen.Replace("\r", ""));
    }
}
