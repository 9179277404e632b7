/*
 * Holds a table number and its location number and name, all stored as strings.
 */
using System.Web;

namespace RBSApi.Models
{
    public class Table
    {

        public string Table_No
        {
            get;
            set;

        }

        public string Location_Name
        {
            get;
            set;

        }

        public string Location_No
        {
            get;
            set;

        }
    }
}
