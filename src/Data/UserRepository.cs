/*
 * Reads a user by id and saves an order with its lines in one transaction. InsertOrders takes the
 * order header from the first request in the list and the lines from all of them. It either
 * creates an order under the creator's company or updates an existing unpaid one, replaces every
 * line, commits, and then reads the saved header back.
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
    public class UserRepository : BaseRepository, IUserRepository
    {
        public UserRepository(IOptions<AppSettings> settings) : base(settings) { }

        public UserEntity GetUserByUserId(Guid userId)
        {
            using (var db = Connection)
            {
                // The constant column sets Success to true on a found user; no match returns null.
                // ProfileImage, IsActive and Message stay at their defaults.
                return db.QueryFirstOrDefault<UserEntity>(
                    "SELECT Id, FirstName, LastName, EmailID, MobileNumber, DOB, Gender, CompanyID, 1 AS Success FROM Users WHERE Id = @userId", new { userId });
            }
        }

        public OrderDetailResponse InsertOrders(List<OrderRequest> listOrderRequest, Guid orderId)
        {
            // The list must be non-empty, or indexing throws ArgumentOutOfRangeException. Header
            // fields on later elements are ignored.
            var first = listOrderRequest[0];
            using (var db = Connection)
            {
                // The connection is opened explicitly because BeginTransaction needs an open
                // connection.
                db.Open();
                using (var transaction = db.BeginTransaction())
                {
                    // The resolved orderId is fixed once here, so a newly generated id is the one
                    // used by the delete, the line inserts and the read-back.
                    var order = new { orderId = orderId == Guid.Empty ? Guid.NewGuid() : orderId, first.PurchaseOrderID, first.InvoiceNumber, first.AdminFee, first.GrandTotal, first.CreatedBy, first.Status };
                    // A new order copies CompanyID from the creator's Users row and sets PaidDate
                    // only when Status is true. If CreatedBy matches no user, nothing is inserted.
                    // An existing order is changed only while Status is 0. Either failure leaves
                    // saved at 0.
                    var saved = orderId == Guid.Empty
                        ? db.Execute(@"INSERT INTO Orders (OrderID, CompanyID, PurchaseOrderID, InvoiceNumber, AdminFee, GrandTotal, Status, CreatedBy, PaidDate)
                                       SELECT @orderId, CompanyID, @PurchaseOrderID, @InvoiceNumber, @AdminFee, @GrandTotal, @Status, @CreatedBy, CASE WHEN @Status THEN CURRENT_TIMESTAMP END
                                       FROM Users WHERE Id = @CreatedBy", order, transaction)
                        : db.Execute("UPDATE Orders SET AdminFee = @AdminFee, GrandTotal = @GrandTotal WHERE OrderID = @orderId AND Status = 0", order, transaction);
                    if (saved == 0)
                    {
                        // Returning here disposes the transaction without committing, so nothing
                        // from this call is kept.
                        return new OrderDetailResponse { Success = false, Message = "Order not found" };
                    }
                    // Deleting first makes the stored lines match the request exactly; for a new
                    // order it removes nothing.
                    db.Execute("DELETE FROM OrderLine WHERE OrderID = @orderId", order, transaction);
                    db.Execute("INSERT INTO OrderLine (OrderID, ProductID, Quantity, UnitPrice, TotalAmount) VALUES (@OrderID, @ProductID, @Quantity, @UnitPrice, @TotalAmount)",
                        listOrderRequest.Select(x => new { OrderID = order.orderId, x.ProductID, x.Quantity, x.UnitPrice, x.TotalAmount }), transaction);
                    transaction.Commit();
                    // The read-back runs after commit, so it sees the committed header. QueryFirst
                    // throws only if the row has vanished.
                    var response = db.QueryFirst<OrderDetailResponse>(
                        "SELECT OrderID, PurchaseOrderID, InvoiceNumber, GrandTotal, 1 AS Success FROM Orders WHERE OrderID = @orderId", order);
                    response.Message = "Order saved";
                    return response;
                }
            }
        }
    }
}
