/*
 * Declares plain classes that sqlite-net maps to local tables, one row per instance. Each class
 * has an integer ID primary key that the database assigns on insert. The Add_task page reads
 * Login_sql by ID 1 to fill the sender fields of a job. The other classes hold a push token with
 * device details, punch in and out records, and local copies of pending jobs.
 */
using System;
using SQLite;
using Xamarin.Forms;

namespace XamarinForms.SQLite
{
    public class Firebase_token_sqllite
    {
        /// <summary>
        /// A new instance has ID 0; because of AutoIncrement, sqlite-net assigns the real value
        /// when the row is inserted.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string dt_time { get; set; }
        public string phone_number { get; set; }
        public string user_name { get; set; }
        public string token { get; set; }
        public string model_name { get; set; }
        public string manufacturer { get; set; }
        public string ip_addres { get; set; }
    }

    public class Login_sql
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string pwd { get; set; }
        public string User_name { get; set; }
        public string photo_path { get; set; }
        public string Model { get; set; }
        public string Manufacturer { get; set; }
        public string Mac_address { get; set; }
        public string Latitude_longitude { get; set; }
        public string Address { get; set; }
        public string phone_no { get; set; }
        public string email { get; set; }
        public string Type { get; set; }
        /// <summary>
        /// The byte array is stored as a blob column.
        /// </summary>
        public byte[] databyte { get; set; }
    }

    public class Punch_sql
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string Phone_no { get; set; }
        public string User_name { get; set; }
        public string photo_path_IN { get; set; }
        public string photo_path_OUT { get; set; }
        public string Latitude_longitude_IN { get; set; }
        public string Latitude_longitude_OUT { get; set; }
        public string Address_IN { get; set; }
        public string Address_OUT { get; set; }
        /// <summary>
        /// Here tbl_id is a string, while Pending_job_sql declares tbl_id as an int, so values
        /// copied between the two need conversion.
        /// </summary>
        public string tbl_id { get; set; }
        public string dmltype { get; set; }
        public byte[] databyte { get; set; }
        /// <summary>
        /// Login and logout times are stored as plain strings, so their format is whatever the
        /// writing code supplies.
        /// </summary>
        public string login { get; set; }
        public string logout { get; set; }
    }

    public class Pending_job_sql
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public int tbl_id { get; set; }
        public string phone_no { get; set; }
        public string user_name { get; set; }
        public string job_location { get; set; }
        public string job_detail { get; set; }
        /// <summary>
        /// sqlite-net stores the bool columns as integers 0 or 1.
        /// </summary>
        public bool iS_pending { get; set; }
        public DateTime created_date { get; set; }
        public bool del_flag { get; set; }
        /// <summary>
        /// Deletion and modification dates are strings, unlike created_date, which is a DateTime.
        /// </summary>
        public string del_date { get; set; }
        public string mod_date { get; set; }
        public string img_src { get; set; }
        public bool is_read { get; set; }
        public string created_by_type { get; set; }
        public string created_by_name { get; set; }
    }
}
