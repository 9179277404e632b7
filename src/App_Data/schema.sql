-- The SQL Server tables that RBSApi reads and writes (database insAHMS).

CREATE TABLE UserMaster (
    UserId nvarchar(50) NOT NULL PRIMARY KEY,
    Password nvarchar(50) NOT NULL,
    Status bit NOT NULL
);

CREATE TABLE LocationMaster (
    LocationNo int NOT NULL PRIMARY KEY,
    LocationName nvarchar(50) NOT NULL
);

CREATE TABLE LocationTable (
    TableNo nvarchar(10) NOT NULL PRIMARY KEY,
    LocationNo int NOT NULL
);

CREATE TABLE CategoryMaster (
    ParentCategoryNo int NOT NULL PRIMARY KEY,
    CategoryName nvarchar(50) NOT NULL
);

CREATE TABLE SubcategoryMaster (
    SubcategoryNo int NOT NULL PRIMARY KEY,
    SubcategoryName nvarchar(50) NOT NULL
);

CREATE TABLE ItemMaster (
    ItemNo int NOT NULL PRIMARY KEY,
    ItemName nvarchar(100) NOT NULL,
    CommonHall float NOT NULL,
    ACHall float NOT NULL,
    Rooms float NOT NULL,
    Parcel float NOT NULL,
    Swiggy float NOT NULL,
    Zomato float NOT NULL,
    SubcategoryNo int NULL,
    ParentCategoryNo int NULL,
    IsLive bit NOT NULL
);

CREATE TABLE WaiterMaster (
    WaiterNo int NOT NULL PRIMARY KEY,
    WaiterName nvarchar(50) NOT NULL
);

CREATE TABLE BillBookMaster (
    BillBook int NOT NULL PRIMARY KEY,
    Active bit NOT NULL
);

CREATE TABLE KOTBookMaster (
    KOTBook int NOT NULL PRIMARY KEY,
    Active bit NOT NULL
);

CREATE TABLE TransactionDb (
    TransactionNo int NOT NULL PRIMARY KEY,
    BillBook int NOT NULL,
    KOTBook int NOT NULL,
    KOTNo int NOT NULL,
    TableNo nvarchar(10) NOT NULL,
    LocationNo int NOT NULL,
    ItemNo int NOT NULL,
    ItemName nvarchar(100) NULL,
    Price float NOT NULL,
    Quantity int NOT NULL,
    Total float NOT NULL,
    Active bit NOT NULL,
    Date datetime NOT NULL,
    IsPrinted bit NOT NULL,
    SpInfo nvarchar(200) NULL,
    SubcategoryNo int NOT NULL,
    UserId nvarchar(50) NULL,
    ParentCategoryNo int NOT NULL,
    DiscPerc float NOT NULL,
    Covers int NOT NULL
);

CREATE TABLE RejectedItem (
    TransactionNo int NOT NULL,
    BillBook int NOT NULL,
    KOTBook int NOT NULL,
    KOTNo int NOT NULL,
    TableNo nvarchar(10) NOT NULL,
    LocationNo int NOT NULL,
    ItemNo int NOT NULL,
    ItemName nvarchar(100) NULL,
    Price float NOT NULL,
    Quantity int NOT NULL,
    Total float NOT NULL,
    Active bit NOT NULL,
    Date datetime NOT NULL,
    IsPrinted bit NOT NULL,
    SpInfo nvarchar(200) NULL,
    SubcategoryNo int NOT NULL,
    UserId nvarchar(50) NULL,
    ParentCategoryNo int NOT NULL,
    DiscPerc float NOT NULL,
    Covers int NOT NULL
);

CREATE TABLE SpInfoMaster (
    id int IDENTITY(1,1) PRIMARY KEY,
    SpInfo nvarchar(200) NOT NULL
);

CREATE TABLE CustomerMaster (
    CustomerCode int NOT NULL PRIMARY KEY,
    CustomerName nvarchar(100) NULL,
    Mobile nvarchar(20) NULL,
    ServiceStars int NULL,
    FoodStars int NULL,
    Recommended bit NULL
);
