/*
 * Contract for fetching a user by ID and inserting the lines of one order.
 */
using System;
using System.Collections.Generic;
using Jalrono.Entities;

namespace Jalrono.Data.Interfaces
{
    public interface IUserRepository
    {
        UserEntity GetUserByUserId(Guid userId);
        OrderDetailResponse InsertOrders(List<OrderRequest> listOrderRequest, Guid orderId);
    }
}
