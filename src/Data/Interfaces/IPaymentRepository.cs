/*
 * Contract for logging payments and for saving, listing and deleting a user's stored card details.
 */
using System;
using System.Collections.Generic;
using Jalrono.Entities;

namespace Jalrono.Data.Interfaces
{
    public interface IPaymentRepository
    {
        StatusEntity InsertPaymentLog(PaymentLogEntity payLog);
        StatusEntity UpdateCompanyUserCardDetails(CompanyChargePaymnetEntity cardDetails, Guid userId);
        List<CardListEntity> GetSavedCardDetails(Guid userId);
        StatusEntity DeleteSavedCard(string customerId, Guid userId);
    }
}
