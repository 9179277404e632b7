/*
 * Feedback from one customer; addNewFeedback stores these fields as a CustomerMaster row under a
 * new code.
 */
using System;
using System.Web;

namespace RBSApi.Models
{
    public class CustomerFeedback
    {
        public String customer_name { get; set; }
        public String mobile_no { get; set; }
        public int food_stars { get; set; }
        public int service_stars { get; set; }
        public Boolean recommended { get; set; }
    }
}
