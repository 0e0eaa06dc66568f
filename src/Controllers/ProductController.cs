/*
 * Serves a company's product list and saves product selections through IProductRepository. Listing
 * loads the repository result for the current UserId and gives each group product a LogoPath built
 * from configuration. Adding stamps every item with the caller's CompanyID before saving. Listing
 * logs and rethrows errors, while adding logs them and returns a failure status.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Jalrono.Common.Logging;
using Jalrono.Data.Interfaces;
using Jalrono.Entities;

namespace Jalrono.CorporateAPI.Controllers
{
    [Authorize]
    public class ProductController : BaseController
    {
        IProductRepository _IProductRepository;
        private readonly IConfiguration _configuration;
        public ProductController(IProductRepository IProductRepository, IConfiguration Configuration)
        {
            _IProductRepository = IProductRepository;
            _configuration = Configuration;
        }

        [AllowAnonymous]
        [HttpGet("GetProductList")]
        public async Task<ProductEntity.CompanyDetailsGroupProductResponse> GetProductList()
        {
            try
            {
                ProductEntity.CompanyDetailsGroupProductResponse ProductList = _IProductRepository.GetProductList(UserId);

                foreach (var product in ProductList.groupProductResponse)
                {
                    // Joins the RxImages:GetProductImageUrl setting and the Logo file name with a
                    // backslash, so base 'img' and logo 'a.png' give 'img\a.png'.
                    product.LogoPath = _configuration.GetValue<string>("RxImages:GetProductImageUrl") + "\\" + product.Logo;
                }
                return ProductList;
            }
            catch (Exception ex)
            {
               
                SerilogLogging.LogException("OrganisationController", "GetProductList", ex);
                throw ex;
            }
        }

        [HttpPost("AddProducts")]
        public async Task<StatusEntity> AddProducts(List<CompanyProducts> CompanyProducts)
        {
            StatusEntity status = new StatusEntity(false, "");
            try
            {
                // Any CompanyID sent by the client is overwritten with the caller's. A null list
                // throws here, so the empty failure status from above is returned.
                CompanyProducts.ForEach(x => x.CompanyID = CompanyID);
                status = _IProductRepository.AddProducts(CompanyProducts);
            }
            catch (Exception ex)
            {
                SerilogLogging.LogException("Organisation", "AddProducts", ex);
            }
            return status;
        }
    }
}
