/*
 * Defines the local SQLite row for a registered user. UID is assigned automatically on insert, and
 * QuanoVioDatabase saves these rows by inserting when UID is 0 and updating otherwise.
 */
using System;
using SQLite;

namespace QuanoVio.UserModModals
{
    public class RegisterUser
    {
        [PrimaryKey, AutoIncrement]
        public int UID { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string PhoneNumber { get; set; }
        /// <summary>
        /// Starts as an empty string, while the other strings and byte arrays start as null.
        /// </summary>
        public string RegisterationNo { get; set; } = "";
        public string CNIC { get; set; }
        public byte[] CnicFrontImage { get; set; }
        public byte[] CnicBackImage { get; set; }
        /// <summary>
        /// Nullable, so a user can be stored without these times being set.
        /// </summary>
        public DateTime? CreatedDateTime { get; set; }
        public DateTime? ModifiedDateTime { get; set; }
        public byte[] ProfilePicture { get; set; }
        public bool IsActive { get; set; }
        public bool IsDeleted { get; set; }
    }
}
