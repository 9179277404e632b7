/*
 * Data holder pairing a category number with its name.
 */
using System;
using System.Web;

namespace RBSApi.Models
{
    public class Category
    {
        public int Category_No { get; set; }
        public String Category_Name { get; set; }
    }
}
