/*
 * Contract for fetching the product list for a user and adding company products.
 */
using System;
using System.Collections.Generic;
using Jalrono.Entities;

namespace Jalrono.Data.Interfaces
{
    public interface IProductRepository
    {
        ProductEntity.CompanyDetailsGroupProductResponse GetProductList(Guid userId);
        StatusEntity AddProducts(List<CompanyProducts> companyProducts);
    }
}
