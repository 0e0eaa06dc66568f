/*
 * Checks an email and password against the Users table and returns the user joined with the
 * company's image, or a failure entity with a message.
 */
using Dapper;
using Jalrono.Data.Interfaces;
using Jalrono.Entities;
using Microsoft.Extensions.Options;

namespace Jalrono.Data
{
    public class AuthRepository : BaseRepository, IAuthRepository
    {
        public AuthRepository(IOptions<AppSettings> settings) : base(settings) { }

        public UserEntity CorporateUserAuthenticate(string userName, string password)
        {
            using (var db = Connection)
            {
                var user = db.QueryFirstOrDefault<UserEntity>(
                    @"SELECT u.Id, u.FirstName, u.LastName, u.EmailID, u.CompanyID, c.Image AS ProfileImage, 1 AS Success
                      FROM Users u JOIN Company c ON c.CompanyID = u.CompanyID
                      WHERE u.EmailID = @userName AND u.Password = @password", new { userName, password });
                // A failed match gives an entity with Success false rather than null, so callers
                // test Success.
                return user ?? new UserEntity { Success = false, Message = "Username or password is incorrect" };
            }
        }
    }
}
