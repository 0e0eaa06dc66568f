/*
 * Builds a company's product catalogue view and saves which products the company has selected.
 * GetProductList first resolves the user's company, then reuses that result as the parameter
 * object for the product query. AddProducts writes a whole list of selections in one call.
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
    public class ProductRepository : BaseRepository, IProductRepository
    {
        public ProductRepository(IOptions<AppSettings> settings) : base(settings) { }

        public ProductEntity.CompanyDetailsGroupProductResponse GetProductList(Guid userId)
        {
            using (var db = Connection)
            {
                // QueryFirst throws InvalidOperationException when the user does not exist or has
                // no joined company row, so nothing further runs.
                var response = db.QueryFirst<ProductEntity.CompanyDetailsGroupProductResponse>(
                    "SELECT c.CompanyID, c.CompanyName FROM Users u JOIN Company c ON c.CompanyID = u.CompanyID WHERE u.Id = @userId", new { userId });
                // The response object is passed as parameters so @CompanyID binds from its
                // CompanyID. The LEFT JOIN keeps every product; COALESCE turns a missing
                // CompanyProduct row into 0, so unselected products come back with IsSelected
                // false.
                response.groupProductResponse = db.Query<ProductEntity.GroupProductResponse>(
                    @"SELECT p.ProductID, p.ProductName, p.Logo, p.Price, COALESCE(cp.IsActive, 0) AS IsSelected
                      FROM Product p LEFT JOIN CompanyProduct cp ON cp.ProductID = p.ProductID AND cp.CompanyID = @CompanyID
                      ORDER BY p.ProductName", response).ToList();
                return response;
            }
        }

        public StatusEntity AddProducts(List<CompanyProducts> companyProducts)
        {
            using (var db = Connection)
            {
                // Given a list, Dapper runs the statement once per element; a repeated
                // company/product pair replaces the earlier row under any unique constraint.
                db.Execute("INSERT OR REPLACE INTO CompanyProduct (CompanyID, ProductID, IsActive) VALUES (@CompanyID, @ProductID, @IsActive)", companyProducts);
            }
            return new StatusEntity(true, "Products saved successfully");
        }
    }
}
