/*
 * Contract for a company's inventory and gift card transactions: ordered products, inventory
 * overview and lists, toggling inventory users, sending gift cards and listing transactions.
 */
using System;
using System.Collections.Generic;
using Jalrono.Entities;

namespace Jalrono.Data.Interfaces
{
    public interface ITransactionRepository
    {
        List<OrderedProducts> GetOrderedProducts(Guid companyId, Guid inventoryId);
        StatusEntity AddOrderedProducts(AddOrderedProductsRequest request);
        GetInventoryDetails GetInventoryListOverView(GetInventoryListOverView request);
        StatusEntity ActiveDeActiveInventoryUser(ActiveDeActiveInventoryUser request);
        List<Inventory> GetInventoryList(Guid companyId);
        SendGiftCardToUserResponse SendGiftCardToUser(InventoryEntityRequest request);
        List<InventoryEntity> GetTransactionList(Guid companyId);
    }
}
