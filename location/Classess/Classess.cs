using System;
using Xamarin.Forms;

namespace location.Classess
{
    /// <summary>
    /// An account as the server answers it at sign-in and in the staff lists.
    /// </summary>
    public class login_local_cls
    {
        public string user_name { get; set; }
        public string phone_no { get; set; }
        public string email { get; set; }
        public string type { get; set; }
        public string photo_path { get; set; }
        public string address { get; set; }
        public string latitude_longitude { get; set; }
        public string mac_address { get; set; }
        public string manufacturer { get; set; }
        public string model { get; set; }
    }

    /// <summary>
    /// A job as the server sends it; img_src holds the tick image while it is marked done.
    /// </summary>
    public class job_detail_cls
    {
        public int tbl_id { get; set; }
        public string phone_no { get; set; }
        public string user_name { get; set; }
        public string job_location { get; set; }
        public string job_detail { get; set; }
        public bool iS_pending { get; set; }
        public DateTime created_date { get; set; }
        public bool del_flag { get; set; }
        public string del_date { get; set; }
        public string mod_date { get; set; }
        public string img_src { get; set; }
        public string created_by_type { get; set; }
        public string created_by_name { get; set; }
    }

    /// <summary>
    /// Body of a new job posted to pending_job.
    /// </summary>
    public class Pending_job_save
    {
        public bool IS_pending { get; set; }
        public string job_detail { get; set; }
        public string job_location { get; set; }
        public string Phone_no { get; set; }
        public string User_name { get; set; }
        public string created_by_name { get; set; }
        public string created_by_type { get; set; }
    }

    /// <summary>
    /// Body posted to pending_job_update; the jobs to change travel in pending_job.
    /// </summary>
    public class Pending_job_Update
    {
        public int IS_pending { get; set; }
        public string Phone_no { get; set; }
        public int tbl_id { get; set; }
        public DateTime mod_date { get; set; }
        public bool del_flag { get; set; }
        public pending_job[] pending_job { get; set; }
    }

    public class pending_job
    {
        public int tbl_id { get; set; }
        public string Phone_no { get; set; }
        public bool IS_pending { get; set; }
        public bool del_flag { get; set; }
        public DateTime mod_date { get; set; }
    }

    /// <summary>
    /// Body of a punch in ("save") or punch out ("update"), keyed by the day key in tbl_id.
    /// </summary>
    public class Punch
    {
        public string tbl_id { get; set; }
        public string Phone_no { get; set; }
        public string User_name { get; set; }
        public string photo_path_IN { get; set; }
        public string photo_path_OUT { get; set; }
        public string Latitude_longitude_IN { get; set; }
        public string Latitude_longitude_OUT { get; set; }
        public string Address_IN { get; set; }
        public string Address_OUT { get; set; }
        public string dmltype { get; set; }
        public byte[] databyte { get; set; }
    }

    /// <summary>
    /// A client visit; created_date_d is the date line shown in the lists.
    /// </summary>
    public class current_punch_cls
    {
        public string user_id { get; set; }
        public string user_name { get; set; }
        public string phone_number { get; set; }
        public string client_place { get; set; }
        public string client_name { get; set; }
        public string job_desc { get; set; }
        public string latitude_longitude { get; set; }
        public string address { get; set; }
        public string created_date { get; set; }
        public string created_date_d { get; set; }
        public string exp_from { get; set; }
        public string exp_to { get; set; }
        public string exp_total { get; set; }
        public string exp_remark { get; set; }
    }

    /// <summary>
    /// One day of punches: cur_date as "dd Mon yyyy", a missing time is null.
    /// </summary>
    public class get_punch
    {
        public string cur_date { get; set; }
        public string login_time { get; set; }
        public string logout_time { get; set; }
    }

    /// <summary>
    /// A job as the admin's card shows it.
    /// </summary>
    public class admin_job_details
    {
        public bool iS_pending { get; set; }
        public string job_detail { get; set; }
        public string job_location { get; set; }
        public DateTime created_date { get; set; }
        public string assign_date { get; set; }
        public string created_by_name { get; set; }
        public Color bk_clr { get; set; }
    }

    public class admin_map_location
    {
        /// <summary>
        /// A staff member's latest location report.
        /// </summary>
        public class sf_ping
        {
            public string user_name { get; set; }
            public string phone_no { get; set; }
            public string latitude_longitude { get; set; }
            public string address { get; set; }
            public DateTime cur_date { get; set; }
        }

        /// <summary>
        /// The reports at one address, each field joined with "|".
        /// </summary>
        public class sf_ping_common_location
        {
            public string user_name { get; set; }
            public string phone_no { get; set; }
            public string latitude_longitude { get; set; }
            public string address { get; set; }
            public string cur_date { get; set; }
            public string name_time { get; set; }
        }

        /// <summary>
        /// One location report of a staff member's day.
        /// </summary>
        public class sf_route
        {
            public string user_name { get; set; }
            public string phone_no { get; set; }
            public string latitude_longitude { get; set; }
            public string address { get; set; }
            public DateTime cur_date { get; set; }
        }
    }
}
