/*
 * Handles a company's inventory work: listing ordered products, inventories and transactions,
 * adding products to an inventory, toggling inventory users and emailing gift cards. Every action
 * passes the controller's CompanyID to ITransactionRepository, replacing any value the client
 * sent, and some also set the acting user. Listings add a LogoPath from the
 * RxImages:GetProductImageUrl setting. Errors are logged through SerilogLogging and not rethrown.
 * Most actions then return the default built at their top (an empty list, an empty object or a
 * failed status with an empty message), while the gift card action returns an explicit error
 * message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Jalrono.Common.Helper;
using Jalrono.Common.Logging;
using Jalrono.Data.Interfaces;
using Jalrono.Entities;

namespace Jalrono.CorporateAPI.Controllers
{
    [Authorize]
    public class TransactionController : BaseController
    {
        private readonly IConfiguration _configuration;
        private readonly ITransactionRepository _ITransactionRepository;
        public TransactionController(IConfiguration configuration, ITransactionRepository ITransactionRepository)
        {
            _configuration = configuration;
            _ITransactionRepository = ITransactionRepository;
        }
        [AllowAnonymous]
        [HttpGet("GetOrderedProducts")]
        public async Task<List<OrderedProducts>> GetOrderedProducts(Guid InventoryID)
        {
            List<OrderedProducts> orderedProducts = new List<OrderedProducts>();
            try
            {
                // Rows are scoped by the caller's CompanyID as well as InventoryID. Any exception
                // leaves the empty list to be returned.
                orderedProducts = _ITransactionRepository.GetOrderedProducts(this.CompanyID, InventoryID);
              
            }
            catch (Exception ex)
            {
                SerilogLogging.LogException("Corporate_TransationController", "GetOrderedProducts", ex);
            }
            return orderedProducts;
        }

        [HttpPost("AddProductsToInventory")]
        public async Task<StatusEntity> AddProductsToInventory(AddOrderedProductsRequest addOrderedProductsRequest)
        {
            StatusEntity statusEntity = new StatusEntity(false, "");
            try
            {

                // A missing or empty product id returns a failure before any repository call.
                if (addOrderedProductsRequest.productId == Guid.Empty || addOrderedProductsRequest.productId == null)
                {
                    StatusEntity status = new StatusEntity(false, "")
                    {
                        Message = "please select atleast any 1 product",
                        Success = false
                    };
                    return status;
                }
                // Rejects only when both targets are absent, so a user or a group alone is enough.
                if (addOrderedProductsRequest.UserID == null && addOrderedProductsRequest.GroupId == null)
                {
                    StatusEntity status = new StatusEntity(false, "")
                    {
                        Message = "please select atleast any User or Group",
                        Success = false
                    };
                    return status;
                }
                // Creator and company come from the controller and replace whatever the request
                // carried.
                addOrderedProductsRequest.CreatedBy = this.UserId;
                addOrderedProductsRequest.CompanyID = this.CompanyID;
                // The batch id is 'BT-' plus the UTC date as yyyyMMdd plus the string from
                // RandomStringGenerator(6). Ids made on the same UTC day therefore share their
                // first eleven characters.
                addOrderedProductsRequest.BatchID = "BT-" + DateTime.UtcNow.ToString("yyyyMMdd") + RandomString.RandomStringGenerator(6);

                statusEntity = _ITransactionRepository.AddOrderedProducts(addOrderedProductsRequest);
               
            }
            catch (Exception ex)
            {
                SerilogLogging.LogException("Corporate_TransationController", "AddProductsToInventory", ex);
            }
            return statusEntity;
        }


        [AllowAnonymous]
        [HttpPost("GetInventoryListOverView")]
        public async Task<GetInventoryDetails> GetInventoryListOverView(GetInventoryListOverView getInventoryListOverView)
        {
            GetInventoryDetails getInventoryDetails = new GetInventoryDetails();
            try
            {
                // Replaces the client's CompanyID, so the repository receives the caller's
                // company.
                getInventoryListOverView.CompanyID = this.CompanyID;
                getInventoryDetails = _ITransactionRepository.GetInventoryListOverView(getInventoryListOverView);

            }
            catch (Exception ex)
            {
                SerilogLogging.LogException("CorporateApi_TransactionController", "GetInventoryList", ex);
            }
            return getInventoryDetails;
        }

        [HttpPost("ActiveDeActiveInventoryUser")]
        public async Task<StatusEntity> ActiveDeActiveInventoryUser(ActiveDeActiveInventoryUser activeDeActiveInventoryUser)
        {
            StatusEntity status = new StatusEntity(false, "");
            try
            {
                // The repository receives the caller's company rather than the client's value.
                activeDeActiveInventoryUser.CompanyID = this.CompanyID;
                status = _ITransactionRepository.ActiveDeActiveInventoryUser(activeDeActiveInventoryUser);
            }
            catch (Exception ex)
            {
                SerilogLogging.LogException("Corporate_GetInventoryList", "GetInventoryList", ex);
            }
            return status;
        }


        [AllowAnonymous]
        [HttpGet("GetInventoryList")]
        public async Task<List<Inventory>> GetInventoryList()
        {
            List<Inventory> inventory = new List<Inventory>();
            try
            {

                inventory = _ITransactionRepository.GetInventoryList(this.CompanyID);
                // The list is assigned before this loop. An exception while filling LogoPath still
                // returns the repository rows, some of them without a path.
                foreach (var details in inventory)
                {
                    foreach (var products in details.product)
                    {
                        products.LogoPath = _configuration.GetValue<string>("RxImages:GetProductImageUrl") + "\\" + products.ProductLogo;
                    }
                }

            }
            catch (Exception ex)
            {
                SerilogLogging.LogException("Corporate_GetInventoryList", "GetInventoryList", ex);
            }
            return inventory;
        }

        [HttpPost("SendMailToInventoryUser")]
        public async Task<SendGiftCardToUserResponse> SendMailToInventoryUser(InventoryEntityRequest inventorySendMail)
        {
            SendGiftCardToUserResponse response = new SendGiftCardToUserResponse();
            try
            {
                SendGiftardMailReq req = new SendGiftardMailReq();
                string Url = MyHttpContext.AppBaseUrl;
                // A null or empty ListUser skips both the repository and the mail and returns the
                // 'select users' failure.
                if (inventorySendMail.ListUser != null && inventorySendMail.ListUser.Count > 0)
                {
                    inventorySendMail.UserID = this.UserId;
                    inventorySendMail.CompanyID = this.CompanyID;
                    // The repository step runs first. When Success is false its response is
                    // returned unchanged and no mail is sent.
                    response = _ITransactionRepository.SendGiftCardToUser(inventorySendMail);
                    if (response.Success)
                    {
                        // One request object serves every user. Each field is reassigned on every
                        // pass, so nothing carries over from the previous recipient. Inactive
                        // users get no mail.
                        foreach (var user in inventorySendMail.ListUser)
                        {
                            if (user.IsActive)
                            {
                                req.ApiKey = _configuration.GetValue<string>("SendMail:SendGridKey");
                                req.MethodName = "SendGiftCard";
                                req.ToEmailID = user.EmailID;
                                req.ReceiverFullName = user.FirstName + " " + user.LastName;
                                req.ReceiverFirstName = user.FirstName;
                                req.SenderFullName = response.CompanyName;
                                req.FromMail = _configuration.GetValue<string>("SendMail:NoReplyMailID");
                                req.Subject = "You Receive a Gift Card";
                                // The app base URL is combined with the configured image folder,
                                // then a backslash and the product name are appended as the file
                                // name.
                                req.ProductImage = Path.Combine(Url, _configuration.GetValue<string>("Images:PharmacyImageFolder")) + "\\" + inventorySendMail.ProductName;
                                req.GiftAmount = inventorySendMail.UnitPrice;
                                req.ProductName = inventorySendMail.ProductName;
                                // Environment here is System.Environment, not Util.Environment,
                                // because that namespace is not imported. The template path
                                // resolves against the process working directory.
                                req.MailTempPath = Path.Combine(Environment.CurrentDirectory, _configuration.GetValue<string>("SendMail:SendGiftCardEmailTemp"));
                                // The recipient's email is appended directly to the configured
                                // link setting, with no separator or encoding added.
                                req.GetGiftCardLink = _configuration.GetValue<string>("SendMail:GetGiftCardLinkUrl") + user.EmailID;

                                // If a send throws, the catch returns the error response. By then
                                // the repository call has already succeeded and earlier users may
                                // already have been mailed.
                                SendEmail.SendGiftCardByMail(req);

                            }
                        }

                        // Replaces the repository response, so its CompanyName and other fields do
                        // not reach the client.
                        response = new SendGiftCardToUserResponse()
                        {
                            Message = "Sent Successfully",
                            Success = true
                        };
                    }
                }
                else
                {
                    response = new SendGiftCardToUserResponse()
                    {
                        Message = "Please select a users to send Gift Card",
                        Success = false
                    };
                }

            }
            catch (Exception ex)
            {
                SerilogLogging.LogException("CorporateApi", "SendMailToUser", ex);
                response = new SendGiftCardToUserResponse()
                {
                    Message = "Error in sending Gift Card",
                    Success = false
                };
            }

            return response;
        }

        [AllowAnonymous]
        [HttpGet("GetTransactionList")]
        public async Task<List<InventoryEntity>> GetTransactionList()
        {
            List<InventoryEntity> list = new List<InventoryEntity>();

            try
            {
                list = _ITransactionRepository.GetTransactionList(this.CompanyID);
                foreach (InventoryEntity entity in list)
                {
                    // @"\" is the same single backslash used in the other LogoPath joins.
                    entity.LogoPath = this._configuration.GetValue<string>("RxImages:GetProductImageUrl") + @"\" + entity.ProductLogo;
                }
            }
            catch (Exception ex)
            {
                SerilogLogging.LogException("CorporateApi_TransactionController", "GetTransactionList", ex);
            }
            return list;
        }
    }
}
