/*
 * Exposes a company's order workflow over HTTP: building order rows, charging them through Stripe,
 * recording the payment, marking the order as paid and emailing an invoice. CorporateCharge and
 * Pay set the global Stripe client, build a ChargeCreateOptions and hand it to
 * StripeChargeService, whose null result means failure. A non-null charge is then logged through
 * InsertPaymentLog before the orders are updated or inserted. Several read endpoints rebuild each
 * product's LogoPath from configuration. User, company and email identity come from the inherited
 * UserId, CompanyID and EmailId members.
 */
using System;
using System.IO;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Stripe;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Jalrono.Entities;
using Jalrono.Data.Interfaces;
using Microsoft.Extensions.Configuration;
using Jalrono.Common.Logging;
using Jalrono.Common.Helper;
using Invoice = Jalrono.Entities.Invoice;

namespace Jalrono.CorporateAPI.Controllers
{
    /// <summary>
    /// Every action requires an authenticated caller unless it carries AllowAnonymous, as
    /// ConfirmOrder, UpdateConfirmOrder, GetSavedCardDetails, DeleteSavedCard and GetInvoice do.
    /// </summary>
    [Authorize]
    public class OrdersController : BaseController
    {
        /// <summary>
        /// Orders are read and updated through the order repository, while payment logs and saved
        /// cards go through the payment repository.
        /// </summary>
        private readonly IOrderRepository _orderRepository;
        private readonly IPaymentRepository _paymentRepository;

        private readonly IConfiguration _configuration;

        /// <summary>
        /// The user repository is the one that inserts order rows, both for confirmation and after
        /// a direct payment.
        /// </summary>
        private readonly IUserRepository _userRepository;

        public OrdersController(IOrderRepository orderRepository, IPaymentRepository PaymentRepository, IConfiguration IConfiguration, IUserRepository userRepository
        )
        {
            _orderRepository = orderRepository;
            _paymentRepository = PaymentRepository;
            _configuration = IConfiguration;
            _userRepository = userRepository;
        }

