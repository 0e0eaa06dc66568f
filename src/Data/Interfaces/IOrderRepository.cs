/*
 * Contract for reading a company's orders, invoices and inventory, marking an order paid with
 * optional purchase order and invoice numbers, and fetching invoice rows for mail.
 */
using System;
using System.Collections.Generic;
using Jalrono.Entities;

namespace Jalrono.Data.Interfaces
{
    public interface IOrderRepository
    {
        AllOrderResponse GetConfirmedOrders(Guid orderId, Guid companyId);
        StatusEntity UpdateOrderStatus(Guid orderId, string purchaseOrderNumber, string invoiceNumber, Guid companyId, Guid userId);
        List<OrderResponse> getOrders(Guid companyId);
        List<OrderDetails> GetOrderDetails(Guid companyId);
        List<Invoice> GetInvoice(Guid companyId);
        List<Invoice> GetSendInvoiceEmail(Guid orderId, Guid companyId);
        List<Inventory> GetInventory(Guid companyId);
    }
}
