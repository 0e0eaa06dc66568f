/*
 * Contract for checking a corporate user's login credentials.
 */
using Jalrono.Entities;

namespace Jalrono.Data.Interfaces
{
    public interface IAuthRepository
    {
        UserEntity CorporateUserAuthenticate(string userName, string password);
    }
}
