/*
 * Serves the pages. Load methods replace whole ObservableCollections, and each assignment raises
 * PropertyChanged through SetProperty; lookups by id go through Account and Item, and every write
 * ends in Submit. A transfer is a pair of items: a 转出 one holding the negative amount in the from
 * account, and a 转入 one holding the positive amount in the to account. Each half stores the
 * other's id in ItemTransferId. AddTransfer and EditTransfer both fill the pair through
 * WriteTransfer, which saves twice so that new halves have ids to link.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using ZhangZhongZhangBu.Model;

namespace ZhangZhongZhangBu.ViewModel
{
    /// <summary>
    /// The pages' one view model. It keeps one TransactionDataContext for the app's life, so an
    /// entity that a page changes is written by the next SubmitChanges, and every writer keeps each
    /// account's stored Balance equal to the sum of its entries.
    /// </summary>
    public class TransactionViewModel : INotifyPropertyChanged
    {
        private TransactionDataContext transactionDB;

        public TransactionViewModel(string transactionDBConnectionString)
        {
            transactionDB = new TransactionDataContext(transactionDBConnectionString);
        }

        private bool _isDataLoaded;
        /// <summary>
        /// Set only after the collections are loaded, so a true value means AllAccounts and the
        /// other lists are filled.
        /// </summary>
        public bool IsDataLoaded { get { return _isDataLoaded; } set { SetProperty(ref _isDataLoaded, value); } }

        private ObservableCollection<TransactionAccount> _allAccounts;
        public ObservableCollection<TransactionAccount> AllAccounts { get { return _allAccounts; } set { SetProperty(ref _allAccounts, value); } }

        // 按 Id 排列，与账目细类的列表位置一致
        private ObservableCollection<TransactionCategory> _allCategories;
        public ObservableCollection<TransactionCategory> AllCategories { get { return _allCategories; } set { SetProperty(ref _allCategories, value); } }

        private ObservableCollection<TransactionItem> _allTransactionItems;
        public ObservableCollection<TransactionItem> AllTransactionItems { get { return _allTransactionItems; } set { SetProperty(ref _allTransactionItems, value); } }

        private ObservableCollection<TransactionItem> _accountTransactionItems;
        public ObservableCollection<TransactionItem> AccountTransactionItems { get { return _accountTransactionItems; } set { SetProperty(ref _accountTransactionItems, value); } }

        private TransactionAccount _specificAccount;
        public TransactionAccount SpecificAccount { get { return _specificAccount; } set { SetProperty(ref _specificAccount, value); } }

        private TransactionItem _specificTransactionItem;
        public TransactionItem SpecificTransactionItem { get { return _specificTransactionItem; } set { SetProperty(ref _specificTransactionItem, value); } }

        public void LoadData()
        {
            LoadCollectionsFromDatabase();
            IsDataLoaded = true;
        }

        public void LoadCollectionsFromDatabase()
        {
            // Each load builds new collections from fresh reads of the tables, so pages bound to
            // the old ones learn of the change through PropertyChanged.
            AllAccounts = new ObservableCollection<TransactionAccount>(transactionDB.Accounts);
            AllCategories = new ObservableCollection<TransactionCategory>(transactionDB.Categories.OrderBy(c => c.Id));
            AllTransactionItems = new ObservableCollection<TransactionItem>(NewestFirst(transactionDB.Items));
        }

        public void LoadAccountTransactionItemsFromDatabase(int accountId)
        {
            AccountTransactionItems = new ObservableCollection<TransactionItem>(NewestFirst(transactionDB.Items.Where(i => i.Account.Id == accountId)));
        }

        public void LoadSpecificAccountFromDatabase(int accountId)
        {
            SpecificAccount = Account(accountId);
        }

        public void LoadSpecificTransactionItemFromDatabase(int transactionItemId)
        {
            SpecificTransactionItem = Item(transactionItemId);
        }

        public float QueryAccountBalance(int accountId)
        {
            // Returns the stored Balance, which Submit recomputes after every write.
            return Account(accountId).Balance;
        }

        // 返回 AllAccounts 中的那个实例，列表选择器才能选中它
        public TransactionAccount SetAccount(int accountId)
        {
            // Throws when no account in AllAccounts has the id. AllAccounts is null until a load
            // runs and is not refreshed by AddAccount or DeleteAccount, so a new account is
            // missing from it until the next load.
            return AllAccounts.First(a => a.Id == accountId);
        }

        public void AddAccount(TransactionAccount newAccount)
        {
            transactionDB.Accounts.InsertOnSubmit(newAccount);
            Submit();
        }

        public void EditAccount(int accountId, string name, string notes)
        {
            TransactionAccount account = Account(accountId);
            // The account is the instance the context returned, so changing it is enough for
            // Submit to save it.
            account.Name = name;
            account.Notes = notes;
            Submit();
        }

        // 删除账户及其账目；转账的另一半也一并删除
        public void DeleteAccount(int accountId)
        {
            // Example: account 3 holds item 10 and item 11, the 转出 half of a transfer whose 转入
            // half 12 is in account 5. Here ids is [10, 11], and the query below also takes 12
            // because its ItemTransferId is 11, so Submit lowers account 5's balance by that
            // amount.
            List<int> ids = transactionDB.Items.Where(i => i.Account.Id == accountId).Select(i => i.TransactionItemId).ToList();
            transactionDB.Items.DeleteAllOnSubmit(transactionDB.Items.Where(i => ids.Contains(i.TransactionItemId) || ids.Contains(i.ItemTransferId)).ToList());
            transactionDB.Accounts.DeleteOnSubmit(Account(accountId));
            Submit();
        }

        public void AddTransactionItem(TransactionItem newItem)
        {
            transactionDB.Items.InsertOnSubmit(newItem);
            Submit();
        }

        // 名称和日期已经通过双向绑定写入 SpecificTransactionItem
        public void EditTransactionItem(int transactionItemId, TransactionCategory category, TransactionAccount account, float amount)
        {
            TransactionItem item = Item(transactionItemId);
            item.Category = category;
            item.Account = account;
            item.ItemAmount = amount;
            Submit();
        }

        public void DeleteTransactionItem(int transactionItemId)
        {
            // Removes only this row; for a transfer half the linked half stays, while
            // DeleteTransfer removes both.
            transactionDB.Items.DeleteOnSubmit(Item(transactionItemId));
            Submit();
        }

        // 转账：转出账户记 -amount，转入账户记 +amount，两笔互相链接
        public void AddTransfer(float amount, string name, DateTime date, TransactionAccount fromAccount, TransactionAccount toAccount)
        {
            // Only the flow is set here; WriteTransfer fills in the amounts, accounts, name, date
            // and links.
            TransactionItem itemOut = new TransactionItem { ItemTransferFlow = "转出" };
            TransactionItem itemIn = new TransactionItem { ItemTransferFlow = "转入" };
            transactionDB.Items.InsertOnSubmit(itemOut);
            transactionDB.Items.InsertOnSubmit(itemIn);
            WriteTransfer(itemOut, itemIn, amount, name, date, fromAccount, toAccount);
        }

        // 可以从任意一半打开
        public void EditTransfer(int transactionItemId, float amount, string name, DateTime date, TransactionAccount fromAccount, TransactionAccount toAccount)
        {
            TransactionItem item = Item(transactionItemId);
            TransactionItem other = Item(item.ItemTransferId);
            // The 转出 half always takes fromAccount and -amount, whichever half the page was opened
            // from.
            if (item.ItemTransferFlow == "转出") WriteTransfer(item, other, amount, name, date, fromAccount, toAccount);
            else WriteTransfer(other, item, amount, name, date, fromAccount, toAccount);
        }

        public void DeleteTransfer(int transactionItemId)
        {
            TransactionItem item = Item(transactionItemId);
            // Both deletions are queued before one Submit, so balances are recomputed once with
            // both rows gone.
            transactionDB.Items.DeleteOnSubmit(Item(item.ItemTransferId));
            transactionDB.Items.DeleteOnSubmit(item);
            Submit();
        }

        private void WriteTransfer(TransactionItem itemOut, TransactionItem itemIn, float amount, string name, DateTime date, TransactionAccount fromAccount, TransactionAccount toAccount)
        {
            // Example: 50 from A to B gives -50 in A and +50 in B, so the transfer lowers A's
            // balance by 50 and raises B's by 50.
            itemOut.ItemAmount = -amount;
            itemIn.ItemAmount = amount;
            itemOut.Account = fromAccount;
            itemIn.Account = toAccount;
            foreach (TransactionItem half in new[] { itemOut, itemIn })
            {
                half.ItemName = name;
                half.ItemDate = date;
            }
            // 先提交，新的两笔才有 Id
            transactionDB.SubmitChanges();
            // On an edit the ids already exist, and these lines rewrite the same links.
            itemOut.ItemTransferId = itemIn.TransactionItemId;
            itemIn.ItemTransferId = itemOut.TransactionItemId;
            // Stores the other account's position in AllAccounts, or -1 when IndexOf does not find
            // it there.
            itemOut.ItemTransferOtherAccountIndex = AllAccounts.IndexOf(toAccount);
            itemIn.ItemTransferOtherAccountIndex = AllAccounts.IndexOf(fromAccount);
            Submit();
        }

        private TransactionAccount Account(int accountId)
        {
            // First throws InvalidOperationException when no account has this id, and so do
            // LoadSpecificAccountFromDatabase and QueryAccountBalance.
            return transactionDB.Accounts.First(a => a.Id == accountId);
        }

        private TransactionItem Item(int transactionItemId)
        {
            // Throws the same way for an unknown item id, which EditTransfer and DeleteTransfer
            // also hit for a missing partner half.
            return transactionDB.Items.First(i => i.TransactionItemId == transactionItemId);
        }

        private static IEnumerable<TransactionItem> NewestFirst(IEnumerable<TransactionItem> items)
        {
            // Latest date first; items on the same date run from the highest TransactionItemId
            // down.
            return items.OrderByDescending(i => i.ItemDate).ThenByDescending(i => i.TransactionItemId);
        }

        // 提交更改，再把每个账户的余额设为其账目金额之和
        private void Submit()
        {
            // The first save puts queued inserts and deletes in the table, so the sums below see
            // them.
            transactionDB.SubmitChanges();
            // Read once, so the sum for each account does not query the table again.
            List<TransactionItem> items = transactionDB.Items.ToList();
            foreach (TransactionAccount account in transactionDB.Accounts)
            {
                // An account with no matching items gets a balance of 0, since an empty Sum is 0.
                account.Balance = items.Where(i => i.Account == account).Sum(i => i.ItemAmount);
            }
            // The second save writes the new balances.
            transactionDB.SubmitChanges();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // Raises PropertyChanged even when the value is unchanged; CallerMemberName supplies
            // the calling property's name.
            field = value;
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
