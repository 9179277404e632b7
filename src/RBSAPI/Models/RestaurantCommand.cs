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
    public class RestaurantCommand
    {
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
                        is_available = Convert.ToBoolean(is_avail);

                    }
                    connection.Close();
                }

            }
            return is_available;
        }

        public int addNewFeedback(CustomerFeedback customerFeedback)
        {
            int customer_no = 0;
            using (SqlConnection connection = new SqlConnection(ConfigurationManager.ConnectionStrings["insAHMSConnString"].ConnectionString))
            {
                connection.Open();
                SqlCommand command = new SqlCommand("sp_Nic_SaveCustomerFeedbacknew", connection);
                command.CommandType = System.Data.CommandType.StoredProcedure;
                command.Parameters.AddWithValue("@Custname", customerFeedback.cust_name);
                command.Parameters.AddWithValue("@MobileNo", customerFeedback.cust_mobileno);
                command.Parameters.AddWithValue("@Billno", "0");
                command.Parameters.AddWithValue("@WaiterName", customerFeedback.waitername);
                command.Parameters.AddWithValue("@BillingTime", customerFeedback.billingtime);
                command.Parameters.AddWithValue("@Serving_Quality", customerFeedback.servingquality);
                command.Parameters.AddWithValue("@Waiter_Friendly", customerFeedback.waiterfreindly);
                command.Parameters.AddWithValue("@Quantity_ofFood", customerFeedback.quantityoffood);
                command.Parameters.AddWithValue("@Quality_ofFood", customerFeedback.qualityoffood);
                command.Parameters.AddWithValue("@Suggestion", customerFeedback.suggestion);
                command.Parameters.AddWithValue("@Instructions", customerFeedback.instructions);
                command.Parameters.AddWithValue("@Trans_Datetimestamp", DateTime.Now);
                command.Parameters.AddWithValue("@Taste", customerFeedback.taste);
                command.Parameters.AddWithValue("@Cleanliness", customerFeedback.cleanliness);
                command.ExecuteNonQuery();


                using (SqlCommand getCustmerNo = new SqlCommand("select MAX(CustomerNo) as CustomerNo from CustomerFeedbackMaster", connection))
                {
                    object custno = getCustmerNo.ExecuteScalar();
                    if (custno != DBNull.Value)
                    {
                        customer_no = Convert.ToInt32(custno);
                    }
                }
                connection.Close();
            }


            return customer_no;
        }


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

        public Boolean addSpecialInfo(SpInfo spInfo)
        {

            string connectionString = ConfigurationManager.ConnectionStrings["insAHMSConnString"].ConnectionString;

            try
            {
                using (SqlConnection connection = new SqlConnection(connectionString))
                {
                    connection.Open();

                    SqlCommand spInfoUpdateCommand = new SqlCommand(@"INSERT INTO SpInfoMaster(SpInfo) VALUES(@SpInfoName)", connection);
                    spInfoUpdateCommand.CommandType = System.Data.CommandType.Text;

                    spInfoUpdateCommand.Parameters.AddWithValue("@SpInfoName", spInfo.SpecialInfo);

                    spInfoUpdateCommand.ExecuteNonQuery();
                }
            }
            catch (System.Exception ex)
            {
                return false;
            }
            return true;

        }

        public Boolean updateSpecialInfo(SpInfo spInfo)
        {

            string connectionString = ConfigurationManager.ConnectionStrings["insAHMSConnString"].ConnectionString;

            try
            {
                using (SqlConnection connection = new SqlConnection(connectionString))
                {
                    connection.Open();

                    SqlCommand spInfoUpdateCommand = new SqlCommand(@"UPDATE SpInfoMaster SET SpInfo = @SpInfo WHERE id = @id", connection);
                    spInfoUpdateCommand.CommandType = System.Data.CommandType.Text;

                    //Add parameters to the Update command
                    spInfoUpdateCommand.Parameters.AddWithValue("@SpInfo", spInfo.SpecialInfo);
                    spInfoUpdateCommand.Parameters.AddWithValue("@id", spInfo.id);

                    spInfoUpdateCommand.ExecuteNonQuery();
                }
            }
            catch (System.Exception ex)
            {
                return false;
            }
            return true;

        }

        public Boolean deleteSpecialInfo(string id)
        {

            string connectionString = ConfigurationManager.ConnectionStrings["insAHMSConnString"].ConnectionString;

            try
            {
                using (SqlConnection connection = new SqlConnection(connectionString))
                {
                    connection.Open();

                    SqlCommand spInfoUpdateCommand = new SqlCommand(@"DELETE FROM SpInfoMaster WHERE id = @id", connection);
                    spInfoUpdateCommand.CommandType = System.Data.CommandType.Text;

                    spInfoUpdateCommand.Parameters.AddWithValue("@id", id);

                    spInfoUpdateCommand.ExecuteNonQuery();
                }
            }
            catch (System.Exception ex)
            {
                return false;
            }
            return true;

        }



    }
}
