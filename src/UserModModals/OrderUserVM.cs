/*
 * SQLite table model for one user order: amounts, charges text, branch, comments, status, client
 * details and timestamps.
 */
using SQLite;
using System;
using Xamarin.Forms;
namespace QuanoVio.UserModModals
{
    public class OrderUserVM
    {
        /// <summary>
        /// ID is the auto-incremented table key; UID is a separate plain integer column.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public int UID { get; set; }
        public string ProductOrdered { get; set; }
        public string Currency { get; set; }
        public double Amount { get; set; }
        public double Amount_get_pay { get; set; }
        public string Charges { get; set; }
        public string preferredBranch { get; set; }
        public string comments { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// These non-nullable DateTime fields hold DateTime.MinValue until they are set.
        /// </summary>
        public DateTime Order_ExpiryTime { get; set; }
        public DateTime CreatedDateTime { get; set; }
        public DateTime ModifiedDateTime { get; set; }
        public string Client_Name { get; set; }
        public string CNIC { get; set; }
        public string phoneNumber { get; set; }
    }
}
