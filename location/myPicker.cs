/*
 * Declares a Xamarin.Forms Picker subclass whose empty constructor adds no behavior beyond
 * Picker's.
 */
using Xamarin.Forms;

namespace location
{
    public class myPicker : Picker
    {
        public myPicker()
        {
            
        }
    }
}
