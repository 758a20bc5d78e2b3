/*
 * Declares three parameterless methods that each return a string.
 */
using System;
namespace location.Interface
{
    public interface IUserData
    {
         string Mac_addrs();
         String Model();
        string manufacture();


    }
}
