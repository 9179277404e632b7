/*
 * Read-side data access for the restaurant API. It checks users against UserMaster and loads
 * tables, menu items, waiters, categories, SpInfo entries and the order lines kept in
 * Transactiondb. Each method opens its own connection from "insAHMSConnString" and returns plain
 * model objects or lists. The Transactiondb queries first look up the active bill book and KOT
 * book from billbookmaster and kotbookmaster, then filter on those two numbers, so results always
 * refer to the books active at the time of the call. getKotItemsByTableNo and
 * updateKotItemsForTable also write, setting IsPrinted on the rows they match.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web.UI.WebControls;

namespace RBSApi.Models
{
    public class RestaurantService
    {
        /// <summary>
        /// Succeeds when at least one UserMaster row has Status 'False' and matches both the id and
        /// the password. The values go in as parameters, and a null field is sent as an empty
        /// string.
        /// </summary>
        public Boolean authenticateUser(User user)
        {
            bool is_user_authenticated = false;

            using (SqlConnection connection = new SqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["insAHMSConnString"].ConnectionString))
            {
                SqlCommand userCommand = new SqlCommand("Select UserMaster.UserId,UserMaster.Password from UserMaster where Status='False' AND UserMaster.UserId=@UserId AND UserMaster.Password=@Password ", connection);
                userCommand.Parameters.AddWithValue("@UserId", user.user_id ?? string.Empty);
                userCommand.Parameters.AddWithValue("@Password", user.password ?? string.Empty);

                connection.Open();

                using (SqlDataReader userDataReader = userCommand.ExecuteReader())
                {
                    // Any row found sets the flag. The row's contents are never read.
                    while (userDataReader.Read())
                    {
                        is_user_authenticated = true;
                    }
                    connection.Close();
                }

            }
            return is_user_authenticated;

        }

        /// <summary>
        /// The same test as authenticateUser without the password: the id must exist with Status
        /// 'False'. checkUserIdInHeader calls this once for every protected request.
        /// </summary>
        public Boolean isUserEnabled(string user_id)
        {
            bool is_user_enabled = false;

            using (SqlConnection connection = new SqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["insAHMSConnString"].ConnectionString))
            {
                SqlCommand userCommand = new SqlCommand("Select UserMaster.UserId,UserMaster.Password from UserMaster where Status='False' AND UserMaster.UserId=@UserId ", connection);
                userCommand.Parameters.AddWithValue("@UserId", user_id ?? string.Empty);

                connection.Open();

                using (SqlDataReader userDataReader = userCommand.ExecuteReader())
                {
                    while (userDataReader.Read())
                    {
                        is_user_enabled = true;
                    }
                    connection.Close();
                }

            }
            return is_user_enabled;

        }

        /// <summary>
        /// LEFT JOIN keeps tables whose LocationNo has no LocationMaster row. Their location name
        /// then comes back as DBNull, which ToString turns into an empty string.
        /// </summary>
        public List<Table> getLocationTable()
        {
            List<Table> tableList = new List<Table>();

            using (SqlConnection connection = new SqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["insAHMSConnString"].ConnectionString))
            {
                SqlCommand locationCommand = new SqlCommand("Select LocationTable.TableNo,LocationMaster.LocationName,LocationMaster.LocationNo from LocationTable LEFT JOIN LocationMaster on LocationMaster.LocationNo = LocationTable.LocationNo", connection);

                connection.Open();

                using (SqlDataReader locationDataReader = locationCommand.ExecuteReader())
                {
                    while (locationDataReader.Read())
                    {
                        tableList.Add(new Table()
                        {
                            Table_No = locationDataReader["TableNo"].ToString(),
                            Location_Name = locationDataReader["LocationName"].ToString(),
                            Location_No = locationDataReader["LocationNo"].ToString(),
                        });
                    }
                    connection.Close();
                }

            }
            return tableList;
        }

        /// <summary>
        /// Loads every ItemMaster row with its six rates and its subcategory and parent category.
        /// The LEFT JOINs keep items without a category, and those get category number 0 and empty
        /// names.
        /// </summary>
        public List<MenuItem> getMenuItems()
        {
            List<MenuItem> itemList = new List<MenuItem>();

            using (SqlConnection connection = new SqlConnection(ConfigurationManager.ConnectionStrings["insAHMSConnString"].ConnectionString))
            {
                SqlCommand itemCommand = new SqlCommand(@"Select ItemMaster.ItemNo,ItemMaster.ItemName,ItemMaster.CommonHall, ItemMaster.ACHall,ItemMaster.Rooms, ItemMaster.Parcel, ItemMaster.Swiggy, ItemMaster.Zomato, SubcategoryMaster.SubcategoryNo as CategoryNo, SubcategoryMaster.SubcategoryName as CategoryName, CategoryMaster.ParentCategoryNo as ParentCategoryNo, CategoryMaster.CategoryName as ParentCategoryName FROM ItemMaster LEFT JOIN SubcategoryMaster on SubcategoryMaster.SubcategoryNo = ItemMaster.SubcategoryNo LEFT JOIN CategoryMaster on CategoryMaster.ParentCategoryNo = ItemMaster.ParentCategoryNo", connection);

                connection.Open();

                using (SqlDataReader itemDataReader = itemCommand.ExecuteReader())
                {
                    while (itemDataReader.Read())
                    {
                        // The item number and every rate are parsed from text without a null
                        // check, so these columns must hold values for the row to load.
                        int item_no = int.Parse(itemDataReader["ItemNo"].ToString());
                        double ac_hall = double.Parse(itemDataReader["ACHall"].ToString());
                        double common_hall = double.Parse(itemDataReader["CommonHall"].ToString());
                        double parcel_rate = double.Parse(itemDataReader["Parcel"].ToString());
                        double room_rate = double.Parse(itemDataReader["Rooms"].ToString());
                        double swiggy_rate = double.Parse(itemDataReader["Swiggy"].ToString());
                        double zomato_rate = double.Parse(itemDataReader["Zomato"].ToString());
                        int subcategory_no = 0;
                        int parentcategory_no = 0;
                        // A missing category from the LEFT JOIN comes back as DBNull and is left
                        // at 0 instead of being parsed.
                        if (itemDataReader["CategoryNo"] != DBNull.Value)
                        {
                            subcategory_no = int.Parse(itemDataReader["CategoryNo"].ToString());
                        }
                        if (itemDataReader["ParentCategoryNo"] != DBNull.Value)
                        {
                            parentcategory_no = int.Parse(itemDataReader["ParentCategoryNo"].ToString());
                        }

                        itemList.Add(new MenuItem
                        {
                            id = item_no,
                            Food_Name = itemDataReader["ItemName"].ToString(),
                            Common_Hall_Rate = common_hall,
                            AC_Hall_Rate = ac_hall,
                            Parcel_Rate = parcel_rate,
                            Room_Rate = room_rate,
                            Swiggy_Rate = swiggy_rate,
                            Zomato_Rate = zomato_rate,
                            Subcategory_No = subcategory_no,
                            Parentcategory_No = parentcategory_no,
                            Subcategory_Name = itemDataReader["CategoryName"].ToString(),
                            Parentcategory_Name = itemDataReader["ParentCategoryName"].ToString()
                        });
                    }
                    connection.Close();
                }

            }
            return itemList;

        }



        /// <summary>
        /// Returns every WaiterMaster row as a Waiter. WaiterNo must hold an integer, or int.Parse
        /// throws.
        /// </summary>
        public List<Waiter> getWaiters()
        {
            List<Waiter> waiterList = new List<Waiter>();

            using (SqlConnection connection = new SqlConnection(ConfigurationManager.ConnectionStrings["insAHMSConnString"].ConnectionString))
            {
                SqlCommand waiterCommand = new SqlCommand(@"Select WaiterMaster.WaiterNo,WaiterMaster.WaiterName From WaiterMaster", connection);

                connection.Open();

                using (SqlDataReader waiterDataReader = waiterCommand.ExecuteReader())
                {
                    while (waiterDataReader.Read())
                    {
                        int waiterno = int.Parse(waiterDataReader["WaiterNo"].ToString());
                        string wname = waiterDataReader["WaiterName"].ToString();
                       

                        waiterList.Add(new Waiter
                        {
                            WaiterNo = waiterno,
                            WaiterName = wname,
                            
                        });
                    }
                    connection.Close();
                }

            }
            return waiterList;

        }

        /// <summary>
        /// Reads SubcategoryMaster, not CategoryMaster. It renames the columns so the result lines
        /// up with the CategoryNo and CategoryName values used in getMenuItems.
        /// </summary>
        public List<Category> getMenuItemCategories()
        {
            List<Category> categoryList = new List<Category>();
            

            using (SqlConnection connection = new SqlConnection(ConfigurationManager.ConnectionStrings["insAHMSConnString"].ConnectionString))
            {
                SqlCommand categoryCommand = new SqlCommand(@"Select SubcategoryNo as CategoryNo, SubcategoryName as CategoryName FROM SubcategoryMaster ", connection);

                connection.Open();

                using (SqlDataReader categoryDataReader = categoryCommand.ExecuteReader())
                {
                    while (categoryDataReader.Read())
                    {
                        int category_no = int.Parse(categoryDataReader["CategoryNo"].ToString());
                        categoryList.Add(new Category
                        {
                            Category_No = category_no,
                            Category_Name = categoryDataReader["CategoryName"].ToString(),
                        });
                    }
                    connection.Close();
                }

            }
            return categoryList;

        }

        /// <summary>
        /// Lists the distinct tables that have rows with Active 'False' in the active bill and KOT
        /// books, ordered by table number, with their location.
        /// </summary>
        public List<Table> getUsedTableList()
        {
            int bill_book = 0;
            int kot_book = 0;
            List<Table> tableList = new List<Table>();

            using (SqlConnection connection = new SqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["insAHMSConnString"].ConnectionString))
            {
                connection.Open();

                // ExecuteScalar takes the first active row. If none is active it returns null, and
                // Convert.ToInt32(null) gives 0, so the later query then filters on book 0.
                using (SqlCommand billBookCommandForDefBillNo = new SqlCommand("select BillBook from billbookmaster where active= 'true'", connection))
                {
                    bill_book = Convert.ToInt32(billBookCommandForDefBillNo.ExecuteScalar());
                }
                using (SqlCommand kotBookCommandForDefKotBook = new SqlCommand("select KOTBook from kotbookmaster where active= 'true'", connection))
                {
                    kot_book = Convert.ToInt32(kotBookCommandForDefKotBook.ExecuteScalar());
                }

                // The two book numbers are integers from Convert.ToInt32 and are placed straight
                // into the SQL text.
                SqlCommand locateTableCommand = new SqlCommand(@"SELECT DISTINCT(TableNo) as Table_Number,Transactiondb.LocationNo, LocationMaster.LocationName FROM Transactiondb LEFT JOIN LocationMaster ON LocationMaster.LocationNo = Transactiondb.LocationNo WHERE Active = 'False' AND BillBook = " + bill_book+" AND KOTBook = " + kot_book+" ORDER BY TableNo ASC", connection);

                using (SqlDataReader tableDataReader = locateTableCommand.ExecuteReader())
                {
                    while (tableDataReader.Read())
                    {
                        tableList.Add(new Table()
                        {
                            Table_No = tableDataReader["Table_Number"].ToString(),
                            Location_No = tableDataReader["LocationNo"].ToString(),
                            Location_Name = tableDataReader["LocationName"].ToString(),
                        });
                    }
                    connection.Close();
                }

            }
            return tableList;
        }

        /// <summary>
        /// Returns every named line, where ItemName is not null, on the given table's open rows in
        /// the active books, printed or not. Each numeric and boolean column is parsed from text
        /// and must not be null.
        /// </summary>
        public List<OrderLineItem> getUsedTableItemList(string tableNo)
        {
            int bill_book = 0;
            int kot_book = 0;
            List<OrderLineItem> orderLineItemList = new List<OrderLineItem>();

            using (SqlConnection connection = new SqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["insAHMSConnString"].ConnectionString))
            {
                connection.Open();

                using (SqlCommand billBookCommandForDefBillNo = new SqlCommand("select BillBook from billbookmaster where active= 'true'", connection))
                {
                    bill_book = Convert.ToInt32(billBookCommandForDefBillNo.ExecuteScalar());
                }
                using (SqlCommand kotBookCommandForDefKotBook = new SqlCommand("select KOTBook from kotbookmaster where active= 'true'", connection))
                {
                    kot_book = Convert.ToInt32(kotBookCommandForDefKotBook.ExecuteScalar());
                }

                // The table number is passed as a parameter, and a null tableNo becomes an empty
                // string.
                SqlCommand locateTableCommand = new SqlCommand("SELECT * FROM Transactiondb WHERE TableNo = @TableNo AND Active = 'False' AND BillBook = "+bill_book+" AND KOTBook = "+kot_book+" AND ItemName  IS NOT NULL ORDER BY TableNo ASC", connection);
                locateTableCommand.Parameters.AddWithValue("@TableNo", tableNo ?? string.Empty);

                using (SqlDataReader tableDataReader = locateTableCommand.ExecuteReader())
                {
                    while (tableDataReader.Read())
                    {
                        int item_no = int.Parse(tableDataReader["ItemNo"].ToString());
                        int quantity = int.Parse(tableDataReader["Quantity"].ToString());
                        int kot_no = int.Parse(tableDataReader["KOTNo"].ToString());
                        double mrp = double.Parse(tableDataReader["Price"].ToString());
                        bool is_printed = bool.Parse(tableDataReader["IsPrinted"].ToString()); 
                        int trans_no = int.Parse(tableDataReader["TransactionNo"].ToString()); 

                        int subcategory = int.Parse(tableDataReader["SubcategoryNo"].ToString());


                        orderLineItemList.Add(new OrderLineItem()
                        {
                            item_no = item_no,
                            item_name = tableDataReader["ItemName"].ToString(),
                            mrp= mrp,
                            quantity = quantity,
                            kot_no = kot_no,
                            special_info = tableDataReader["SpInfo"].ToString(),
                            transaction_no = trans_no,
                            is_printed = is_printed,
                            table_no = tableDataReader["TableNo"].ToString(),
                            subcategory_no = subcategory
                        });
                    }
                    connection.Close();
                }

            }
            return orderLineItemList;
        }

        /// <summary>
        /// Finds the KOT number of the table's open rows, where Active is 'False', in the active
        /// books. It returns 0 when the table has none, which nextKOTNoForTable reads as "start a
        /// new KOT".
        /// </summary>
        public int getKotNoByTableNo(string tableNo)
        {
            int kotNo = 0;
            int bill_book = 0;
            int kot_book = 0;

            using (SqlConnection connection = new SqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["insAHMSConnString"].ConnectionString))
            {
                connection.Open();
                using (SqlCommand billBookCommandForDefBillNo = new SqlCommand("select BillBook from billbookmaster where active= 'true'", connection))
                {
                    bill_book = Convert.ToInt32(billBookCommandForDefBillNo.ExecuteScalar());
                }
                using (SqlCommand kotBookCommandForDefKotBook = new SqlCommand("select KOTBook from kotbookmaster where active= 'true'", connection))
                {
                    kot_book = Convert.ToInt32(kotBookCommandForDefKotBook.ExecuteScalar());
                }
                using (SqlCommand getKotNoByTableNoCommand = new SqlCommand("select KOTNo from transactiondb where BIllBook=" + bill_book + " and KOTBook=" + kot_book + " and TableNo=@TableNo and Active='False'", connection))
                {
                    getKotNoByTableNoCommand.Parameters.AddWithValue("@TableNo", tableNo ?? string.Empty);
                    object kot = getKotNoByTableNoCommand.ExecuteScalar();
                    // ExecuteScalar gives null when no row matches. If several rows match, it
                    // takes the KOTNo of the first row returned.
                    if (kot != null)
                    {
                        kotNo = Convert.ToInt32(kot);
                    }
                }
                connection.Close();
            }
            return kotNo;
        }

        /// <summary>
        /// Returns the highest KOT number in the active KOT and bill books across all rows, open or
        /// closed. It returns 0 when the books have no rows yet.
        /// </summary>
        public int getMaxKotNo()
        {
            int kotNo = 0;
            int bill_book = 0;
            int kot_book = 0;
            using (SqlConnection connection = new SqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["insAHMSConnString"].ConnectionString))
            {
                connection.Open();
                using (SqlCommand billBookCommandForDefBillNo = new SqlCommand("select BillBook from billbookmaster where active= 'true'", connection))
                {
                    bill_book = Convert.ToInt32(billBookCommandForDefBillNo.ExecuteScalar());
                }
                using (SqlCommand kotBookCommandForDefKotBook = new SqlCommand("select KOTBook from kotbookmaster where active= 'true'", connection))
                {
                    kot_book = Convert.ToInt32(kotBookCommandForDefKotBook.ExecuteScalar());
                }
                using (SqlCommand getMaxKotNoCommand = new SqlCommand("Select max(KOTNo) as KOTNo from Transactiondb where KOTBook = " + kot_book + " and BillBook = " + bill_book, connection))
                {
                    object kot = getMaxKotNoCommand.ExecuteScalar();
                    // MAX over no rows returns one row holding NULL, so the value is DBNull rather
                    // than null.
                    if (kot != System.DBNull.Value)
                    {
                        kotNo = Convert.ToInt32(kot);
                    }
                }
                connection.Close();
            }
            return kotNo;
        }

        /// <summary>
        /// Loads the table's unprinted, named lines for one KOT in the active books, then marks
        /// that KOT's rows printed. The result has four lists: all lines under "order_line_items",
        /// and lines split by ParentCategoryNo 1, 2 and 3. Lines with any other parent category
        /// appear only in the full list.
        /// </summary>
        public Dictionary<string, List<OrderLineItem>> getKotItemsByTableNo(string tableNo, int kot_no)
        {
            int bill_book = 0;
            int kot_book = 0;
            List<OrderLineItem> order_line_items = new List<OrderLineItem>();
            List<OrderLineItem> catone_items = new List<OrderLineItem>();
            List<OrderLineItem> cattwo_items = new List<OrderLineItem>();
            List<OrderLineItem> catthree_items = new List<OrderLineItem>();
            Dictionary<string, List<OrderLineItem>> orderDictionary = new Dictionary<string, List<OrderLineItem>>();

            using (SqlConnection connection = new SqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["insAHMSConnString"].ConnectionString))
            {
                connection.Open();
                using (SqlCommand billBookCommandForDefBillNo = new SqlCommand("select BillBook from billbookmaster where active= 'true'", connection))
                {
                    bill_book = Convert.ToInt32(billBookCommandForDefBillNo.ExecuteScalar());
                }
                using (SqlCommand kotBookCommandForDefKotBook = new SqlCommand("select KOTBook from kotbookmaster where active= 'true'", connection))
                {
                    kot_book = Convert.ToInt32(kotBookCommandForDefKotBook.ExecuteScalar());
                }
                // Sorted by ItemNo, so each list keeps that order.
                using (SqlCommand itemCommand = new SqlCommand("SELECT * FROM TransactionDb WHERE TableNo =@TableNo  AND KOTNo="+kot_no+" AND BillBook="+bill_book+" AND KOTBook="+kot_book+" AND IsPrinted = 'false' AND ItemName IS NOT NULL ORDER BY ItemNo ASC", connection))
                {
                    itemCommand.Parameters.AddWithValue("@TableNo", tableNo ?? string.Empty);
                    using (SqlDataReader itemDataReader = itemCommand.ExecuteReader())
                    {
                        while (itemDataReader.Read())
                        {
                            int item_no = int.Parse(itemDataReader["ItemNo"].ToString());
                            int quantity = int.Parse(itemDataReader["Quantity"].ToString());
                            int kot = int.Parse(itemDataReader["KOTNo"].ToString());
                            double price = double.Parse(itemDataReader["Price"].ToString());

                            int trans_no = int.Parse(itemDataReader["TransactionNo"].ToString());

                            int subcategory = int.Parse(itemDataReader["SubcategoryNo"].ToString());
                            // ParentCategoryNo is parsed without a null check and decides which
                            // extra list gets the line. For example, a line with ParentCategoryNo
                            // 2 is added to both order_line_items and cattwo_items.
                            int parent_category = int.Parse(itemDataReader["ParentCategoryNo"].ToString());


                            order_line_items.Add(new OrderLineItem()
                            {
                                item_no = item_no,
                                item_name = itemDataReader["ItemName"].ToString(),
                                mrp = price,
                                quantity = quantity,
                                kot_no = kot,
                                special_info = itemDataReader["SpInfo"].ToString(),
                                transaction_no = trans_no,
                                subcategory_no = subcategory
                            });

                            if (parent_category == 1)
                            {
                                // Each category list gets its own new OrderLineItem, built from
                                // the same values as the one in the full list.
                                catone_items.Add(new OrderLineItem()
                                {
                                    item_no = item_no,
                                    item_name = itemDataReader["ItemName"].ToString(),
                                    mrp = price,
                                    quantity = quantity,
                                    kot_no = kot,
                                    special_info = itemDataReader["SpInfo"].ToString(),
                                    transaction_no = trans_no,
                                    subcategory_no = subcategory
                                });

                            }
                            else if (parent_category == 2)
                            {

                                cattwo_items.Add(new OrderLineItem()
                                {
                                    item_no = item_no,
                                    item_name = itemDataReader["ItemName"].ToString(),
                                    mrp = price,
                                    quantity = quantity,
                                    kot_no = kot,
                                    special_info = itemDataReader["SpInfo"].ToString(),
                                    transaction_no = trans_no,
                                    subcategory_no = subcategory
                                });
                            }
                            else if (parent_category == 3)
                            {
                                catthree_items.Add(new OrderLineItem()
                                {
                                    item_no = item_no,
                                    item_name = itemDataReader["ItemName"].ToString(),
                                    mrp = price,
                                    quantity = quantity,
                                    kot_no = kot,
                                    special_info = itemDataReader["SpInfo"].ToString(),
                                    transaction_no = trans_no,
                                    subcategory_no = subcategory
                                });
                            }
                            


                        }

                    }
                }

                // update the transaction items and mark as printed
                using (SqlCommand itemUpdateCommand = new SqlCommand("UPDATE TransactionDb SET IsPrinted = 'true' WHERE TableNo =@TableNo  AND KOTNo=" + kot_no + " AND BillBook=" + bill_book + " AND KOTBook=" + kot_book, connection))
                {
                    // The update runs after the reader is disposed and uses the same parameter
                    // name. It does not filter on IsPrinted or ItemName, so it marks every row for
                    // that table and KOT. A second call for the same KOT returns empty lists
                    // unless new unprinted rows arrive in between.
                    itemUpdateCommand.Parameters.AddWithValue("@TableNo", tableNo ?? string.Empty);

                    itemUpdateCommand.ExecuteNonQuery();
                }

                connection.Close();
            }

            // All four keys are always present, even when a list is empty.
            orderDictionary.Add("order_line_items", order_line_items);
            orderDictionary.Add("catone_items", catone_items);
            orderDictionary.Add("cattwo_items", cattwo_items);
            orderDictionary.Add("catthree_items", catthree_items);


            return orderDictionary;
        }

        /// <summary>
        /// Marks chosen transactions of a table's open rows as printed. transactionNos is a
        /// comma-separated list of integers. It returns true when at least one row changed, and
        /// false on bad input, on any database error, or when nothing matched.
        /// </summary>
        public Boolean updateKotItemsForTable(string tableNo, string transactionNos)
        {
            int bill_book = 0;
            int kot_book = 0;
            int rowsAffected = 0;

            string connectionString = ConfigurationManager.ConnectionStrings["insAHMSConnString"].ConnectionString;

            List<string> transactionNoParameters = new List<string>();
            List<int> transactionNoValues = new List<int>();
            // Every entry must parse as an integer after trimming, or the method returns false
            // before any database work. A null or empty input splits into one empty entry and also
            // fails. For example, "12, 15" yields @TransactionNo0 = 12 and @TransactionNo1 = 15.
            foreach (string transactionNo in (transactionNos ?? string.Empty).Split(','))
            {
                int transactionNoValue;
                if (!int.TryParse(transactionNo.Trim(), out transactionNoValue))
                {
                    return false;
                }
                // Parameter names are numbered by position, so the IN list holds only parameter
                // placeholders and never the raw input.
                transactionNoParameters.Add("@TransactionNo" + transactionNoValues.Count);
                transactionNoValues.Add(transactionNoValue);
            }

            // Any exception while connecting or querying is caught and turned into false. The
            // caller cannot tell it apart from "no rows updated".
            try
            {
                using (SqlConnection connection = new SqlConnection(connectionString))
                {
                    connection.Open();
                    using (SqlCommand billBookCommandForDefBillNo = new SqlCommand("select BillBook from billbookmaster where active= 'true'", connection))
                    {
                        bill_book = Convert.ToInt32(billBookCommandForDefBillNo.ExecuteScalar());
                    }
                    using (SqlCommand kotBookCommandForDefKotBook = new SqlCommand("select KOTBook from kotbookmaster where active= 'true'", connection))
                    {
                        kot_book = Convert.ToInt32(kotBookCommandForDefKotBook.ExecuteScalar());
                    }

                    // update the transaction items and mark as printed
                    SqlCommand itemUpdateCommand = new SqlCommand(@"UPDATE transactiondb SET IsPrinted = 'true' WHERE Active = @Active AND  TableNo = @TableNo AND  BillBook = @BillBook AND KOTBook = @KOTBook AND   TransactionNo IN  (" + string.Join(",", transactionNoParameters) + ")", connection);
                    itemUpdateCommand.CommandType = System.Data.CommandType.Text;

                    //Add parameters to the Update command
                    itemUpdateCommand.Parameters.AddWithValue("@Active", "False");


                    // Unlike the other methods, tableNo is passed as given, with no empty-string
                    // fallback.
                    itemUpdateCommand.Parameters.AddWithValue("@TableNo", tableNo);
                    itemUpdateCommand.Parameters.AddWithValue("@BillBook", bill_book);
                    itemUpdateCommand.Parameters.AddWithValue("@KOTBook", kot_book);
                    for (int i = 0; i < transactionNoValues.Count; i++)
                    {
                        itemUpdateCommand.Parameters.AddWithValue(transactionNoParameters[i], transactionNoValues[i]);
                    }
                    rowsAffected = itemUpdateCommand.ExecuteNonQuery();
                }
            }
            catch (System.Exception ex)
            {
                return false;
            }
            // rowsAffected stays 0 when the update matched nothing, so this returns false.
            if (rowsAffected > 0)
            {
                return true;
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// Returns all SpInfoMaster rows. The id column must hold an integer, or int.Parse throws.
        /// </summary>
        public List<SpInfo> getSpInfoList()
        {
            List<SpInfo> spInfoList = new List<SpInfo>();
            using (SqlConnection connection = new SqlConnection(ConfigurationManager.ConnectionStrings["insAHMSConnString"].ConnectionString))
            {
                SqlCommand spInfoCommand = new SqlCommand(@"Select id,SpInfo from SpInfoMaster", connection);

                connection.Open();

                using (SqlDataReader spInfoDataReader = spInfoCommand.ExecuteReader())
                {
                    while (spInfoDataReader.Read())
                    {
                        int id = int.Parse(spInfoDataReader["id"].ToString());
                        spInfoList.Add(new SpInfo
                        {
                            id = id,
                            SpecialInfo = spInfoDataReader["SpInfo"].ToString(),
                        });
                    }
                    connection.Close();
                }

            }
            return spInfoList;
        }
    }
}
