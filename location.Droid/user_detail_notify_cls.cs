/*
 * Holds `RootObject`, a nested class with user name, phone number and token as string properties.
 */
namespace location.Droid
{
    public class user_detail_notify_cls
    {
        public user_detail_notify_cls()
        {
        }


        public class RootObject
        {
            public string user_name { get; set; }
            public string phone_no { get; set; }
            public string token { get; set; }
        }
    }
}
