/*
 * Reads and writes table-order lines, customer feedback and SpInfoMaster entries in SQL Server,
 * and each method opens its own connection from the insAHMSConnString setting inside a using
 * block. Order lines live in Transactiondb and are found by TransactionNo; item updates and
 * print-status changes also match the BillBook and KOTBook read fresh from the rows flagged active
 * in their master tables. New transaction numbers and customer codes are the table maximum plus
 * one, computed and inserted while the shared nextNumberLock is held. Most methods report any
 * exception as 0 or false, but the single-item read and the removal let exceptions reach the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.Linq;
using System.Web;


namespace RBSApi.Models
{
    public partial class RestaurantCommand
    {
      
        // Held from reading max()+1 until the row is inserted, so that two requests never take the same number.
        private static readonly object nextNumberLock = new object();

        /// <summary>
        /// Stores one order line as a new Transactiondb row and returns its transaction number, or
        /// 0 when an exception occurs inside the try; a successful call returns max + 1, which is 1
        /// on an empty table.
        /// </summary>
        public int addItemInTableOrder(OrderLineItem orderlineItem, String UserId)
        {
            int transactionNo = 0;
            int billBook = 0;
            int kotBook = 0;
            int LocationNo = 0;

            // The connection string is looked up outside the try, so if the setting is absent the
            // resulting exception reaches the caller instead of becoming 0.
            string connstring = ConfigurationManager.ConnectionStrings["insAHMSConnString"].ConnectionString;
            try
            {
                using (SqlConnection myConnection = new SqlConnection(connstring))
                lock (nextNumberLock)
                {
                    myConnection.Open();
                    object returnObject = new SqlCommand("select max(transactionno) as max_transactiono from transactiondb", myConnection).ExecuteScalar();


                    // max() over an empty table gives DBNull, so the first line gets 0 + 1 = 1; if
                    // the highest stored number is 41, the new line gets 42.
                    if (returnObject != DBNull.Value && returnObject != null)
                    {
                        transactionNo = Convert.ToInt32(returnObject);
                    }
                    else
                    {
                        transactionNo = 0;
                    }
                    transactionNo++;


                    // Convert.ToInt32 turns a null scalar into 0, so when no book row is flagged
                    // active the line is stored under book 0 rather than failing.
                    billBook = Convert.ToInt32(new SqlCommand("select BillBook from billbookmaster where active= 'true'", myConnection).ExecuteScalar());
                    kotBook = Convert.ToInt32(new SqlCommand("select KOTBook from kotbookmaster where active= 'true'", myConnection).ExecuteScalar());
                    SqlCommand locationCommand = new SqlCommand("select LocationNo from locationtable where TableNo=@TableNo", myConnection);
                    // A null table number is looked up as an empty string, and a table with no
                    // location row yields a null scalar, which becomes LocationNo 0.
                    locationCommand.Parameters.AddWithValue("@TableNo", orderlineItem.table_no ?? "");
                    LocationNo = Convert.ToInt32(locationCommand.ExecuteScalar());

                    SqlCommand mycommand = new
                    SqlCommand("Insert into Transactiondb " +
                     "(TransactionNo,BillBook,KOTBook,KOTNo,TableNo,LocationNo,ItemNo, ItemName,Price,Quantity,Total,Active,Date,IsPrinted,SpInfo,SubcategoryNo,UserId,ParentCategoryNo,DiscPerc,Covers) " +
                     " Values" +
                     "(@TransactionNo,@BillBook,@KOTBook,@KOTNo,@TableNo,@LocationNo,@ItemNo, @ItemName,@Price,@Quantity,@Total,@Active,@Date,@IsPrinted,@SpInfo,@SubcategoryNo,@UserId,@ParentCategoryNo,@DiscPerc,@Covers)",

                    myConnection);

                    mycommand.CommandType = System.Data.CommandType.Text;

                    // The caller's transaction_no is ignored; the number computed under the lock
                    // is the one stored and returned.
                    mycommand.Parameters.AddWithValue("@TransactionNo", transactionNo);
                    mycommand.Parameters.AddWithValue("@BillBook", billBook);
                    mycommand.Parameters.AddWithValue("@KOTBook", kotBook);
                    mycommand.Parameters.AddWithValue("@KOTNo", orderlineItem.kot_no);
                    mycommand.Parameters.AddWithValue("@TableNo", orderlineItem.table_no);
                    mycommand.Parameters.AddWithValue("@LocationNo", LocationNo);
                    mycommand.Parameters.AddWithValue("@ItemNo", orderlineItem.item_no);
                    mycommand.Parameters.AddWithValue("@ItemName", orderlineItem.item_name);
                    mycommand.Parameters.AddWithValue("@Price", orderlineItem.mrp);
                    mycommand.Parameters.AddWithValue("@Quantity", orderlineItem.quantity);
                    mycommand.Parameters.AddWithValue("@Total", orderlineItem.item_total);
                    // New lines start with Active and IsPrinted as 'False'; updateItemInTableOrder
                    // edits only rows whose Active is still 'False', and
                    // changeItemPrintKOTStatusByTransactionNo later sets IsPrinted.
                    mycommand.Parameters.AddWithValue("@Active", "False");
                    // Server local time, not UTC.
                    mycommand.Parameters.AddWithValue("@Date", DateTime.Now);
                    mycommand.Parameters.AddWithValue("@IsPrinted", "False");
                    mycommand.Parameters.AddWithValue("@SpInfo", orderlineItem.special_info ?? "");
                    mycommand.Parameters.AddWithValue("@SubcategoryNo", orderlineItem.subcategory_no);
                    mycommand.Parameters.AddWithValue("@ParentCategoryNo", orderlineItem.parentcategory_no);
                    mycommand.Parameters.AddWithValue("@UserId", UserId);
                    // Every line added here gets a discount of 0 and one cover.
                    mycommand.Parameters.AddWithValue("@DiscPerc", "0");
                    mycommand.Parameters.AddWithValue("@Covers", "1");

                    mycommand.ExecuteNonQuery();
                }
            }
            catch (Exception)
            {
                return 0;
            }
            return transactionNo;
        }
        /// <summary>
        /// Saves feedback as a new CustomerMaster row and returns its customer code, or 0 on any
        /// exception inside the try.
        /// </summary>
        public int addNewFeedback(CustomerFeedback customerFeedback)
        {
            int CustomerCode = 0;
            string connstring = ConfigurationManager.ConnectionStrings["insAHMSConnString"].ConnectionString;
            try
            {
                using (SqlConnection myConnection = new SqlConnection(connstring))
                lock (nextNumberLock)
                {
                    myConnection.Open();
                    // Uses the same max-plus-one scheme and the same lock as transaction numbers,
                    // so a feedback insert and an order insert wait for each other even though
                    // they touch different tables; an empty table yields code 1.
                    object returnObject = new SqlCommand("select max(CustomerCode) as CustomerCode from CustomerMaster", myConnection).ExecuteScalar();


                    if (returnObject != DBNull.Value && returnObject != null)
                    {
                        CustomerCode = Convert.ToInt32(returnObject);
                    }
                    else
                    {
                        CustomerCode = 0;
                    }
                    CustomerCode++;

                    SqlCommand mycommand = new
                    SqlCommand("Insert into CustomerMaster " +
                     "(CustomerCode,CustomerName,Mobile,ServiceStars,FoodStars,Recommended)" +
                     " Values" +
                     "(@CustomerCode,@CustomerName,@Mobile,@ServiceStars,@FoodStars,@Recommended)",

                    myConnection);

                    mycommand.CommandType = System.Data.CommandType.Text;

                    mycommand.Parameters.AddWithValue("@CustomerCode", CustomerCode);
                    mycommand.Parameters.AddWithValue("@CustomerName",customerFeedback.customer_name);
                    mycommand.Parameters.AddWithValue("@Mobile", customerFeedback.mobile_no);
                    // Star counts are stored exactly as received; this method applies no range
                    // check.
                    mycommand.Parameters.AddWithValue("@ServiceStars", customerFeedback.service_stars);
                    mycommand.Parameters.AddWithValue("@FoodStars", customerFeedback.food_stars);
                    mycommand.Parameters.AddWithValue("@Recommended", customerFeedback.recommended);

                    mycommand.ExecuteNonQuery();
                }
            }
            catch (Exception)
            {
                return 0;
            }
            return CustomerCode;
        }
        /// <summary>
        /// Loads the Transactiondb row with this number into an OrderLineItem, or returns null when
        /// none exists; if several rows share the number, the last one read wins.
        /// </summary>
        public OrderLineItem getItemFromTableByTransactionNo(int transactionNo)
        {
            OrderLineItem orderlineItem = null;
            using (SqlConnection myConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["insAHMSConnString"].ConnectionString))
            {
                SqlCommand selectcommand = new SqlCommand("SELECT * FROM Transactiondb WHERE TransactionNo = " + transactionNo, myConnection);
                myConnection.Open();
                using (SqlDataReader oReader = selectcommand.ExecuteReader())
                {
                    while (oReader.Read())
                    {
                        // Each value goes through ToString and Parse, so a NULL column becomes an
                        // empty string and Parse throws; there is no catch here, so such errors
                        // reach the caller.
                        int itemNo = int.Parse(oReader["ItemNo"].ToString());
                        int quantity = int.Parse(oReader["Quantity"].ToString());
                        int KOTNo = int.Parse(oReader["KOTNo"].ToString());
                        double mrp = double.Parse(oReader["Price"].ToString());
                        // bool.Parse accepts "True" or "False" in any letter case, which covers
                        // both a bit column and the 'true' and 'false' text the update methods
                        // write.
                        bool isPrinted = bool.Parse(oReader["IsPrinted"].ToString());
                        int subcategoryno = int.Parse(oReader["SubcategoryNo"].ToString());

                        // item_total, transaction_no and parentcategory_no are not read and stay 0
                        // in the returned item.
                        orderlineItem = new OrderLineItem
                        {
                            item_no = itemNo,
                            item_name = oReader["ItemName"].ToString(),
                            mrp = mrp,
                            quantity = quantity,
                            kot_no = KOTNo,
                            special_info = oReader["SpInfo"].ToString(),
                            table_no = oReader["TableNo"].ToString(),
                            is_printed = isPrinted,
                            subcategory_no = subcategoryno
                        };
                    }
                }
                return orderlineItem;
            }
        }
        /// <summary>
        /// Moves every Transactiondb row with this number into RejectedItem, records who removed
        /// it, then deletes the originals; returns true only if the delete removed at least one
        /// row, and exceptions reach the caller.
        /// </summary>
        public bool removeItemFromTableByTransactionNo(int transactionNo, String UserId)
        {


            using (SqlConnection myConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["insAHMSConnString"].ConnectionString))
            {

                myConnection.Open();
                // SELECT * copies columns by position, so RejectedItem must have the same columns
                // in the same order as transactiondb; the copy runs first so the row still exists
                // to be copied.
                SqlCommand insertcommand = new SqlCommand("INSERT INTO RejectedItem SELECT * FROM transactiondb WHERE TransactionNo =" + transactionNo, myConnection);
                insertcommand.ExecuteNonQuery();

                // This stamps the user on every RejectedItem row with this number, including any
                // rejected earlier under the same number.
                SqlCommand usraddCommand = new SqlCommand("UPDATE RejectedItem SET UserId = @UserId WHERE TransactionNo = " + transactionNo, myConnection);
                usraddCommand.Parameters.AddWithValue("@UserId", UserId ?? "");
                usraddCommand.ExecuteNonQuery();

                SqlCommand deleteCommand = new SqlCommand("DELETE FROM TransactionDb WHERE TransactionNo = " + transactionNo, myConnection);
                if (deleteCommand.ExecuteNonQuery() > 0)
                    return true;
            }

            return false;
        }
        /// <summary>
        /// Changes quantity, note and total of one line that is still Active 'False' in the
        /// currently active books; true when at least one row changed, false when nothing matched
        /// or an exception occurred.
        /// </summary>
        public bool updateItemInTableOrder(OrderLineItem orderlineItem)
        {
            int billBook = 0;
            int kotBook = 0;
            int rowAffected = 0;
  
            string connstring = ConfigurationManager.ConnectionStrings["insAHMSConnString"].ConnectionString;
            try
            {
                using (SqlConnection myConnection = new SqlConnection(connstring))
                {
                    myConnection.Open();
                    billBook = Convert.ToInt32(new SqlCommand("select BillBook from billbookmaster where active= 'true'", myConnection).ExecuteScalar());
                    kotBook = Convert.ToInt32(new SqlCommand("select KOTBook from kotbookmaster where active= 'true'", myConnection).ExecuteScalar());

                    // All terms must match: a line stored as TransactionNo 42, table 'T3', KOT 7
                    // is changed only if the request sends those same three values and the row's
                    // BillBook and KOTBook equal the ones active now.
                    SqlCommand sqlcommand = new SqlCommand("UPDATE transactiondb SET Quantity = @Quantity,SpInfo = @SpInfo, Total=@Total WHERE Active = @Active AND  TableNo = @TableNo AND  BillBook = @BillBook AND KOTBook = @KOTBook AND " +
             "  KOTNo = @KOTNo AND TransactionNo = @TransactionNo", myConnection);

                    sqlcommand.CommandType = System.Data.CommandType.Text;
                    sqlcommand.Parameters.AddWithValue("@Quantity", orderlineItem.quantity);
                    sqlcommand.Parameters.AddWithValue("@Total", orderlineItem.item_total);
                    // A null note is written as an empty string, so the stored note is replaced
                    // even when the caller leaves it out.
                    sqlcommand.Parameters.AddWithValue("@SpInfo", orderlineItem.special_info ?? "");
                    sqlcommand.Parameters.AddWithValue("@Active", "False");
                    sqlcommand.Parameters.AddWithValue("@TableNo", orderlineItem.table_no);
                    sqlcommand.Parameters.AddWithValue("@BillBook", billBook);
                    sqlcommand.Parameters.AddWithValue("@KOTBook", kotBook);
                    sqlcommand.Parameters.AddWithValue("@KOTNo", orderlineItem.kot_no);
                    sqlcommand.Parameters.AddWithValue("@TransactionNo", orderlineItem.transaction_no);


                    rowAffected = sqlcommand.ExecuteNonQuery();
                }
            }catch(Exception)
            {
                return false;
            }

            if (rowAffected > 0)
            {
                return true;
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// Inserts the SpecialInfo text as a new SpInfoMaster row; returns true unless an exception
        /// occurs.
        /// </summary>
        public bool addSpecialInfo(SpInfo specialInfo)
        {
            string connstring = ConfigurationManager.ConnectionStrings["insAHMSConnString"].ConnectionString;
          
            try
            {
                using (SqlConnection myConnection = new SqlConnection(connstring))
                {
                    myConnection.Open();
                  
                    SqlCommand mycommand = new
                    SqlCommand("Insert into SpInfoMaster " +
                     "(SpInfo) " +
                     " VALUES" +
                     "(@SpInfo)",

                    myConnection);

                    mycommand.CommandType = System.Data.CommandType.Text;

                    mycommand.Parameters.AddWithValue("@SpInfo", specialInfo.SpecialInfo);

                    mycommand.ExecuteNonQuery();
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Rewrites the text of the SpInfoMaster row with the given id; the affected-row count is
        /// not checked, so an id that matches nothing still returns true.
        /// </summary>
        public bool updateSpecialInfo(SpInfo specialInfo)
        {

            string connstring = ConfigurationManager.ConnectionStrings["insAHMSConnString"].ConnectionString;

            try
            {
                using (SqlConnection myConnection = new SqlConnection(connstring))
                {
                    myConnection.Open();

                    SqlCommand mycommand = new
                    SqlCommand("Update  SpInfoMaster SET SpInfo = @SpInfo WHERE id = @id " ,

                    myConnection);

                    mycommand.CommandType = System.Data.CommandType.Text;

                    mycommand.Parameters.AddWithValue("@SpInfo", specialInfo.SpecialInfo);
                    mycommand.Parameters.AddWithValue("@id", specialInfo.id);

                    mycommand.ExecuteNonQuery();
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Deletes the SpInfoMaster row whose id equals the given string; as with the update, true
        /// means no exception occurred, not that a row existed.
        /// </summary>
        public bool deleteSpecialInfo(String specialInfoId)
        {

            string connstring = ConfigurationManager.ConnectionStrings["insAHMSConnString"].ConnectionString;

            try
            {
                using (SqlConnection myConnection = new SqlConnection(connstring))
                {
                    myConnection.Open();

                    SqlCommand mycommand = new
                    SqlCommand("DELETE FROM  SpInfoMaster WHERE id = @id ",

                    myConnection);

                    mycommand.CommandType = System.Data.CommandType.Text;

                    mycommand.Parameters.AddWithValue("@id", specialInfoId);

                    mycommand.ExecuteNonQuery();
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Sets IsPrinted to 'false' on the listed transactions that belong to the active bill and
        /// KOT books; returns true whenever no exception occurs, however many rows matched.
        /// </summary>
        public bool updatePrintKotStatusForItems(List<OrderLineItem> orderLineItems)
        {
            String transactions = "";
            // Items with transaction_no 5, 9 and 12 build "5,9,12,", and dropping the last
            // character gives "5,9,12" for the IN list; a repeated number just repeats in the list
            // and the row is updated once.
            foreach (var item in orderLineItems)
            {
                transactions += item.transaction_no + ",";
            }
            // Callers must pass at least one item: with none the string is empty, and Remove(-1)
            // throws ArgumentOutOfRangeException before the try, so it reaches the caller.
            transactions = transactions.Remove(transactions.Length - 1);
            int billBook = 0;
            int kotBook = 0;
            string connstring = ConfigurationManager.ConnectionStrings["insAHMSConnString"].ConnectionString;
            try
            {
                using (SqlConnection myConnection = new SqlConnection(connstring))
                {
                    myConnection.Open();
                    billBook = Convert.ToInt32(new SqlCommand("select BillBook from billbookmaster where active= 'true'", myConnection).ExecuteScalar());
                    kotBook = Convert.ToInt32(new SqlCommand("select KOTBook from kotbookmaster where active= 'true'", myConnection).ExecuteScalar());
                    SqlCommand sqlcommand = new SqlCommand("UPDATE transactiondb SET IsPrinted = 'false' WHERE  TransactionNo IN  (" + transactions + ") AND BillBook = @BillBook AND KOTBook = @KOTBook", myConnection);
                    sqlcommand.CommandType = System.Data.CommandType.Text;
                    sqlcommand.Parameters.AddWithValue("@BillBook", billBook);
                    sqlcommand.Parameters.AddWithValue("@KOTBook", kotBook);
                    sqlcommand.ExecuteNonQuery();
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Sets IsPrinted to 'true' on this transaction's lines if they belong to the active bill
        /// and KOT books; returns true only when a row changed.
        /// </summary>
        public bool changeItemPrintKOTStatusByTransactionNo(int transactionNo)
        {
            int billBook = 0;
            int kotBook = 0;
            int rowAffected = 0;

            string connstring = ConfigurationManager.ConnectionStrings["insAHMSConnString"].ConnectionString;
            try
            {
                using (SqlConnection myConnection = new SqlConnection(connstring))
                {
                    myConnection.Open();
                    // When no book is flagged active, the null scalar becomes 0, and then only
                    // rows stored under book 0 can match.
                    billBook = Convert.ToInt32(new SqlCommand("select BillBook from billbookmaster where active= 'true'", myConnection).ExecuteScalar());
                    kotBook = Convert.ToInt32(new SqlCommand("select KOTBook from kotbookmaster where active= 'true'", myConnection).ExecuteScalar());

                    SqlCommand sqlcommand = new SqlCommand("UPDATE transactiondb SET IsPrinted = 'true' WHERE     BillBook = @BillBook AND KOTBook = @KOTBook " +
             " AND TransactionNo = @TransactionNo", myConnection);

                    sqlcommand.CommandType = System.Data.CommandType.Text;
                    sqlcommand.Parameters.AddWithValue("@BillBook", billBook);
                    sqlcommand.Parameters.AddWithValue("@KOTBook", kotBook);
                    sqlcommand.Parameters.AddWithValue("@TransactionNo", transactionNo);

                    rowAffected = sqlcommand.ExecuteNonQuery();
                }
            }
            catch (Exception)
            {
                return false;
            }

            if (rowAffected > 0)
            {
                return true;
            }
            else
            {
                return false;
            }

        }
    }
}
