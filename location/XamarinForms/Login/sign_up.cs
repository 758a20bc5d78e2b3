namespace XamarinForms.Login
{
    /// <summary>
    /// Body of a sign-up posted to login; databyte is the profile picture saved under photo_path.
    /// </summary>
    public class sign_up
    {
        public string User_name { get; set; }
        public string pwd { get; set; }
        public string phone_no { get; set; }
        public string email { get; set; }
        public string Type { get; set; }
        public string photo_path { get; set; }
        public byte[] databyte { get; set; }
        public string Address { get; set; }
        public string Latitude_longitude { get; set; }
        public string Mac_address { get; set; }
        public string Manufacturer { get; set; }
        public string Model { get; set; }
        public string Token { get; set; }
        public string dmltype { get; set; }
    }
}
