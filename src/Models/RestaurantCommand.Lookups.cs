/*
 * Two database lookups on RestaurantCommand. One reports whether a menu item is live, and the
 * other reads the database server's current time. Each opens and closes its own connection built
 * from the "insAHMSConnString" connection string.
 */
using Newtonsoft.Json;
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace RBSApi.Models
{
    public partial class RestaurantCommand
    {
        /// <summary>
        /// Reads ItemMaster.IsLive for the given item number. If no row matches, it returns false.
        /// If several rows match, the last one read decides.
        /// </summary>
        public bool isMenuItemAvailable(int item_no)
        {
            bool is_available = false;
            using (SqlConnection connection = new SqlConnection(ConfigurationManager.ConnectionStrings["insAHMSConnString"].ConnectionString))
            {
                SqlCommand itemCommand = new SqlCommand(@"Select IsLive from ItemMaster where ItemNo=" + item_no, connection);

                connection.Open();

                using (SqlDataReader itemDataReader = itemCommand.ExecuteReader())
                {
                    while (itemDataReader.Read())
                    {
                        string is_avail = itemDataReader["IsLive"].ToString();
                        // Convert.ToBoolean accepts the text "True" or "False", ignoring case, so
                        // the column value is first turned into a string.
                        is_available = Convert.ToBoolean(is_avail);

                    }
                    connection.Close();
                }

            }
            return is_available;
        }

        /// <summary>
        /// Uses the database server's clock rather than the web server's. DateTime.Now is kept as
        /// the starting value and as the fallback when getdate() yields DBNull.
        /// </summary>
        public DateTime getServerDateTime()
        {
            DateTime dt = DateTime.Now;
            using (SqlConnection connection = new SqlConnection(ConfigurationManager.ConnectionStrings["insAHMSConnString"].ConnectionString))
            {
                connection.Open();
                using (SqlCommand getServerDateTimeCommand = new SqlCommand("select getdate()", connection))
                {
                    object getServerDate = getServerDateTimeCommand.ExecuteScalar();
                    if (getServerDate != DBNull.Value)
                    {
                        // The value is rebuilt by formatting it to text and parsing it back in the
                        // current culture, so any precision the text format drops is lost.
                        dt = DateTime.Parse(getServerDate.ToString());
                    }
                    else
                    {
                        dt = DateTime.Now;
                    }
                }
                connection.Close();
            }
            return dt;
        }
    }
}
