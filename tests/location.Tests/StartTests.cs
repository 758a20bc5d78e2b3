using Xunit;

namespace location.Tests
{
    public class StartTests
    {
        [Fact]
        public void Launch_on_empty_storage_shows_login_that_answers_taps()
        {
            using (var h = new Harness())
            {
                var phone = h.Device("new", out var screen);
                Assert.Contains("== Login ==", screen);
                Assert.Contains("button: Sign In", screen);

                Assert.Contains("entry UserName (Username)", phone.Do("tap Sign Up ?"));
                Assert.Contains("button: Sign In", phone.Do("back"));
                Assert.Contains("alert: Notification: Please Enter Proper Details", phone.Do("tap Sign In"));
            }
        }
    }
}
