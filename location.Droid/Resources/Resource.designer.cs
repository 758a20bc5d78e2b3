namespace location.Droid
{
    public partial class Resource
    {
        public partial class Drawable
        {
            public const int bg_StyledEntry = 0x7f020000;
            public const int icon = 0x7f020001;
            public const int icon1 = 0x7f020002;
        }

        public partial class String
        {
            public const int app_name = 0x7f040000;
        }

        public partial class Style
        {
            public const int Theme_Splash = 0x7f050000;
        }
    }
}
