/*
 * Shapes for adding users, listing users, editing organisation details, dropdown lists, file
 * export and dashboard figures. UserResponse is the shared user row, reused by several other
 * classes. Dashboard classes combine totals with per-product breakdowns.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Jalrono.Entities
{
    /// <summary>
    /// Wraps several AddUserRequest entries so they travel in one request.
    /// </summary>
    public class AddUserList
    {
        public List<AddUserRequest> UserList { get; set; }
    }

    public class AddUserRequest
    {
        public Guid CompanyId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string EmailID { get; set; }
        public string MobileNumber { get; set; }
        public DateTime? DOB { get; set; }
        /// <summary>
        /// Gender is a single char here but a string in UserEntity, so values must be converted
        /// between the two.
        /// </summary>
        public char Gender { get; set; }
        public string Password { get; set; }
        public string TempPassword { get; set; }
    }

    public class AddUserResponse
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public Guid UserID { get; set; }
        public string FirstName { get; set; }
        public string EmailID { get; set; }
        public string TempPassword { get; set; }
        /// <summary>
        /// The response carries TempPassword and EmailTempKey back to the caller.
        /// </summary>
        public string EmailTempKey { get; set; }
    }

    /// <summary>
    /// The shared user row; GroupUserResponse, CorporateUserEntity and InventoryEntity all inherit
    /// it.
    /// </summary>
    public class UserResponse
    {
        public Guid UserID { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string EmailID { get; set; }
        public string MobileNumber { get; set; }
        public bool IsActive { get; set; }
    }

    public class CorporateUserEntity : UserResponse
    {
        /// <summary>
        /// Adds IsInCompany, a per-user company membership flag, to the shared user row.
        /// </summary>
        public bool IsInCompany { get; set; }
    }

    /// <summary>
    /// Extends the editable organisation fields with read-only display data such as the industry
    /// name and image values.
    /// </summary>
    public class CompanyDetails : EditOrganisationEntity
    {
        public string IndustryName { get; set; }
        public string Image { get; set; }
        public string CompanyImagePath { get; set; }
    }

    public class EditOrganisationEntity
    {
        public Guid CompanyID { get; set; }
        public string CompanyName { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Country { get; set; }
        public string ZipCode { get; set; }
        public string Website { get; set; }
        public string PhoneNumber { get; set; }
        public int IndustryID { get; set; }
        public int NoOfEmployeeID { get; set; }
        /// <summary>
        /// ModifiedBy carries the id of the user making the edit.
        /// </summary>
        public Guid ModifiedBy { get; set; }
    }

    public class IndustryResponse
    {
        public int IndustryID { get; set; }
        public string IndustryName { get; set; }
    }

    public class NoOfCompanyEmployeeDropDownResponse
    {
        public int NoOfEmployeeID { get; set; }
        public string NoOfEmployee { get; set; }
    }

    public class ExportMailResponse
    {
        public string FileDownloadName { get; set; }
        public string _FileFormat { get; set; }
        /// <summary>
        /// Holds the exported file's bytes in memory alongside its download name and format string.
        /// </summary>
        public MemoryStream ms { get; set; }
    }

    public class CorporateDashboardSummary
    {
        public int TotalEmployees { get; set; }
        public int TotalGroups { get; set; }
        public int TotalOrders { get; set; }
        public decimal TotalSpent { get; set; }
        public int TotalGiftCardsSent { get; set; }
        /// <summary>
        /// Amounts are decimal and counts are int, so the money totals keep exact values.
        /// </summary>
        public decimal TotalGiftCardAmount { get; set; }
    }

    /// <summary>
    /// One product's slice of a dashboard figure: quantity and amount, with both a logo name and a
    /// full logo path.
    /// </summary>
    public class ProductWiseData
    {
        public Guid ProductID { get; set; }
        public string ProductName { get; set; }
        public string ProductLogoName { get; set; }
        public string ProductLogoFullPath { get; set; }
        public int Quantity { get; set; }
        public decimal Amount { get; set; }
    }

    public class GraphDataForToday
    {
        public int TotalOrders { get; set; }
        public decimal TotalSpent { get; set; }
        /// <summary>
        /// The same per-product breakdown is used for today's orders here and for today's gift
        /// cards in InventoryDataForToday.
        /// </summary>
        public List<ProductWiseData> ProductWiseData { get; set; }
    }

    public class InventoryDataForToday
    {
        public int TotalGiftCards { get; set; }
        public decimal TotalAmount { get; set; }
        public List<ProductWiseData> ProductWiseData { get; set; }
    }

    /// <summary>
    /// One labelled point carrying order count, amount and gift card count together, so a chart can
    /// draw three series from one list.
    /// </summary>
    public class GraphPoint
    {
        public string Label { get; set; }
        public int Orders { get; set; }
        public decimal Amount { get; set; }
        public int GiftCards { get; set; }
    }

    public class GraphData
    {
        public List<GraphPoint> Points { get; set; }
    }
}
