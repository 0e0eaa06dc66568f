/*
 * Handles companies and their users in SQLite: sign-up, passwords, membership, lookups, company
 * details and dashboard figures. Users link to a company in two ways that the queries keep apart:
 * the user created at sign-up has Users.CompanyID set, while users added or mapped later get a
 * CompanyUser row with its own IsActive flag. Search and mapping consider only users with no
 * Users.CompanyID. The week, month and year graphs compute a UTC start day and a label list and
 * share GetGraphData, which fills every label so periods without activity read zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dapper;
using Jalrono.Data.Interfaces;
using Jalrono.Entities;
using Microsoft.Extensions.Options;

namespace Jalrono.Data
{
    public class OrganisationRepository : BaseRepository, IOrganisationRepository
    {
        public OrganisationRepository(IOptions<AppSettings> settings) : base(settings) { }

        public SignUpResponse CorporateSignUp(SignUpRequest request)
        {
            using (var db = Connection)
            {
                // Any existing user with the email stops sign-up before a row is written.
                if (db.ExecuteScalar<long>("SELECT count(*) FROM Users WHERE EmailID = @EmailID", request) > 0)
                {
                    return new SignUpResponse { Success = false, Message = "Email already exists" };
                }
                // Every ID and the temporary key are generated here; format "N" gives 32 hex
                // digits with no hyphens.
                var response = new SignUpResponse
                {
                    Success = true,
                    Message = "Signed up successfully",
                    UserID = Guid.NewGuid(),
                    CompanyID = Guid.NewGuid(),
                    EmailID = request.EmailID,
                    EmailTempKey = Guid.NewGuid().ToString("N"),
                    CompanyImage = request.CompanyImage
                };
                // Request properties supply the company and user columns and the generated values
                // are added on top. The company's PhoneNumber is filled from the request's
                // MobileNumber, and both inserts go in one command.
                var parameters = new DynamicParameters(request);
                parameters.AddDynamicParams(new { response.UserID, response.CompanyID, response.EmailTempKey });
                db.Execute(@"INSERT INTO Company (CompanyID, CompanyName, Address, City, State, Country, ZipCode, Website, PhoneNumber, IndustryID, NoOfEmployeeID, Image)
                             VALUES (@CompanyID, @CompanyName, @Address, @City, @State, @Country, @ZipCode, @Website, @MobileNumber, @IndustryID, @NoOfEmployeeID, @CompanyImage);
                             INSERT INTO Users (Id, FirstName, LastName, EmailID, Password, MobileNumber, EmailTempKey, CompanyID)
                             VALUES (@UserID, @FirstName, @LastName, @EmailID, @Password, @MobileNumber, @EmailTempKey, @CompanyID);", parameters);
                return response;
            }
        }

        public StatusEntity SetPassword(ChangePasswordRequest request)
        {
            using (var db = Connection)
            {
                // The temporary key finds the user; when no user has it, nothing is updated and
                // the result reports an invalid link.
                return db.Execute("UPDATE Users SET Password = @NewPassword WHERE EmailTempKey = @EmailTempKey", request) > 0
                    ? new StatusEntity(true, "Password set successfully")
                    : new StatusEntity(false, "Invalid link");
            }
        }

        public List<AddUserResponse> AddUserToCompany(List<AddUserRequest> users)
        {
            // One result per input, in input order; a duplicate email fails only that entry, and
            // the rest are still processed.
            var response = new List<AddUserResponse>();
            using (var db = Connection)
            {
                foreach (var user in users)
                {
                    var result = new AddUserResponse { FirstName = user.FirstName, EmailID = user.EmailID };
                    // The check also sees rows inserted earlier in this loop, so an email given
                    // twice in one list is added only once, for its first entry.
                    if (db.ExecuteScalar<long>("SELECT count(*) FROM Users WHERE EmailID = @EmailID", user) > 0)
                    {
                        result.Message = "User with this email already exists";
                    }
                    else
                    {
                        result.UserID = Guid.NewGuid();
                        result.EmailTempKey = Guid.NewGuid().ToString("N");
                        // The temporary password is returned to the caller in the result.
                        result.TempPassword = user.TempPassword;
                        var parameters = new DynamicParameters(user);
                        // Gender is stored as its ToString text. The new Users row gets no
                        // CompanyID; the link goes into CompanyUser using the company ID bound
                        // from each request entry.
                        parameters.AddDynamicParams(new { result.UserID, result.EmailTempKey, Gender = user.Gender.ToString() });
                        db.Execute(@"INSERT INTO Users (Id, FirstName, LastName, EmailID, Password, MobileNumber, DOB, Gender, EmailTempKey)
                                     VALUES (@UserID, @FirstName, @LastName, @EmailID, @Password, @MobileNumber, @DOB, @Gender, @EmailTempKey);
                                     INSERT INTO CompanyUser (CompanyID, UserID) VALUES (@CompanyId, @UserID);", parameters);
                        result.Success = true;
                        result.Message = "User added successfully";
                    }
                    response.Add(result);
                }
            }
            return response;
        }

        public List<UserResponse> GetAllUsersByCompany(Guid companyId, string alphabet)
        {
            using (var db = Connection)
            {
                // Lists CompanyUser members with their per-company IsActive, so the user linked
                // only through Users.CompanyID at sign-up does not appear. A null alphabet lists
                // all; otherwise FirstName is prefix-matched.
                return db.Query<UserResponse>(
                    @"SELECT u.Id AS UserID, u.FirstName, u.LastName, u.EmailID, u.MobileNumber, cu.IsActive
                      FROM CompanyUser cu JOIN Users u ON u.Id = cu.UserID
                      WHERE cu.CompanyID = @companyId AND (@alphabet IS NULL OR u.FirstName LIKE @alphabet || '%')
                      ORDER BY u.FirstName", new { companyId, alphabet }).ToList();
            }
        }

        public UserEntity GetUserById(Guid userId, Guid companyId)
        {
            using (var db = Connection)
            {
                // Null when the user has no CompanyUser row for that company; Success is set to 1
                // on a match.
                return db.QueryFirstOrDefault<UserEntity>(
                    @"SELECT u.Id, u.FirstName, u.LastName, u.EmailID, u.MobileNumber, u.DOB, u.Gender, cu.CompanyID, cu.IsActive, 1 AS Success
                      FROM Users u JOIN CompanyUser cu ON cu.UserID = u.Id
                      WHERE u.Id = @userId AND cu.CompanyID = @companyId", new { userId, companyId });
            }
        }

        public List<CorporateUserEntity> SearchUser(string userName, Guid companyId)
        {
            using (var db = Connection)
            {
                // Substring search on "FirstName LastName", so "a sm" matches "Anna Smith"; a null
                // LastName becomes empty. IsInCompany and IsActive describe the link to the given
                // company and read 0 when there is none.
                return db.Query<CorporateUserEntity>(
                    @"SELECT u.Id AS UserID, u.FirstName, u.LastName, u.EmailID, u.MobileNumber,
                             cu.UserID IS NOT NULL AS IsInCompany, COALESCE(cu.IsActive, 0) AS IsActive
                      FROM Users u LEFT JOIN CompanyUser cu ON cu.UserID = u.Id AND cu.CompanyID = @companyId
                      WHERE u.CompanyID IS NULL AND u.FirstName || ' ' || COALESCE(u.LastName, '') LIKE '%' || @userName || '%'
                      ORDER BY u.FirstName", new { userName, companyId }).ToList();
            }
        }

        public List<StatusEntity> SearchUserMapToCompany(Guid companyId, List<Guid> userIds)
        {
            using (var db = Connection)
            {
                // One insert per ID, in list order. Nothing is inserted when the user is missing
                // or has Users.CompanyID set, and OR IGNORE skips rows that break a table
                // constraint; either case reports false. ToList runs the inserts while the
                // connection is still open.
                return userIds.Select(userId =>
                    db.Execute("INSERT OR IGNORE INTO CompanyUser (CompanyID, UserID) SELECT @companyId, Id FROM Users WHERE Id = @userId AND CompanyID IS NULL", new { companyId, userId }) > 0
                        ? new StatusEntity(true, "User added to the company")
                        : new StatusEntity(false, "User not found or already in the company")).ToList();
            }
        }

        public StatusEntity ActivateOrDeActivateUser(Guid userId, Guid companyId, bool isActive)
        {
            using (var db = Connection)
            {
                // Toggles only the link to this company; the Users row itself is unchanged.
                return db.Execute("UPDATE CompanyUser SET IsActive = @isActive WHERE UserID = @userId AND CompanyID = @companyId", new { userId, companyId, isActive }) > 0
                    ? new StatusEntity(true, isActive ? "User activated" : "User deactivated")
                    : new StatusEntity(false, "User not found in the company");
            }
        }

        public List<IndustryResponse> GetIndustryList()
        {
            using (var db = Connection)
            {
                return db.Query<IndustryResponse>("SELECT IndustryID, IndustryName FROM Industry ORDER BY IndustryID").ToList();
            }
        }

        public List<NoOfCompanyEmployeeDropDownResponse> GetNoOfCompanyEmployeeDropDown()
        {
            using (var db = Connection)
            {
                return db.Query<NoOfCompanyEmployeeDropDownResponse>("SELECT NoOfEmployeeID, NoOfEmployee FROM NoOfEmployee ORDER BY NoOfEmployeeID").ToList();
            }
        }

        public CompanyDetails GetCompanyByCompanyID(Guid companyId)
        {
            using (var db = Connection)
            {
                // c.* maps every Company column by name; the LEFT JOIN keeps a company whose
                // IndustryID matches no industry, with IndustryName null. Null when no company has
                // the ID.
                return db.QueryFirstOrDefault<CompanyDetails>(
                    "SELECT c.*, i.IndustryName FROM Company c LEFT JOIN Industry i ON i.IndustryID = c.IndustryID WHERE c.CompanyID = @companyId", new { companyId });
            }
        }

        public StatusEntity UpdateCompanyDetails(EditOrganisationEntity company)
        {
            using (var db = Connection)
            {
                // Image is left as is; it changes only through UploadCompanyImage.
                return db.Execute(
                    @"UPDATE Company SET CompanyName = @CompanyName, Address = @Address, City = @City, State = @State, Country = @Country,
                        ZipCode = @ZipCode, Website = @Website, PhoneNumber = @PhoneNumber, IndustryID = @IndustryID,
                        NoOfEmployeeID = @NoOfEmployeeID, ModifiedBy = @ModifiedBy, ModifiedDate = CURRENT_TIMESTAMP
                      WHERE CompanyID = @CompanyID", company) > 0
                    ? new StatusEntity(true, "Company details updated")
                    : new StatusEntity(false, "Company not found");
            }
        }

        public StatusEntity UploadCompanyImage(string fileName, Guid companyId)
        {
            using (var db = Connection)
            {
                // On success the message carries the stored file name back to the caller.
                return db.Execute("UPDATE Company SET Image = @fileName WHERE CompanyID = @companyId", new { fileName, companyId }) > 0
                    ? new StatusEntity(true, fileName)
                    : new StatusEntity(false, "Company not found");
            }
        }

        public CorporateDashboardSummary GetCorporateDashboardSummary(Guid companyId)
        {
            using (var db = Connection)
            {
                // A SELECT with no FROM always yields one row, so QueryFirst does not throw;
                // COALESCE turns empty sums into 0. TotalEmployees counts CompanyUser rows of
                // either active state.
                return db.QueryFirst<CorporateDashboardSummary>(
                    @"SELECT (SELECT count(*) FROM CompanyUser WHERE CompanyID = @companyId) AS TotalEmployees,
                             (SELECT count(*) FROM Groups WHERE CompanyID = @companyId) AS TotalGroups,
                             (SELECT count(*) FROM Orders WHERE CompanyID = @companyId AND Status = 1) AS TotalOrders,
                             (SELECT COALESCE(SUM(GrandTotal), 0) FROM Orders WHERE CompanyID = @companyId AND Status = 1) AS TotalSpent,
                             (SELECT count(*) FROM GiftCard WHERE CompanyID = @companyId) AS TotalGiftCardsSent,
                             (SELECT COALESCE(SUM(UnitPrice), 0) FROM GiftCard WHERE CompanyID = @companyId) AS TotalGiftCardAmount", new { companyId });
            }
        }

        public GraphDataForToday GetCorporateGraphDataForToday(Guid companyId)
        {
            using (var db = Connection)
            {
                // date('now') is the UTC day, matching the UTC CURRENT_TIMESTAMP written to
                // PaidDate. An aggregate without GROUP BY always returns one row, even with no
                // orders.
                var graphData = db.QueryFirst<GraphDataForToday>(
                    @"SELECT count(*) AS TotalOrders, COALESCE(SUM(GrandTotal), 0) AS TotalSpent FROM Orders
                      WHERE CompanyID = @companyId AND Status = 1 AND date(PaidDate) = date('now')", new { companyId });
                // Per-product totals of today's paid order lines; products not sold today are
                // absent.
                graphData.ProductWiseData = db.Query<ProductWiseData>(
                    @"SELECT p.ProductID, p.ProductName, p.Logo AS ProductLogoName, SUM(l.Quantity) AS Quantity, SUM(l.TotalAmount) AS Amount
                      FROM Orders o JOIN OrderLine l ON l.OrderID = o.OrderID JOIN Product p ON p.ProductID = l.ProductID
                      WHERE o.CompanyID = @companyId AND o.Status = 1 AND date(o.PaidDate) = date('now')
                      GROUP BY p.ProductID ORDER BY p.ProductName", new { companyId }).ToList();
                return graphData;
            }
        }

        public GraphData GetCorporateGraphDataForWeek(Guid companyId)
        {
            // Days back to Monday: (DayOfWeek + 6) % 7 maps Sunday (0) to 6 and Monday (1) to 0.
            // On a Wednesday (3) it gives 2, so labels run from Monday to Sunday as full dates.
            var monday = DateTime.UtcNow.Date.AddDays(-(((int)DateTime.UtcNow.DayOfWeek + 6) % 7));
            return GetGraphData(companyId, "%Y-%m-%d", monday, Enumerable.Range(0, 7).Select(x => monday.AddDays(x).ToString("yyyy-MM-dd")));
        }

        public GraphData GetCorporateGraphDataForMonth(Guid companyId)
        {
            var today = DateTime.UtcNow.Date;
            // AddDays(1 - Day) goes back to the first of the month: on the 15th it subtracts 14.
            // The labels "01" onward match strftime's %d, giving 30 labels in a 30-day month.
            return GetGraphData(companyId, "%d", today.AddDays(1 - today.Day), Enumerable.Range(1, DateTime.DaysInMonth(today.Year, today.Month)).Select(x => x.ToString("D2")));
        }

        public GraphData GetCorporateGraphDataForYear(Guid companyId)
        {
            // Labels "01" to "12" match strftime's %m for dates from 1 January of the current UTC
            // year.
            return GetGraphData(companyId, "%m", new DateTime(DateTime.UtcNow.Year, 1, 1), Enumerable.Range(1, 12).Select(x => x.ToString("D2")));
        }

        /// <summary>
        /// One point per label: the paid orders and the gift cards sent since the given day, grouped by the strftime format.
        /// </summary>
        private GraphData GetGraphData(Guid companyId, string format, DateTime from, IEnumerable<string> labels)
        {
            using (var db = Connection)
            {
                // The start day is compared as text; for dates stored as "YYYY-MM-DD HH:MM:SS", as
                // CURRENT_TIMESTAMP writes them, "yyyy-MM-dd" sorts before every time on that day,
                // so the whole first day counts.
                var parameters = new { companyId, format, from = from.ToString("yyyy-MM-dd") };
                // GROUP BY gives each label once, so ToDictionary never meets a duplicate key.
                var orders = db.Query<GraphPoint>(
                    @"SELECT strftime(@format, PaidDate) AS Label, count(*) AS Orders, SUM(GrandTotal) AS Amount FROM Orders
                      WHERE CompanyID = @companyId AND Status = 1 AND PaidDate >= @from GROUP BY Label", parameters).ToDictionary(x => x.Label);
                // Gift cards come from their own query because they are dated by SentDate and
                // counted apart from orders.
                var giftCards = db.Query<GraphPoint>(
                    @"SELECT strftime(@format, SentDate) AS Label, count(*) AS GiftCards FROM GiftCard
                      WHERE CompanyID = @companyId AND SentDate >= @from GROUP BY Label", parameters).ToDictionary(x => x.Label);
                // Points follow the caller's label order, and a label missing from a query reads
                // 0. Amount reads the order variable declared by the TryGetValue above it, which
                // is null on a miss, so Orders must stay before Amount.
                return new GraphData
                {
                    Points = labels.Select(label => new GraphPoint
                    {
                        Label = label,
                        Orders = orders.TryGetValue(label, out var order) ? order.Orders : 0,
                        Amount = order?.Amount ?? 0,
                        GiftCards = giftCards.TryGetValue(label, out var giftCard) ? giftCard.GiftCards : 0
                    }).ToList()
                };
            }
        }

        public InventoryDataForToday GetCorporateInventoryDataForToday(Guid companyId)
        {
            using (var db = Connection)
            {
                // Today's gift cards by the UTC day of SentDate; the aggregate always returns one
                // row.
                var inventoryData = db.QueryFirst<InventoryDataForToday>(
                    @"SELECT count(*) AS TotalGiftCards, COALESCE(SUM(UnitPrice), 0) AS TotalAmount FROM GiftCard
                      WHERE CompanyID = @companyId AND date(SentDate) = date('now')", new { companyId });
                // Quantity here counts gift cards per product, not ordered quantities.
                inventoryData.ProductWiseData = db.Query<ProductWiseData>(
                    @"SELECT p.ProductID, p.ProductName, p.Logo AS ProductLogoName, count(*) AS Quantity, SUM(g.UnitPrice) AS Amount
                      FROM GiftCard g JOIN Product p ON p.ProductID = g.ProductID
                      WHERE g.CompanyID = @companyId AND date(g.SentDate) = date('now')
                      GROUP BY p.ProductID ORDER BY p.ProductName", new { companyId }).ToList();
                return inventoryData;
            }
        }
    }
}
