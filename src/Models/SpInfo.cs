/*
 * Carries one SpInfoMaster entry: its integer id and its text.
 */
using System.Web;

namespace RBSApi.Models
{
    public class SpInfo
    {
        public int id
        {
            get;
            set;
        }
        public string SpecialInfo
        {
            get;
            set;
        }
    }
}
