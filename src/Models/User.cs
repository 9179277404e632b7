/*
 * Holds the login id and password that authenticateUser checks against UserMaster.
 */
using System.Web;

namespace RBSApi.Models
{
    public class User
    {
        public string user_id
        {
            get;
            set;
        }
        public string password
        {
            get;
            set;
        }
    }
}
