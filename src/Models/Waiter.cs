/*
 * Holds one WaiterMaster row: the waiter's number and name, as read by getWaiters.
 */
using System.Web;

namespace RBSApi.Models
{
    public class Waiter
    {

        public int WaiterNo
        {
            get;
            set;
        }
        public string WaiterName
        {
            get;
            set;
        }
    }
}
