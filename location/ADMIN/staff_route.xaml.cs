/*
 * Builds a map page that plots one staff member's recorded route from a collection of route
 * entries. The constructor walks the entries in order and parses each "lat,lng" string with the
 * invariant culture. It adds a pin and a route coordinate only when an entry differs from the last
 * plotted position, so consecutive repeats collapse into one point. Finally it centres the map on
 * the last plotted position.
 */
using FFImageLoading;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using location.Classess;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

namespace location.ADMIN
{
      [XamlCompilation( XamlCompilationOptions.Compile )]
    public partial class staff_route : ContentPage
    {
         /// <summary>
         /// Starts true so the first entry is always plotted without comparison, then stays false
         /// for the rest of the constructor.
         /// </summary>
         bool is_first = true;
        public staff_route( ObservableCollection<Classess.admin_map_location.sf_route> dt )
        {
            InitializeComponent();
           
           
            
            // Holds the last plotted position; if dt is empty these stay 0 and the map centres on
            // 0,0.
            double temp_lat = 0;double temp_lng = 0;
            foreach(Classess.admin_map_location.sf_route s in dt )
            {
               
       
                if(is_first)
                {
                   
                    // Splitting "12.5,77.6" gives 12.5 and 77.6; the invariant culture makes the
                    // dot parse as a decimal point on any device locale.
                    temp_lat = Convert.ToDouble( s.latitude_longitude.ToString( ).Split( ',' )[ 0 ], CultureInfo.InvariantCulture );
                    temp_lng = Convert.ToDouble( s.latitude_longitude.ToString( ).Split( ',' )[ 1 ], CultureInfo.InvariantCulture );
                    // The label shows the name and an unpadded time of day, so 09:05:03 appears as
                    // 9:5:3.
                    Pin pin1 = new Pin
                    {
                        Type = PinType.Place,
                        Position = new Position( temp_lat, temp_lng ),

                        Label = s.user_name + "(" + s.cur_date.Hour + ":" + s.cur_date.Minute + ":" + s.cur_date.Second+")",
                        Address = s.address,
                        Id = s.cur_date
                    };
                    customMap.Pins.Add( pin1 );
                    // Route coordinates get the same positions in the same order as the pins, so
                    // the route follows entry order.
                    customMap.RouteCoordinates.Add( pin1.Position );
                    is_first = false;
                }
                else if ( ( s.latitude_longitude != temp_lat.ToString( CultureInfo.InvariantCulture ) + "," + temp_lng.ToString( CultureInfo.InvariantCulture ) ) )
                {
                    // Reached when the raw text differs from the previous parsed position written
                    // back as invariant text; only the immediately preceding point is compared, so
                    // revisiting an earlier spot adds another pin.
                    temp_lat = Convert.ToDouble( s.latitude_longitude.ToString( ).Split( ',' )[ 0 ], CultureInfo.InvariantCulture );
                    temp_lng = Convert.ToDouble( s.latitude_longitude.ToString( ).Split( ',' )[ 1 ], CultureInfo.InvariantCulture );
                    Pin pin1 = new Pin
                    {
                        Type = PinType.Place,
                        Position = new Position( temp_lat, temp_lng ),

                        Label = s.user_name + "(" + s.cur_date.Hour + ":" + s.cur_date.Minute + ":" + s.cur_date.Second+")",
                        Address = s.address,
                        Id = s.cur_date
                    };
                    customMap.Pins.Add( pin1 );
                    customMap.RouteCoordinates.Add( pin1.Position );
                }
            }
            // Zooms to a 1 metre radius around the last plotted position.
            customMap.MoveToRegion( MapSpan.FromCenterAndRadius( new Position( temp_lat, temp_lng ), Distance.FromMeters( 1 ) ) );
        }
    }
}
