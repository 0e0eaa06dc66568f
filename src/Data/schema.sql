CREATE TABLE Industry (IndustryID INTEGER PRIMARY KEY, IndustryName TEXT NOT NULL);
CREATE TABLE NoOfEmployee (NoOfEmployeeID INTEGER PRIMARY KEY, NoOfEmployee TEXT NOT NULL);
CREATE TABLE Company (
    CompanyID TEXT PRIMARY KEY, CompanyName TEXT, Address TEXT, City TEXT, State TEXT, Country TEXT, ZipCode TEXT,
    Website TEXT, PhoneNumber TEXT, IndustryID INTEGER, NoOfEmployeeID INTEGER, Image TEXT,
    CreatedDate TEXT DEFAULT CURRENT_TIMESTAMP, ModifiedBy TEXT, ModifiedDate TEXT);
CREATE TABLE Users (
    Id TEXT PRIMARY KEY, FirstName TEXT, LastName TEXT, EmailID TEXT NOT NULL UNIQUE COLLATE NOCASE, Password TEXT,
    MobileNumber TEXT, DOB TEXT, Gender TEXT, EmailTempKey TEXT, CompanyID TEXT, ProfileImage TEXT,
    CreatedDate TEXT DEFAULT CURRENT_TIMESTAMP);
CREATE TABLE CompanyUser (CompanyID TEXT, UserID TEXT, IsActive INTEGER DEFAULT 1, PRIMARY KEY (CompanyID, UserID));
CREATE TABLE Groups (GroupID TEXT PRIMARY KEY, CompanyID TEXT, GroupName TEXT, IsActive INTEGER DEFAULT 1, CreatedDate TEXT DEFAULT CURRENT_TIMESTAMP);
CREATE TABLE GroupUser (GroupID TEXT, UserID TEXT, IsActive INTEGER DEFAULT 1, PRIMARY KEY (GroupID, UserID));
CREATE TABLE Product (ProductID TEXT PRIMARY KEY, ProductName TEXT, Logo TEXT, Price REAL);
CREATE TABLE CompanyProduct (CompanyID TEXT, ProductID TEXT, IsActive INTEGER DEFAULT 1, PRIMARY KEY (CompanyID, ProductID));
CREATE TABLE Orders (
    OrderID TEXT PRIMARY KEY, CompanyID TEXT, PurchaseOrderID TEXT, InvoiceNumber TEXT, AdminFee REAL, GrandTotal REAL,
    Status INTEGER DEFAULT 0, CreatedBy TEXT, CreatedDate TEXT DEFAULT CURRENT_TIMESTAMP, PaidBy TEXT, PaidDate TEXT);
CREATE TABLE OrderLine (OrderID TEXT, ProductID TEXT, Quantity INTEGER, UnitPrice REAL, TotalAmount REAL);
CREATE TABLE PaymentLog (
    RefID TEXT, UserId TEXT, ReceiverID TEXT, Status TEXT, Paid INTEGER, Amount INTEGER, Currency TEXT, FailureMessage TEXT,
    ReceiptNumber TEXT, SellerMessage TEXT, NetworkStatus TEXT, RiskLevel TEXT, OutcomeType TEXT,
    CreatedDate TEXT DEFAULT CURRENT_TIMESTAMP);
CREATE TABLE SavedCard (CustomerId TEXT PRIMARY KEY, UserID TEXT, Name TEXT, Brand TEXT, Last4 TEXT, ExpMonth INTEGER, ExpYear INTEGER);
CREATE TABLE InventoryUser (
    InventoryID TEXT, ProductID TEXT, UserID TEXT, GroupID TEXT, BatchID TEXT, IsActive INTEGER DEFAULT 1, CreatedBy TEXT,
    CreatedDate TEXT DEFAULT CURRENT_TIMESTAMP, PRIMARY KEY (InventoryID, ProductID, UserID));
CREATE TABLE GiftCard (
    CompanyID TEXT, InventoryID TEXT, ProductID TEXT, ProductName TEXT, UnitPrice REAL, UserID TEXT, FirstName TEXT,
    LastName TEXT, EmailID TEXT, SentBy TEXT, SentDate TEXT DEFAULT CURRENT_TIMESTAMP);

INSERT INTO Industry VALUES (1, 'Healthcare'), (2, 'Retail'), (3, 'Technology'), (4, 'Finance'), (5, 'Other');
INSERT INTO NoOfEmployee VALUES (1, '1-10'), (2, '11-50'), (3, '51-200'), (4, '201+');
INSERT INTO Product VALUES
    ('6f1c0a52-1d1e-4c55-9a0e-3b7a4c2f0001', 'Coffee Card', 'coffee.png', 25),
    ('6f1c0a52-1d1e-4c55-9a0e-3b7a4c2f0002', 'Book Card', 'book.png', 50),
    ('6f1c0a52-1d1e-4c55-9a0e-3b7a4c2f0003', 'Dining Card', 'dining.png', 100);
