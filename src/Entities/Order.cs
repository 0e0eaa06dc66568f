/*
 * Defines the shapes for orders, inventories, payments, saved cards, user assignment and gift
 * cards. Several are bound by name in the repositories' SQL, so a property's exact spelling
 * matters: renaming one changes which parameter or column it matches. Inheritance is used to reuse
 * fields, such as Inventory reusing OrderResponse and GetInventoryDetails reusing OrderProduct.
 */
using System;
using System.Collections.Generic;

namespace Jalrono.Entities
{
    public class ConfirmOrderList
    {
        public Guid OrderID { get; set; }
        public List<OrderRequest> listOrderRequest { get; set; }
    }

    /// <summary>
    /// One order line. The header fields AdminFee, GrandTotal, Status, CreatedBy, PurchaseOrderID
    /// and InvoiceNumber repeat on every line, and InsertOrders reads them only from the first
    /// element.
    /// </summary>
    public class OrderRequest
    {
        public Guid ProductID { get; set; }
        public int Quantity { get; set; }
        public decimal UnitPrice { get; set; }
        public decimal TotalAmount { get; set; }
        public decimal AdminFee { get; set; }
        public decimal GrandTotal { get; set; }
        /// <summary>
        /// True marks the order paid; InsertOrders then sets PaidDate, and only Status 0 orders can
        /// be updated later.
        /// </summary>
        public bool Status { get; set; }
        public Guid CreatedBy { get; set; }
        public string PurchaseOrderID { get; set; }
        public string InvoiceNumber { get; set; }
    }

