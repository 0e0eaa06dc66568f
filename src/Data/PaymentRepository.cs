/*
 * Records payment outcomes and manages a user's saved cards, using Dapper over the Connection
 * supplied by BaseRepository. Each method opens its own connection in a using block, runs one SQL
 * statement and maps the result. The two writes report success once their statement completes,
 * while DeleteSavedCard uses the affected-row count to tell a removed card from a missing one.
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
    public class PaymentRepository : BaseRepository, IPaymentRepository
    {
        public PaymentRepository(IOptions<AppSettings> settings) : base(settings) { }

        public StatusEntity InsertPaymentLog(PaymentLogEntity payLog)
        {
            using (var db = Connection)
            {
                // Dapper binds each @name to the PaymentLogEntity property of that name, so the
                // snake_case parameters come from the matching properties even though the columns
                // are named differently.
                db.Execute(@"INSERT INTO PaymentLog (RefID, UserId, ReceiverID, Status, Paid, Amount, Currency, FailureMessage, ReceiptNumber, SellerMessage, NetworkStatus, RiskLevel, OutcomeType)
                             VALUES (@RefID, @UserId, @ReceiverID, @Status, @Paid, @Amount, @Currency, @FailureMessage, @ReceiptNumber, @seller_message, @outcome_network_status, @outcome_risk_level, @outcome_type)", payLog);
            }
            return new StatusEntity(true, "Payment log saved");
        }

        public StatusEntity UpdateCompanyUserCardDetails(CompanyChargePaymnetEntity cardDetails, Guid userId)
        {
            using (var db = Connection)
            {
                // The card object's properties supply @Name, @Brand, @Last4, @ExpMonth and
                // @ExpYear; CustomerId and userId are added next. Charge must be non-null or
                // reading its CustomerId throws NullReferenceException.
                var parameters = new DynamicParameters(cardDetails.CardDetails);
                parameters.AddDynamicParams(new { cardDetails.Charge.CustomerId, userId });
                // SQLite's INSERT OR REPLACE replaces a row that conflicts on a unique constraint
                // instead of failing, so saving the same card again overwrites it.
                db.Execute(@"INSERT OR REPLACE INTO SavedCard (CustomerId, UserID, Name, Brand, Last4, ExpMonth, ExpYear)
                             VALUES (@CustomerId, @userId, @Name, @Brand, @Last4, @ExpMonth, @ExpYear)", parameters);
            }
            return new StatusEntity(true, "Card saved");
        }

        public List<CardListEntity> GetSavedCardDetails(Guid userId)
        {
            using (var db = Connection)
            {
                // Returns an empty list, not null, when the user has no saved cards.
                return db.Query<CardListEntity>("SELECT CustomerId, Name, Brand, Last4, ExpMonth, ExpYear FROM SavedCard WHERE UserID = @userId", new { userId }).ToList();
            }
        }

        public StatusEntity DeleteSavedCard(string customerId, Guid userId)
        {
            using (var db = Connection)
            {
                // Both customer id and user id must match, so a row is removed only when it
                // belongs to the given user; zero affected rows yields the failure status.
                return db.Execute("DELETE FROM SavedCard WHERE CustomerId = @customerId AND UserID = @userId", new { customerId, userId }) > 0
                    ? new StatusEntity(true, "Card deleted")
                    : new StatusEntity(false, "Card not found");
            }
        }
    }
}
