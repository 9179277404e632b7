-- A small sample restaurant for the SQL Server stand-in.

INSERT INTO UserMaster (UserId, Password, Status) VALUES ('admin', 'admin123', 'False');
INSERT INTO UserMaster (UserId, Password, Status) VALUES ('olduser', 'old123', 'True');

INSERT INTO LocationMaster (LocationNo, LocationName) VALUES (1, 'Common Hall');
INSERT INTO LocationMaster (LocationNo, LocationName) VALUES (2, 'AC Hall');
INSERT INTO LocationMaster (LocationNo, LocationName) VALUES (3, 'Parcel');

INSERT INTO LocationTable (TableNo, LocationNo) VALUES ('1', 1);
INSERT INTO LocationTable (TableNo, LocationNo) VALUES ('2', 1);
INSERT INTO LocationTable (TableNo, LocationNo) VALUES ('3', 1);
INSERT INTO LocationTable (TableNo, LocationNo) VALUES ('4', 1);
INSERT INTO LocationTable (TableNo, LocationNo) VALUES ('11', 2);
INSERT INTO LocationTable (TableNo, LocationNo) VALUES ('12', 2);
INSERT INTO LocationTable (TableNo, LocationNo) VALUES ('13', 2);
INSERT INTO LocationTable (TableNo, LocationNo) VALUES ('P1', 3);
INSERT INTO LocationTable (TableNo, LocationNo) VALUES ('P2', 3);

INSERT INTO WaiterMaster (WaiterNo, WaiterName) VALUES (1, 'Ramesh');
INSERT INTO WaiterMaster (WaiterNo, WaiterName) VALUES (2, 'Suresh');
INSERT INTO WaiterMaster (WaiterNo, WaiterName) VALUES (3, 'Anita');

INSERT INTO CategoryMaster (ParentCategoryNo, CategoryName) VALUES (1, 'Kitchen');
INSERT INTO CategoryMaster (ParentCategoryNo, CategoryName) VALUES (2, 'Tandoor');
INSERT INTO CategoryMaster (ParentCategoryNo, CategoryName) VALUES (3, 'Beverages');

INSERT INTO SubcategoryMaster (SubcategoryNo, SubcategoryName) VALUES (1, 'Starters');
INSERT INTO SubcategoryMaster (SubcategoryNo, SubcategoryName) VALUES (2, 'Main Course');
INSERT INTO SubcategoryMaster (SubcategoryNo, SubcategoryName) VALUES (3, 'Breads');
INSERT INTO SubcategoryMaster (SubcategoryNo, SubcategoryName) VALUES (4, 'Drinks');

INSERT INTO ItemMaster (ItemNo, ItemName, CommonHall, ACHall, Rooms, Parcel, Swiggy, Zomato, SubcategoryNo, ParentCategoryNo, IsLive)
    VALUES (1, 'Veg Manchurian', 150, 170, 180, 150, 190, 190, 1, 1, 'True');
INSERT INTO ItemMaster (ItemNo, ItemName, CommonHall, ACHall, Rooms, Parcel, Swiggy, Zomato, SubcategoryNo, ParentCategoryNo, IsLive)
    VALUES (2, 'Paneer Tikka', 220, 250, 260, 220, 280, 280, 1, 2, 'True');
INSERT INTO ItemMaster (ItemNo, ItemName, CommonHall, ACHall, Rooms, Parcel, Swiggy, Zomato, SubcategoryNo, ParentCategoryNo, IsLive)
    VALUES (3, 'Dal Makhani', 180, 200, 210, 180, 230, 230, 2, 1, 'True');
INSERT INTO ItemMaster (ItemNo, ItemName, CommonHall, ACHall, Rooms, Parcel, Swiggy, Zomato, SubcategoryNo, ParentCategoryNo, IsLive)
    VALUES (4, 'Butter Naan', 40, 45, 50, 40, 55, 55, 3, 2, 'True');
INSERT INTO ItemMaster (ItemNo, ItemName, CommonHall, ACHall, Rooms, Parcel, Swiggy, Zomato, SubcategoryNo, ParentCategoryNo, IsLive)
    VALUES (5, 'Masala Chaas', 50, 60, 60, 50, 70, 70, 4, 3, 'True');
INSERT INTO ItemMaster (ItemNo, ItemName, CommonHall, ACHall, Rooms, Parcel, Swiggy, Zomato, SubcategoryNo, ParentCategoryNo, IsLive)
    VALUES (6, 'Fresh Lime Soda', 60, 70, 70, 60, 80, 80, 4, 3, 'False');

INSERT INTO BillBookMaster (BillBook, Active) VALUES (1, 'False');
INSERT INTO BillBookMaster (BillBook, Active) VALUES (2, 'True');
INSERT INTO KOTBookMaster (KOTBook, Active) VALUES (1, 'False');
INSERT INTO KOTBookMaster (KOTBook, Active) VALUES (2, 'True');

INSERT INTO SpInfoMaster (SpInfo) VALUES ('Less spicy');
INSERT INTO SpInfoMaster (SpInfo) VALUES ('No onion');
INSERT INTO SpInfoMaster (SpInfo) VALUES ('Extra butter');
