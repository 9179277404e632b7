/*
 * One ordered item at a table, as RestaurantCommand writes and reads Transactiondb rows;
 * transaction_no picks the row to change, and item_total is stored as sent, never computed here.
 */
using System;
using System.Web;

namespace RBSApi.Models
{
    public class OrderLineItem
    {
        public int item_no { get; set; }
        public string item_name { get; set; }
        public Double mrp { get; set; }
        public int quantity { get; set; }
        public Double item_total { get; set; }
        public int kot_no { get; set; }
        public string special_info { get; set; }
        public string table_no { get; set; }
        public bool is_printed { get; set; }
        public int transaction_no { get; set; }
        public int subcategory_no { get; set; }
        public int parentcategory_no { get; set; }
    }
}
