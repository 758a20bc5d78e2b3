/*
 * Declares two string-in, string-out methods, Manufacture and Allow.
 */
namespace location.Interface
{
    public interface IAllow_Notification
    {
        string Manufacture(string rt);
        string Allow(string rt);
    }
}
