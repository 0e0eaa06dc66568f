/*
 * Property-only shapes for products: a company with the products listed under it, each with price,
 * logo name and path and a selection flag, and a row linking a product to a company with an active
 * flag.
 */
using System;
using System.Collections.Generic;

namespace Jalrono.Entities
{
    /// <summary>
    /// ProductEntity has no members of its own; it only encloses the two nested response types, so
    /// code names them as ProductEntity.GroupProductResponse and so on.
    /// </summary>
    public class ProductEntity
    {
        public class CompanyDetailsGroupProductResponse
        {
            public Guid CompanyID { get; set; }
            public string CompanyName { get; set; }
            public List<GroupProductResponse> groupProductResponse { get; set; }
        }

        public class GroupProductResponse
        {
            public Guid ProductID { get; set; }
            public string ProductName { get; set; }
            public string Logo { get; set; }
            public string LogoPath { get; set; }
            public decimal Price { get; set; }
            public bool IsSelected { get; set; }
        }
    }

    public class CompanyProducts
    {
        public Guid CompanyID { get; set; }
        public Guid ProductID { get; set; }
        public bool IsActive { get; set; }
    }
}