    /// <summary>
    /// Filled by InsertOrders' read-back on success, or carries only Success false and a message.
    /// </summary>
    public class OrderDetailResponse
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public Guid OrderID { get; set; }
        public string PurchaseOrderID { get; set; }
        public string InvoiceNumber { get; set; }
        public decimal GrandTotal { get; set; }
    }

    public class OrderProduct
    {
        public Guid ProductID { get; set; }
        public string ProductName { get; set; }
        public string ProductLogo { get; set; }
        public string LogoPath { get; set; }
        public int Quantity { get; set; }
        public decimal UnitPrice { get; set; }
        public decimal TotalAmount { get; set; }
    }

    public class OrderResponse
    {
        public Guid OrderID { get; set; }
        public string PurchaseOrderID { get; set; }
        public string InvoiceNumber { get; set; }
        public decimal AdminFee { get; set; }
        public decimal GrandTotal { get; set; }
        public bool Status { get; set; }
        public DateTime CreatedDate { get; set; }
        public List<OrderProduct> product { get; set; }
    }

    public class AllOrderResponse : OrderResponse
    {
    }

    /// <summary>
    /// An inventory is an order: InventoryID is a read-only alias of OrderID, so it cannot be set
    /// separately.
    /// </summary>
    public class Inventory : OrderResponse
    {
        public Guid InventoryID => OrderID;
    }

    /// <summary>
    /// Flattens a product line together with its order header into one row.
    /// </summary>
    public class OrderDetails : OrderProduct
    {
        public Guid OrderID { get; set; }
        public string PurchaseOrderID { get; set; }
        public string InvoiceNumber { get; set; }
        public decimal AdminFee { get; set; }
        public decimal GrandTotal { get; set; }
        public bool Status { get; set; }
        public DateTime CreatedDate { get; set; }
    }

    public class Invoice : OrderDetails
    {
        public List<OrderProduct> product { get; set; }
    }

    public class CardDetails
    {
        public string Name { get; set; }
        public string Brand { get; set; }
        public string Last4 { get; set; }
        public int ExpMonth { get; set; }
        public int ExpYear { get; set; }
    }

    /// <summary>
    /// Adds the CustomerId stored with each saved card, which is also the key DeleteSavedCard uses.
    /// </summary>
    public class CardListEntity : CardDetails
    {
        public string CustomerId { get; set; }
    }

    public class CardToken
    {
        public string Token { get; set; }
    }

    public class ChargeEntity
    {
        public decimal Amount { get; set; }
        public string Currency { get; set; }
        public string CustomerId { get; set; }
    }

    /// <summary>
    /// UpdateCompanyUserCardDetails stores CardDetails and Charge.CustomerId, so both must be set
    /// when the card is saved.
    /// </summary>
    public class CompanyChargePaymnetEntity
    {
        public Guid OrderID { get; set; }
        public string PurchaseOrderNumber { get; set; }
        public string InvoiceNumber { get; set; }
        public bool ToSaveCard { get; set; }
        public CardDetails CardDetails { get; set; }
        public CardToken Card { get; set; }
        public ChargeEntity Charge { get; set; }
    }

    public class CompanyPayEntity
    {
        public ChargeEntity Charge { get; set; }
        public List<OrderRequest> ListOrderRequest { get; set; }
    }

    /// <summary>
    /// The snake_case names are the SQL parameter names in InsertPaymentLog, so they must stay as
    /// spelled. Amount is a long, unlike the decimal amounts elsewhere.
    /// </summary>
    public class PaymentLogEntity
    {
        public Guid UserId { get; set; }
        public Guid ReceiverID { get; set; }
        public string RefID { get; set; }
        public string Status { get; set; }
        public bool Paid { get; set; }
        public long Amount { get; set; }
        public string Currency { get; set; }
        public string FailureMessage { get; set; }
        public string ReceiptNumber { get; set; }
        public string seller_message { get; set; }
        public string outcome_network_status { get; set; }
        public string outcome_risk_level { get; set; }
        public string outcome_type { get; set; }
    }

    public class AddOrderedProductsRequest
    {
        public Guid InventoryID { get; set; }
        public Guid productId { get; set; }
        public Guid? UserID { get; set; }
        public Guid? GroupId { get; set; }
        public Guid CreatedBy { get; set; }
        public Guid CompanyID { get; set; }
        public string BatchID { get; set; }
    }

    public class OrderedProducts
    {
        public Guid InventoryID { get; set; }
        public Guid ProductID { get; set; }
        public Guid UserID { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string EmailID { get; set; }
        /// <summary>
        /// Null for users assigned individually rather than through a group.
        /// </summary>
        public Guid? GroupID { get; set; }
        public string GroupName { get; set; }
        public string BatchID { get; set; }
        public bool IsActive { get; set; }
    }

    public class GetInventoryListOverView
    {
        public Guid CompanyID { get; set; }
        public Guid InventoryID { get; set; }
        public Guid ProductID { get; set; }
    }

    /// <summary>
    /// Its InventoryID comes from OrderLine.OrderID. Assigned and Users are set only after the row
    /// is found, and LogoPath is never selected by that query.
    /// </summary>
    public class GetInventoryDetails : OrderProduct
    {
        public Guid InventoryID { get; set; }
        public int Assigned { get; set; }
        public List<OrderedProducts> Users { get; set; }
    }

    /// <summary>
    /// The inventory, product and user ids identify the assignment, and CompanyID limits the update
    /// to that company's inventories.
    /// </summary>
    public class ActiveDeActiveInventoryUser
    {
        public Guid CompanyID { get; set; }
        public Guid InventoryID { get; set; }
        public Guid ProductID { get; set; }
        public Guid UserID { get; set; }
        public bool IsActive { get; set; }
    }

    public class InventoryEntityRequest
    {
        public Guid InventoryID { get; set; }
        public Guid ProductID { get; set; }
        public string ProductName { get; set; }
        public decimal UnitPrice { get; set; }
        public Guid UserID { get; set; }
        public Guid CompanyID { get; set; }
        /// <summary>
        /// Only entries with IsActive true become gift card rows; UserID is the sender, not a
        /// recipient.
        /// </summary>
        public List<UserResponse> ListUser { get; set; }
    }

    public class SendGiftCardToUserResponse
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public string CompanyName { get; set; }
    }

    /// <summary>
    /// Rows from GetTransactionList, where IsActive is forced to true and MobileNumber and LogoPath
    /// stay unset.
    /// </summary>
    public class InventoryEntity : UserResponse
    {
        public string ProductName { get; set; }
        public string ProductLogo { get; set; }
        public string LogoPath { get; set; }
        public decimal UnitPrice { get; set; }
        public DateTime SentDate { get; set; }
    }
}