        /// <summary>
        /// Charges an existing order with a card token, either one-off or by first saving it as a
        /// Stripe customer, then logs the payment, marks the order with its PO and invoice numbers
        /// and emails the invoice.
        /// </summary>
        [HttpPost("CorporateCharge")]
        public async Task<StatusEntity> CorporateCharge(CompanyChargePaymnetEntity cardDetails)
        {
            // Stripe amounts are in the smallest currency unit, so a decimal amount is scaled by
            // 100: 12.50 becomes 1250.
            var baseprice = 100;
            var status = new StatusEntity(false, "");
            try
            {
                // StripeConfiguration.StripeClient is process-wide static state. It is set here
                // before any Stripe call, including the customer creation inside SaveCardDetails,
                // which relies on this line having run first.
                StripeConfiguration.StripeClient = new StripeClient(_configuration.GetValue<string>("StripeApiKey"), apiBase: _configuration.GetValue<string>("StripeApiBase"));
                Charge charge = null;
                // A missing CardDetails object ends the request with a failure status before
                // anything is sent to Stripe.
                if (cardDetails.CardDetails == null)
                {
                    status.Success = false;
                    status.Message = "Please Enter the Card Details";
                    return status;
                }
                // When the card is to be saved, the charge targets the new Stripe customer instead
                // of the raw token.
                if (cardDetails.ToSaveCard)
                {
                    var customerId = SaveCardDetails(cardDetails);
                    var newStripeCharge = new ChargeCreateOptions
                    {
                        Amount = Convert.ToInt32(cardDetails.Charge.Amount * baseprice),
                        Currency = cardDetails.Charge.Currency,
                        Description = EmailId,

                        Customer = customerId
                    };
                    charge = StripeChargeService(newStripeCharge);
                }
                else
                {
                    // One-off path: the token is used directly as the charge source and no
                    // customer is stored.
                    var newStripeCharge = new ChargeCreateOptions
                    {
                        Amount = Convert.ToInt32(cardDetails.Charge.Amount * baseprice),
                        Currency = cardDetails.Charge.Currency,
                        Description = EmailId,

                        Source = cardDetails.Card.Token,
                    };

                    charge = StripeChargeService(newStripeCharge);
                }
                // A null charge is how StripeChargeService reports any Stripe error, so this
                // branch covers declined and failed calls alike.
                if (charge != null)
                {
                    status = InsertPaymentLog(charge);
                    // The status returned to the caller is the result of the order update, which
                    // replaces the status from the payment log insert.
                    status = UpdateOrderStatus(cardDetails.OrderID, cardDetails.PurchaseOrderNumber, cardDetails.InvoiceNumber, CompanyID, UserId);
                    if (status.Success)
                    {
                        // The invoice email goes out only when the order update reports success.
                        GetSendInvoiceEmail(cardDetails.OrderID);
                    }
                    return status;
                }
                else
                {
                    status.Success = false;
                    status.Message = "Error in payment processing";
                    return status;
                }
            }
            catch (Exception ex)
            {
                SerilogLogging.LogException("PaymentController", "Charge", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Loads the invoice rows for an order within the current company, fills in logo URLs and
        /// sends them by SendGrid to the current user's email address.
        /// </summary>
        [HttpGet("GetSendInvoiceEmail")]
        public async Task<List<Invoice>> GetSendInvoiceEmail(Guid orderID)
        {
            List<Invoice> listOrderRequest = new List<Invoice>();
            SendVerificationMailReq message = new SendVerificationMailReq();
            try
            {
                listOrderRequest = _orderRepository.GetSendInvoiceEmail(orderID, CompanyID);
                listOrderRequest.ForEach((x) => {
                    // LogoPath is the configured image base joined to the stored logo name with a
                    // backslash.
                    x.LogoPath = _configuration.GetValue<string>("RxImages:GetProductImageUrl") + @"\" + x.ProductLogo;
                });
                message.MethodName = "GetSendInvoiceEmail";
                message.Subject = "Invoice for Your Order";
                message.ApiKey = _configuration.GetValue<string>("SendMail:SendGridKey");
                message.ToEmailID = EmailId;
                message.FromMail = _configuration.GetValue<string>("SendMail:NoReplyMailID");
                message.UserID = UserId;
                // The mail template path is resolved against the process working directory, not
                // the application's content root.
                message.MailTempPath = Path.Combine(Environment.CurrentDirectory, _configuration.GetValue<string>("SendMail:InvoiceMail"));
                message.InvoiceData = listOrderRequest;
                SendEmail.SendMailBySendGrid(message);
                
            }
            catch (Exception ex)
            {
                // Errors in loading or mailing are logged and not rethrown, so the caller still
                // gets whatever list was loaded.
                SerilogLogging.LogException("OrdersController", "SendInvoiceEmail", ex);
            }
            return listOrderRequest;
        }
        /// <summary>
        /// Stamps every submitted row with one freshly generated purchase order number and matching
        /// invoice number, then inserts the rows as unpaid.
        /// </summary>
        [HttpPost("ConfirmOrder")]     
        [AllowAnonymous]
        public async Task<OrderDetailResponse> ConfirmOrder(ConfirmOrderList confirmOrderList)
        {
            OrderDetailResponse response = new OrderDetailResponse();
            try
            {
                // The PO number is "PO", an eight-digit UTC date and six random characters, 16
                // characters in all.
                var po = "PO" + DateTime.UtcNow.ToString("yyyyMMdd") + RandomString.RandomStringGenerator(6);
                // Substring(2, 14) drops only the "PO" prefix, so the invoice number shares the
                // date and random suffix of the PO.
                var inv = "INV" + po.Substring(2, (po.Length - 2));
                foreach (var x in confirmOrderList.listOrderRequest)
                {
                    x.Status = false;
                    x.CreatedBy = UserId;
                    x.PurchaseOrderID = po;
                    x.InvoiceNumber = inv;
                    // Each row's GrandTotal is the whole list's TotalAmount sum plus that row's
                    // own AdminFee: rows of 40 and 60 with a fee of 5 each both get 105.
                    x.GrandTotal = confirmOrderList.listOrderRequest.Sum(y => y.TotalAmount) + x.AdminFee;
                }
                // On an exception the logged error leaves an empty OrderDetailResponse as the
                // result.
                response = _userRepository.InsertOrders(confirmOrderList.listOrderRequest, confirmOrderList.OrderID);

            }
            catch (Exception ex)
            {

                SerilogLogging.LogException("CorporateApi_OrdersController", "SaveOrder", ex);
            }
            return response;
        }
        /// <summary>
        /// Same as ConfirmOrder but keeps whatever PO and invoice numbers the rows already carry.
        /// </summary>
        [HttpPost("UpdateConfirmOrder")]
        [AllowAnonymous]
        public async Task<OrderDetailResponse> UpdateConfirmOrder(ConfirmOrderList confirmOrderList)
        {
            OrderDetailResponse response = new OrderDetailResponse();
            try
            {
                foreach (var x in confirmOrderList.listOrderRequest)
                {
                    x.Status = false;
                    x.CreatedBy = UserId;
                    // GrandTotal is recomputed the same way as in ConfirmOrder, so edits to any
                    // row's TotalAmount change every row's total.
                    x.GrandTotal = confirmOrderList.listOrderRequest.Sum(y => y.TotalAmount) + x.AdminFee;
                }
                response = _userRepository.InsertOrders(confirmOrderList.listOrderRequest, confirmOrderList.OrderID);

            }
            catch (Exception ex)
            {

                SerilogLogging.LogException("CorporateApi_OrdersController", "SaveOrder", ex);
            }
            return response;
        }


        /// <summary>
        /// Returns the confirmed order with logo URLs filled in. On failure it returns the response
        /// as far as it got, or an empty one.
        /// </summary>
        [HttpPost("GetConfirmedOrders")]
        public async Task<AllOrderResponse> GetConfirmedOrders(Guid OrderID)
        {
            AllOrderResponse response = new AllOrderResponse();
            try
            {
                response = _orderRepository.GetConfirmedOrders(OrderID, CompanyID);
                foreach (var x in response.product)
                {
                    x.LogoPath = _configuration.GetValue<string>("RxImages:GetProductImageUrl") + @"\" + x.ProductLogo;
                }
            }
            catch (Exception ex)
            {
                SerilogLogging.LogException("CorporateAPi_OrdersController", "GetConfirmedOrders", ex);
            }
            return response;
        }

        /// <summary>
        /// Passes the order's PO and invoice numbers to the repository, which marks it within the
        /// given company and user; exceptions reach the caller.
        /// </summary>
        private StatusEntity UpdateOrderStatus(Guid OrderID,string PurchaseOrderNumber,string InvoiceNumber, Guid CompanyID,Guid UserId)
        {
            var response = new StatusEntity(false, "");
            try
            {
                response = _orderRepository.UpdateOrderStatus(OrderID, PurchaseOrderNumber, InvoiceNumber, CompanyID,UserId);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return response;
        }

        /// <summary>
        /// Charges a previously saved Stripe customer and inserts the given order rows with the
        /// charge's paid flag.
        /// </summary>
        [HttpPost("Pay")]
        public async Task<StatusEntity> Pay(CompanyPayEntity pay)
        {
            var status = new StatusEntity(false, "");
            Charge chargeStatus = null;
            int baseprice = 100;
            try
            {
                StripeConfiguration.StripeClient = new StripeClient(_configuration.GetValue<string>("StripeApiKey"), apiBase: _configuration.GetValue<string>("StripeApiBase"));
                // The customer ID must belong to one of the current user's saved cards; otherwise
                // "Card not found" is returned with Success still false.
                if (!_paymentRepository.GetSavedCardDetails(UserId).Any(x => x.CustomerId == pay.Charge.CustomerId))
                {
                    status.Message = "Card not found";
                    return status;
                }

                var newStripeCharge = new ChargeCreateOptions
                {
                    Amount = Convert.ToInt32(pay.Charge.Amount * baseprice),
                    Currency = pay.Charge.Currency,
                    Description = EmailId,
                    Customer = pay.Charge.CustomerId
                };

                chargeStatus = StripeChargeService(newStripeCharge);

                if (chargeStatus != null)
                {
                    // Each row's Status takes the charge's Paid value, so a charge Stripe returns
                    // unpaid still inserts the rows, marked false.
                    pay.ListOrderRequest.ForEach((x) => { x.Status = chargeStatus.Paid; });
                    pay.ListOrderRequest.ForEach((x) => { x.CreatedBy = UserId; });
                    status = InsertPaymentLog(chargeStatus);
                    // Guid.Empty is passed as the order ID. The returned status is the payment log
                    // result, not this insert's.
                    _userRepository.InsertOrders(pay.ListOrderRequest, Guid.Empty);
                    return status;
                }
                else
                {
                    status.Success = false;
                    status.Message = "Error in payment processing";
                    return status;
                }
            }
            catch (Exception ex)
            {
                SerilogLogging.LogException("PaymentController", "Pay", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Creates the Stripe charge with the global client; any exception is logged and turned
        /// into null, which callers treat as a processing error.
        /// </summary>
        private Charge StripeChargeService(ChargeCreateOptions options)
        {
            try
            {
                var service = new ChargeService();
                return service.Create(options);
            }
            catch (Exception ex)
            {
                SerilogLogging.LogException("PaymentController", "StripeChargeService", ex);
                return null;
            }
        }

        /// <summary>
        /// Copies the charge's status, amount, currency, receipt and outcome fields into a payment
        /// log row for the current user as both payer and receiver.
        /// </summary>
        private StatusEntity InsertPaymentLog(Charge charge)
        {
            var status = new StatusEntity(false, "");

            try
            {
                var payLog = new PaymentLogEntity();

                payLog.UserId = UserId;
                payLog.Status = charge.Status;
                payLog.Paid = charge.Paid;
                payLog.FailureMessage = charge.FailureMessage;
                // Outcome can be absent on a charge, hence the null-conditional reads for the
                // seller message, network status, risk level and type.
                payLog.seller_message = charge.Outcome?.SellerMessage;
                payLog.Currency = charge.Currency;
                payLog.Amount = charge.Amount;
                payLog.RefID = charge.Id;
                payLog.ReceiverID = UserId;
                payLog.ReceiptNumber = charge.ReceiptNumber;
                payLog.outcome_network_status = charge.Outcome?.NetworkStatus;
                payLog.outcome_risk_level = charge.Outcome?.RiskLevel;
                payLog.outcome_type = charge.Outcome?.Type;
                status = _paymentRepository.InsertPaymentLog(payLog);
            }
            catch (StripeException e)
            {
                SerilogLogging.LogException("CorporateApi_InsertPaymentLog", "InsertPaymentLog", e);
            }
            catch (Exception e)
            {
                SerilogLogging.LogException("CorporateApi_InsertPaymentLog", "InsertPaymentLog", e);
            }
            // If mapping or the insert throws, the error is logged and the initial failure status
            // is returned.
            return status;
        }

        /// <summary>
        /// Creates a Stripe customer from the card token and stores its ID with the user's card
        /// details. It returns the customer ID only when that save succeeds and null otherwise.
        /// </summary>
        private string SaveCardDetails(CompanyChargePaymnetEntity cardDetails)
        {
            var status = new StatusEntity(false, "");
            try
            {
                var customerOptions = new CustomerCreateOptions
                {
                    Description = EmailId,
                    Source = cardDetails.Card.Token,
                };
                var customerService = new CustomerService();
                var result = customerService.Create(customerOptions);

                if (result != null)
                {
                    // The new customer ID is written into cardDetails.Charge so the repository
                    // persists it with the card.
                    cardDetails.Charge.CustomerId = result.Id;
                    status = _paymentRepository.UpdateCompanyUserCardDetails(cardDetails, UserId);
                    if (status.Success)
                    {
                        return result.Id;
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                SerilogLogging.LogException("PaymentController", "SaveCardDetails", ex);
                throw ex;
            }

        }

        /// <summary>
        /// Lists the saved cards stored for the current UserId; errors are logged and rethrown.
        /// </summary>
        [AllowAnonymous]
        [HttpGet("GetSavedCardDetails")]
        public async Task<List<CardListEntity>> GetSavedCardDetails()
        {
            var list = new List<CardListEntity>();
            try
            {
                list = _paymentRepository.GetSavedCardDetails(UserId);
            }
            catch (Exception ex)
            {
                SerilogLogging.LogException("UserController", "GetSavedCardDetails", ex);
                throw ex;
            }
            return list;
        }

        /// <summary>
        /// Removes the saved card identified by the Stripe customer ID for the current user in the
        /// repository and returns the repository's status.
        /// </summary>
        [AllowAnonymous]
        [HttpPost("DeleteSavedCard")]
        public async Task<StatusEntity> DeleteSavedCard(string customerId)
        {
            var response = new StatusEntity(false, "");
            try
            {
                response = _paymentRepository.DeleteSavedCard(customerId, UserId);
                return response;
            }
            catch (Exception ex)
            {
                SerilogLogging.LogException("PaymentController", "DeleteSavedCard", ex);
                throw ex;
            }
        }


        /// <summary>
        /// Lists the company's orders with logo URLs set on every product of every order.
        /// </summary>
        [HttpGet("GetOrders")]
        public async Task<List<OrderResponse>> GetOrders(Guid CompanyID)
        {
            List<OrderResponse> listOrderResponse = new List<OrderResponse>();
            try
            {
                // The query uses the inherited CompanyID member, not the parameter of the same
                // name.
                listOrderResponse = _orderRepository.getOrders(this.CompanyID);
                foreach(var x in listOrderResponse)
                {
                    foreach (var y in x.product) {
                        y.LogoPath = _configuration.GetValue<string>("RxImages:GetProductImageUrl") + @"\" + y.ProductLogo;
                    }
                }
                                
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return listOrderResponse;
        }

        /// <summary>
        /// Returns all invoices for the current company with product logo URLs filled in; errors
        /// are logged and yield whatever list was loaded.
        /// </summary>
        [AllowAnonymous]
        [HttpGet("GetInvoice")]
        public async Task<List<Invoice>> GetInvoice()
        {
            List<Invoice> listOrderRequest = new List<Invoice>();
            try
            {
                listOrderRequest = _orderRepository.GetInvoice(CompanyID);
                foreach (var x in listOrderRequest)
                {
                    foreach (var y in x.product)
                    {
                        y.LogoPath = _configuration.GetValue<string>("RxImages:GetProductImageUrl") + @"\" + y.ProductLogo;
                    }
                }
            }
            catch (Exception ex)
            {
                SerilogLogging.LogException("OrdersController", "GetInvoice", ex);
            }
            return listOrderRequest;
        }

        /// <summary>
        /// Returns the current company's inventory, again keyed by the inherited CompanyID rather
        /// than the parameter; errors give an empty list.
        /// </summary>
        [HttpGet("GetInventory")]
        public async Task<List<Inventory>> GetInventory(Guid CompanyID)
        {
            List<Inventory> listOrderRequest = new List<Inventory>();
            try
            {
                listOrderRequest = _orderRepository.GetInventory(this.CompanyID);
            }
            catch (Exception ex)
            {
                SerilogLogging.LogException("OrdersController", "GetInvoice", ex);
            }
            return listOrderRequest;
        }


        /// <summary>
        /// Returns order detail rows for the inherited CompanyID, or an empty list after logging
        /// any error.
        /// </summary>
        [HttpGet("GetOrderDetails")]
        public async Task<List<OrderDetails>> GetOrderDetails(Guid CompanyID)
        {
            List<OrderDetails> listOrderRequest = new List<OrderDetails>();
            try
            {
                listOrderRequest = _orderRepository.GetOrderDetails(this.CompanyID);
            }
            catch (Exception ex)
            {
                SerilogLogging.LogException("CorporateApi-Order", "getOrderDetails", ex);
            }
            return listOrderRequest;
        }
    }
}
