/*
 * Manages inventories, which are orders addressed by an InventoryID equal to Orders.OrderID. It
 * assigns users to a product in an inventory, toggles their active flag, lists assignments and
 * records gift cards sent to them. Most queries scope by CompanyID through Orders, so a company
 * sees only its own inventories. GetInventoryListOverView reuses GetOrderedProducts for its user
 * list, and GetInventoryList hands off to an OrderRepository built from the same settings.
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
    public class TransactionRepository : BaseRepository, ITransactionRepository
    {
        public TransactionRepository(IOptions<AppSettings> settings) : base(settings) { }

        public List<OrderedProducts> GetOrderedProducts(Guid companyId, Guid inventoryId)
        {
            using (var db = Connection)
            {
                // The inner join to Users drops assignments whose user row is missing. The LEFT
                // JOIN to Groups keeps individually added users, who come back with null GroupID
                // and GroupName.
                return db.Query<OrderedProducts>(
                    @"SELECT iu.InventoryID, iu.ProductID, iu.UserID, u.FirstName, u.LastName, u.EmailID, iu.GroupID, g.GroupName, iu.BatchID, iu.IsActive
                      FROM InventoryUser iu JOIN Orders o ON o.OrderID = iu.InventoryID JOIN Users u ON u.Id = iu.UserID
                      LEFT JOIN Groups g ON g.GroupID = iu.GroupID
                      WHERE o.CompanyID = @companyId AND iu.InventoryID = @inventoryId ORDER BY u.FirstName", new { companyId, inventoryId }).ToList();
            }
        }

        public StatusEntity AddOrderedProducts(AddOrderedProductsRequest request)
        {
            using (var db = Connection)
            {
                // Precondition: the order must belong to the company, have Status 1 and contain
                // the product in an OrderLine. Otherwise nothing is inserted. @productId binds
                // from the lowercase property of the same name.
                if (db.ExecuteScalar<long>(
                        @"SELECT count(*) FROM Orders o JOIN OrderLine l ON l.OrderID = o.OrderID
                          WHERE o.OrderID = @InventoryID AND o.CompanyID = @CompanyID AND o.Status = 1 AND l.ProductID = @productId", request) == 0)
                {
                    return new StatusEntity(false, "Product not found in the inventory");
                }
                // Inserts the single user with a null GroupID if they belong to the company, plus
                // every active member of the group with its GroupID. A null UserID or GroupId
                // matches no rows, because = NULL is never true. For example, one user plus a
                // group of three active members gives up to four rows, fewer when OR IGNORE skips
                // conflicts.
                var added = db.Execute(
                    @"INSERT OR IGNORE INTO InventoryUser (InventoryID, ProductID, UserID, GroupID, BatchID, CreatedBy)
                      SELECT @InventoryID, @productId, UserID, NULL, @BatchID, @CreatedBy FROM CompanyUser WHERE UserID = @UserID AND CompanyID = @CompanyID
                      UNION SELECT @InventoryID, @productId, UserID, @GroupId, @BatchID, @CreatedBy FROM GroupUser WHERE GroupID = @GroupId AND IsActive = 1", request);
                // The count is the number of rows actually inserted; zero inserted gives Success
                // false with the message "0 user(s) added to the product".
                return new StatusEntity(added > 0, added + " user(s) added to the product");
            }
        }

        public GetInventoryDetails GetInventoryListOverView(GetInventoryListOverView request)
        {
            using (var db = Connection)
            {
                // Returns null when the company, inventory and product do not match an order line,
                // and the user list is then left unset.
                var details = db.QueryFirstOrDefault<GetInventoryDetails>(
                    @"SELECT l.OrderID AS InventoryID, l.ProductID, p.ProductName, p.Logo AS ProductLogo, l.Quantity, l.UnitPrice, l.TotalAmount
                      FROM OrderLine l JOIN Orders o ON o.OrderID = l.OrderID JOIN Product p ON p.ProductID = l.ProductID
                      WHERE o.CompanyID = @CompanyID AND l.OrderID = @InventoryID AND l.ProductID = @ProductID", request);
                if (details != null)
                {
                    // GetOrderedProducts opens its own second connection and returns every
                    // product's users for the inventory, so the rows are filtered in memory to
                    // this product.
                    details.Users = GetOrderedProducts(request.CompanyID, request.InventoryID).Where(x => x.ProductID == request.ProductID).ToList();
                    // Assigned counts only the active assignments; for example, five users with
                    // two deactivated gives 3.
                    details.Assigned = details.Users.Count(x => x.IsActive);
                }
                return details;
            }
        }

        public StatusEntity ActiveDeActiveInventoryUser(ActiveDeActiveInventoryUser request)
        {
            using (var db = Connection)
            {
                // The subquery rejects inventories of other companies, so a mismatched CompanyID
                // also produces "User not found in the inventory".
                return db.Execute(
                    @"UPDATE InventoryUser SET IsActive = @IsActive WHERE InventoryID = @InventoryID AND ProductID = @ProductID AND UserID = @UserID
                        AND InventoryID IN (SELECT OrderID FROM Orders WHERE CompanyID = @CompanyID)", request) > 0
                    ? new StatusEntity(true, request.IsActive ? "User activated" : "User deactivated")
                    : new StatusEntity(false, "User not found in the inventory");
            }
        }

        public List<Inventory> GetInventoryList(Guid companyId)
        {
            // Uses the settings field from BaseRepository so the new repository reaches the same
            // database.
            return new OrderRepository(settings).GetInventory(companyId);
        }

        public SendGiftCardToUserResponse SendGiftCardToUser(InventoryEntityRequest request)
        {
            using (var db = Connection)
            {
                // Given a sequence, Dapper inserts one row per element, here one per active user;
                // inactive users are skipped. ListUser must be non-null, or Where throws. The User
                // alias feeds @User, and SentBy records the requesting user.
                db.Execute(
                    @"INSERT INTO GiftCard (CompanyID, InventoryID, ProductID, ProductName, UnitPrice, UserID, FirstName, LastName, EmailID, SentBy)
                      VALUES (@CompanyID, @InventoryID, @ProductID, @ProductName, @UnitPrice, @User, @FirstName, @LastName, @EmailID, @SentBy)",
                    request.ListUser.Where(x => x.IsActive).Select(x => new { request.CompanyID, request.InventoryID, request.ProductID, request.ProductName, request.UnitPrice, User = x.UserID, x.FirstName, x.LastName, x.EmailID, SentBy = request.UserID }));
                // Success is true even when no user was active and no row was inserted.
                // CompanyName is null if no Company row matches.
                return new SendGiftCardToUserResponse
                {
                    Success = true,
                    Message = "Gift cards recorded",
                    CompanyName = db.ExecuteScalar<string>("SELECT CompanyName FROM Company WHERE CompanyID = @CompanyID", request)
                };
            }
        }

        public List<InventoryEntity> GetTransactionList(Guid companyId)
        {
            using (var db = Connection)
            {
                // Every gift card row is reported with IsActive 1. The LEFT JOIN keeps cards whose
                // product row is gone, with a null logo, and the newest sends come first.
                return db.Query<InventoryEntity>(
                    @"SELECT g.UserID, g.FirstName, g.LastName, g.EmailID, 1 AS IsActive, g.ProductName, p.Logo AS ProductLogo, g.UnitPrice, g.SentDate
                      FROM GiftCard g LEFT JOIN Product p ON p.ProductID = g.ProductID
                      WHERE g.CompanyID = @companyId ORDER BY g.SentDate DESC", new { companyId }).ToList();
            }
        }
    }
}
