/*
 * Reads a company's orders from SQLite and marks them paid. Orders come back either as header rows
 * with a nested product list, filled by WithProducts with one extra query per order, or as flat
 * rows that join each order line with its product through OrderLineRows. Every query filters by
 * company ID as well, so an order ID belonging to another company is not found.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dapper;
using Jalrono.Data.Interfaces;
using Jalrono.Entities;
using Microsoft.Extensions.Options;

namespace Jalrono.Data
{
    public class OrderRepository : BaseRepository, IOrderRepository
    {
        private const string OrderColumns = "SELECT OrderID, PurchaseOrderID, InvoiceNumber, AdminFee, GrandTotal, Status, CreatedDate FROM Orders ";
        /// <summary>
        /// Status 1 is what UpdateOrderStatus writes on payment, so these are paid orders, most
        /// recently paid first.
        /// </summary>
        private const string PaidOrdersOfCompany = OrderColumns + "WHERE CompanyID = @companyId AND Status = 1 ORDER BY PaidDate DESC";
        /// <summary>
        /// One row per order line: an order with three lines comes back three times with the same
        /// header columns.
        /// </summary>
        private const string OrderLineRows =
            @"SELECT o.OrderID, o.PurchaseOrderID, o.InvoiceNumber, o.AdminFee, o.GrandTotal, o.Status, o.CreatedDate,
                     l.ProductID, p.ProductName, p.Logo AS ProductLogo, l.Quantity, l.UnitPrice, l.TotalAmount
              FROM Orders o JOIN OrderLine l ON l.OrderID = o.OrderID JOIN Product p ON p.ProductID = l.ProductID ";

        public OrderRepository(IOptions<AppSettings> settings) : base(settings) { }

        private static List<OrderProduct> Products(IDbConnection db, Guid orderId)
        {
            return db.Query<OrderProduct>(
                @"SELECT l.ProductID, p.ProductName, p.Logo AS ProductLogo, l.Quantity, l.UnitPrice, l.TotalAmount
                  FROM OrderLine l JOIN Product p ON p.ProductID = l.ProductID WHERE l.OrderID = @orderId", new { orderId }).ToList();
        }

        /// <summary>
        /// Fills and returns the same list; N orders cost N further queries on the same connection.
        /// </summary>
        private static List<T> WithProducts<T>(IDbConnection db, List<T> orders) where T : OrderResponse
        {
            orders.ForEach(order => order.product = Products(db, order.OrderID));
            return orders;
        }

        public AllOrderResponse GetConfirmedOrders(Guid orderId, Guid companyId)
        {
            using (var db = Connection)
            {
                // FirstOrDefault gives null when no order matches both the ID and the company.
                return WithProducts(db, db.Query<AllOrderResponse>(OrderColumns + "WHERE OrderID = @orderId AND CompanyID = @companyId", new { orderId, companyId }).ToList()).FirstOrDefault();
            }
        }

        public StatusEntity UpdateOrderStatus(Guid orderId, string purchaseOrderNumber, string invoiceNumber, Guid companyId, Guid userId)
        {
            using (var db = Connection)
            {
                // COALESCE keeps the stored purchase order or invoice number when the argument is
                // null. PaidDate comes from SQLite's CURRENT_TIMESTAMP, UTC text. Calling again on
                // a paid order succeeds and overwrites PaidBy and PaidDate.
                return db.Execute(
                    @"UPDATE Orders SET Status = 1, PurchaseOrderID = COALESCE(@purchaseOrderNumber, PurchaseOrderID),
                        InvoiceNumber = COALESCE(@invoiceNumber, InvoiceNumber), PaidBy = @userId, PaidDate = CURRENT_TIMESTAMP
                      WHERE OrderID = @orderId AND CompanyID = @companyId", new { orderId, purchaseOrderNumber, invoiceNumber, companyId, userId }) > 0
                    ? new StatusEntity(true, "Payment done successfully")
                    : new StatusEntity(false, "Order not found");
            }
        }

        public List<OrderResponse> getOrders(Guid companyId)
        {
            using (var db = Connection)
            {
                return WithProducts(db, db.Query<OrderResponse>(OrderColumns + "WHERE CompanyID = @companyId ORDER BY CreatedDate DESC", new { companyId }).ToList());
            }
        }

        public List<OrderDetails> GetOrderDetails(Guid companyId)
        {
            using (var db = Connection)
            {
                return db.Query<OrderDetails>(OrderLineRows + "WHERE o.CompanyID = @companyId ORDER BY o.CreatedDate DESC", new { companyId }).ToList();
            }
        }

        public List<Invoice> GetInvoice(Guid companyId)
        {
            using (var db = Connection)
            {
                // Same result shape as WithProducts gives, built with a loop.
                var invoices = db.Query<Invoice>(PaidOrdersOfCompany, new { companyId }).ToList();
                foreach (var invoice in invoices)
                {
                    invoice.product = Products(db, invoice.OrderID);
                }
                return invoices;
            }
        }

        public List<Invoice> GetSendInvoiceEmail(Guid orderId, Guid companyId)
        {
            using (var db = Connection)
            {
                // One Invoice per order line, the flat shape the invoice branch in SendEmail uses:
                // its first row fills order fields and every row becomes an item row.
                return db.Query<Invoice>(OrderLineRows + "WHERE o.OrderID = @orderId AND o.CompanyID = @companyId", new { orderId, companyId }).ToList();
            }
        }

        public List<Inventory> GetInventory(Guid companyId)
        {
            using (var db = Connection)
            {
                // Inventory here means the company's paid orders, each with its products.
                return WithProducts(db, db.Query<Inventory>(PaidOrdersOfCompany, new { companyId }).ToList());
            }
        }
    }
}
