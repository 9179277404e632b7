/*
 * One menu entry with its subcategory and parent category numbers and names, and a separate rate
 * for each place of sale: AC hall, common hall, parcel, room and two delivery services.
 */
using System.Web;

namespace RBSApi.Models
{
    public class MenuItem
    {
        public int id { get; set; }
        public string Food_Name { get; set; }
        public double AC_Hall_Rate { get; set; }
        public int Subcategory_No { get; set; }
        public int Parentcategory_No { get; set; }
        public string Subcategory_Name { get; set; }
        public string Parentcategory_Name { get; set; }
        public double Common_Hall_Rate { get; set; }
        public double Parcel_Rate { get; set; }
        public double Room_Rate { get; set; }
        public double Swiggy_Rate { get; set; }
        public double Zomato_Rate { get; set; }
    }
}
