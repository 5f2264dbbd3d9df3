using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace ZhangZhongZhangBu.Model
{
    //项目实体

    public class TransactionDataContext : DataContext
    {
         //Pass the connection string to the base class.
        public TransactionDataContext(string connectionString)
            : base(connectionString)
        { }

        // Specify a table for the transaction items.
        public Table<TransactionItem> Items;

        // Specify a table for the transaction categories.
        public Table<TransactionCategory> Categories;

        // Specify a table for the accounts.
        public Table<TransactionAccount> Accounts;
    }

    /// <summary>
    /// One income, expense or transfer entry; amounts are signed, negative meaning money out of the
    /// account.
    /// </summary>
    [Table]
    public class TransactionItem : INotifyPropertyChanged, INotifyPropertyChanging
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangingEventHandler PropertyChanging;

        // Used to notify that a property is about to change
        private void NotifyPropertyChanging(string propertyName)
        {
            if (PropertyChanging != null)
            {
                PropertyChanging(this, new PropertyChangingEventArgs(propertyName));
            }
        }


        // Define item ID: private field, public property, and database column.
        private int _transactionItemId;
        /// <summary>
        /// The database assigns the identity, and AutoSync.OnInsert copies it back into this
        /// property after SubmitChanges.
        /// </summary>
        [Column(IsPrimaryKey = true, IsDbGenerated = true, DbType = "INT NOT NULL Identity", CanBeNull = false, AutoSync = AutoSync.OnInsert)]
        public int TransactionItemId
        {
            get
            {
                return _transactionItemId;
            }
            set
            {
                // Events fire only on a real change, so LINQ to SQL tracks and updates just the
                // columns that changed.
                if (_transactionItemId != value)
                {
                    NotifyPropertyChanging("TransactionItemId");
                    _transactionItemId = value;
                    NotifyPropertyChanged("TransactionItemId");
                }
            }
        }

        // Define item name: private field, public property, and database column.
        private string _itemName;
        [Column]
        public string ItemName
        {
            get
            {
                return _itemName;
            }
            set
            {
                if (_itemName != value)
                {
                    NotifyPropertyChanging("ItemName");
                    _itemName = value;
                    NotifyPropertyChanged("ItemName");
                }
            }
        }

        // Define item amount: private field, public property, and database column.
        private float _itemAmount;
        /// <summary>
        /// A float keeps about seven significant digits, so large or exact cent values can be
        /// rounded.
        /// </summary>
        [Column]
        public float ItemAmount
        {
            get
            {
                return _itemAmount;
            }
            set
            {
                if (_itemAmount != value)
                {
                    NotifyPropertyChanging("ItemAmount");
                    _itemAmount = value;
                    NotifyPropertyChanged("ItemAmount");
                }
            }
        }

        // Define item date: private field, public property, and database column.
        private DateTime _itemDate;
        [Column]
        public DateTime ItemDate
        {
            get
            {
                return _itemDate;
            }
            set
            {
                if (_itemDate != value)
                {
                    NotifyPropertyChanging("ItemDate");
                    _itemDate = value;
                    NotifyPropertyChanged("ItemDate");
                }
            }
        }

        // Define item notes: private field, public property, and database column.
        private string _itemNotes;
        [Column]
        public string ItemNotes
        {
            get
            {
                return _itemNotes;
            }
            set
            {
                if (_itemNotes != value)
                {
                    NotifyPropertyChanging("ItemNotes");
                    _itemNotes = value;
                    NotifyPropertyChanged("ItemNotes");
                }
            }
        }

        // Define item transfer status: private field, public property, and database column.
        private int _itemTransferId;
        /// <summary>
        /// 0 means a plain entry; AccountPage uses a non-zero value to route to the transfer
        /// editor.
        /// </summary>
        [Column]
        public int ItemTransferId
        {
            get
            {
                return _itemTransferId;
            }
            set
            {
                if (_itemTransferId != value)
                {
                    NotifyPropertyChanging("ItemTransferId");
                    _itemTransferId = value;
                    NotifyPropertyChanged("ItemTransferId");
                }
            }
        }

        // Define item transfer status: private field, public property, and database column.
        private int _itemTransferOtherAccountIndex;
        [Column]
        public int ItemTransferOtherAccountIndex
        {
            get
            {
                return _itemTransferOtherAccountIndex;
            }
            set
            {
                if (_itemTransferOtherAccountIndex != value)
                {
                    NotifyPropertyChanging("ItemTransferOtherAccountIndex");
                    _itemTransferOtherAccountIndex = value;
                    NotifyPropertyChanged("ItemTransferOtherAccountIndex");
                }
            }
        }

        // Define item transfer status: private field, public property, and database column.
        private string _itemTransferFlow;
        [Column]
        public string ItemTransferFlow
        {
            get
            {
                return _itemTransferFlow;
            }
            set
            {
                if (_itemTransferFlow != value)
                {
                    NotifyPropertyChanging("ItemTransferFlow");
                    _itemTransferFlow = value;
                    NotifyPropertyChanged("ItemTransferFlow");
                }
            }
        }

        // Internal column for the associated TransactionCategory ID value
        [Column]
        internal int _categoryId;

        // Entity reference, to identify the TransactionCategory "storage" table
        private EntityRef<TransactionCategory> _category;

        // Association, to describe the relationship between this key and that "storage" table
        [Association(Storage = "_category", ThisKey = "_categoryId", OtherKey = "Id", IsForeignKey = false)]
        public TransactionCategory Category
        {
            // Reading Category may trigger a deferred load through the EntityRef on first access.
            get { return _category.Entity; }
            // Unlike scalar setters, this always raises both events, even when the same category
            // is assigned again.
            set
            {
                NotifyPropertyChanging("Category");
                _category.Entity = value;

                // Setting null clears the reference but leaves _categoryId at its old value.
                if (value != null)
                {
                    _categoryId = value.Id;
                }

                NotifyPropertyChanged("Category");
            }
        }

        [Column]
        internal int _accountId;

        private EntityRef<TransactionAccount> _account;

        /// <summary>
        /// IsForeignKey is true here but false on Category, so only the account link is declared as
        /// the foreign key side.
        /// </summary>
        [Association(Storage = "_account", ThisKey = "_accountId", OtherKey = "Id", IsForeignKey = true)]
        public TransactionAccount Account
        {
            get { return _account.Entity; }
            set
            {
                NotifyPropertyChanging("Account");
                _account.Entity = value;

                // Setting null keeps the previous _accountId, as with Category.
                if (value != null)
                {
                    _accountId = value.Id;
                }

                NotifyPropertyChanged("Account");
            }
        }

        // Version column aids update performance.
        [Column(IsVersion = true)]
        private Binary _version;

        // Default constructor
        public TransactionItem()
        { }
    }

    /// <summary>
    /// An expense or income category; its Id order is relied on for list indexes in
    /// EditTransactionPage.
    /// </summary>
    [Table]
    public class TransactionCategory: INotifyPropertyChanged, INotifyPropertyChanging
    {
        // Define ID: private field, public property, and database column.
        private int _id;
        [Column(DbType = "INT NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id
        {
            get { return _id; }
            // Unlike TransactionItem, this setter notifies even when the value is unchanged.
            set
            {
                NotifyPropertyChanging("Id");
                _id = value;
                NotifyPropertyChanged("Id");
            }
        }

        // Define category name: private field, public property, and database column.
        private string _name;
        [Column]
        public string Name
        {
            get { return _name; }
            set
            {
                NotifyPropertyChanging("Name");
                _name = value;
                NotifyPropertyChanged("Name");
            }
        }

        // Define the entity set for the collection side of the relationship.
        private EntitySet<TransactionItem> _transactions;
        /// <summary>
        /// One category to many items, joined through TransactionItem._categoryId.
        /// </summary>
        [Association(Storage = "_transactions", OtherKey = "_categoryId", ThisKey = "Id")]
        public EntitySet<TransactionItem> Transactions
        {
            get { return _transactions; }
            set { _transactions.Assign(value); }
        }

        // Version column aids update performance.
        [Column(IsVersion = true)]
        private Binary _version;

        // Assign handlers for the add and remove operations, respectively.
        public TransactionCategory()
        {
            // The attach and detach callbacks keep each item's Category in step when items are
            // added to or removed from this set.
            _transactions = new EntitySet<TransactionItem>(
                new Action<TransactionItem>(attach_Transaction),
                new Action<TransactionItem>(detach_Transaction)
                );
        }

        // Called during an add operation
        private void attach_Transaction(TransactionItem transaction)
        {
            NotifyPropertyChanging("TransactionItem");
            transaction.Category = this;
        }

        // Called during a remove operation
        private void detach_Transaction(TransactionItem transaction)
        {
            NotifyPropertyChanging("TransactionItem");
            // Detaching sets Category to null, which clears the reference but not _categoryId.
            transaction.Category = null;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangingEventHandler PropertyChanging;
        private void NotifyPropertyChanging(string propertyName)
        {
            if (PropertyChanging != null)
            {
                PropertyChanging(this, new PropertyChangingEventArgs(propertyName));
            }
        }

    }

    /// <summary>
    /// An account holding entries; Balance is a stored column alongside the per-item amounts.
    /// </summary>
    [Table]
    public class TransactionAccount : INotifyPropertyChanged, INotifyPropertyChanging
    {
        // Define ID: private field, public property, and database column.
        private int _id;
        [Column(DbType = "INT NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id
        {
            get { return _id; }
            set
            {
                NotifyPropertyChanging("Id");
                _id = value;
                NotifyPropertyChanged("Id");
            }
        }

        // Define account name: private field, public property, and database column.
        private string _name;
        [Column]
        public string Name
        {
            get { return _name; }
            set
            {
                NotifyPropertyChanging("Name");
                _name = value;
                NotifyPropertyChanged("Name");
            }
        }

        // Define account notes: private field, public property, and database column.
        private string _notes;
        [Column]
        public string Notes
        {
            get { return _notes; }
            set
            {
                NotifyPropertyChanging("Notes");
                _notes = value;
                NotifyPropertyChanged("Notes");
            }
        }

        // Define account balance: private field, public property, and database column.
        private float _balance;
        /// <summary>
        /// Stored separately from the items, so it is accurate only where the code that writes
        /// items also updates it.
        /// </summary>
        [Column]
        public float Balance
        {
            get { return _balance; }
            set
            {
                NotifyPropertyChanging("Balance");
                _balance = value;
                NotifyPropertyChanged("Balance");
            }
        }

        // Define the entity set for the collection side of this relationship.
        private EntitySet<TransactionItem> _transactions;
        /// <summary>
        /// One account to many items, joined through TransactionItem._accountId.
        /// </summary>
        [Association(Storage = "_transactions", OtherKey = "_accountId", ThisKey = "Id")]
        public EntitySet<TransactionItem> Transactions
        {
            get { return _transactions; }
            set { _transactions.Assign(value); }
        }

        [Column(IsVersion = true)]
        private Binary _version;

        public TransactionAccount()
        {
            // Callbacks keep each item's Account reference in step with membership of this set.
            _transactions = new EntitySet<TransactionItem>(
                new Action<TransactionItem>(attach_Transaction),
                new Action<TransactionItem>(detach_Transaction)
                );
        }

        // Called during an add operation
        private void attach_Transaction(TransactionItem transaction)
        {
            NotifyPropertyChanging("TransactionItem");
            transaction.Account = this;
        }

        // Called during a remove operation
        private void detach_Transaction(TransactionItem transaction)
        {
            NotifyPropertyChanging("TransactionItem");
            transaction.Account = null;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangingEventHandler PropertyChanging;
        private void NotifyPropertyChanging(string propertyName)
        {
            if (PropertyChanging != null)
            {
                PropertyChanging(this, new PropertyChangingEventArgs(propertyName));
            }
        }
    }
}
