/*
 * Holds the settings, status, authentication, user, sign-up, password and mail request shapes used
 * across the app. Most are plain property bags bound by Dapper or by the app's callers.
 * StatusEntity is the shared success-and-message result, and RefreshTokenEntity builds on it.
 */
using System;
using System.Collections.Generic;

namespace Jalrono.Entities
{
    /// <summary>
    /// Bound through IOptions and passed to each repository's base constructor; ConnectionString is
    /// the repositories' database setting.
    /// </summary>
    public class AppSettings
    {
        public string Secret { get; set; }
        public string ConnectionString { get; set; }
    }

    /// <summary>
    /// The common result of repository writes: Success tells callers whether the write took effect
    /// and Message carries text for display.
    /// </summary>
    public class StatusEntity
    {
        /// <summary>
        /// The constructor is the only way to build one, so every instance has both fields set,
        /// even if Message is null.
        /// </summary>
        public StatusEntity(bool success, string message)
        {
            Success = success;
            Message = message;
        }

        public bool Success { get; set; }
        public string Message { get; set; }
    }

    public class AuthEntity
    {
        public string UserName { get; set; }
        public string Password { get; set; }
    }

    public class TokenEntity
    {
        public string Token { get; set; }
        public string RefreshToken { get; set; }
        public bool Success { get; set; }
        public Guid CompanyID { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string EmailID { get; set; }
        public string ProfileImage { get; set; }
    }

    /// <summary>
    /// Carries the token pair alongside the inherited Success and Message, all four set through one
    /// constructor.
    /// </summary>
    public class RefreshTokenEntity : StatusEntity
    {
        public RefreshTokenEntity(string token, string refreshToken, bool success, string message) : base(success, message)
        {
            Token = token;
            RefreshToken = refreshToken;
        }

        public string Token { get; set; }
        public string RefreshToken { get; set; }
    }

    /// <summary>
    /// Filled by GetUserByUserId, where a constant column sets Success to true for a found row. DOB
    /// is nullable, so a missing birth date maps to null rather than failing.
    /// </summary>
    public class UserEntity
    {
        public Guid Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string EmailID { get; set; }
        public string MobileNumber { get; set; }
        public DateTime? DOB { get; set; }
        public string Gender { get; set; }
        public Guid CompanyID { get; set; }
        public string ProfileImage { get; set; }
        public bool IsActive { get; set; }
        /// <summary>
        /// A null UserEntity, not Success false, is what that lookup returns for an unknown user.
        /// </summary>
        public bool Success { get; set; }
        public string Message { get; set; }
    }

    public class SignUpRequest
    {
        public string CompanyName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string EmailID { get; set; }
        public string Password { get; set; }
        public string MobileNumber { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Country { get; set; }
        public string ZipCode { get; set; }
        public string Website { get; set; }
        /// <summary>
        /// IndustryID and NoOfEmployeeID are numeric keys, matching the ids in IndustryResponse and
        /// NoOfCompanyEmployeeDropDownResponse.
        /// </summary>
        public int IndustryID { get; set; }
        public int NoOfEmployeeID { get; set; }
        public string CompanyImage { get; set; }
    }

    public class SignUpResponse
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public Guid UserID { get; set; }
        public Guid CompanyID { get; set; }
        public string EmailID { get; set; }
        /// <summary>
        /// EmailTempKey is returned here and taken back by ChangePasswordRequest together with the
        /// new password.
        /// </summary>
        public string EmailTempKey { get; set; }
        public string CompanyImage { get; set; }
    }

    public class ChangePasswordRequest
    {
        public string EmailTempKey { get; set; }
        public string NewPassword { get; set; }
    }

    public class SendVerificationMailReq
    {
        public string ApiKey { get; set; }
        public string MethodName { get; set; }
        public Guid UserID { get; set; }
        public string ToEmailID { get; set; }
        public string FromMail { get; set; }
        public string Subject { get; set; }
        public string MailTempPath { get; set; }
        public string VerifyMailLink { get; set; }
        public string TempPassword { get; set; }
        /// <summary>
        /// Invoice rows, each with its own product list, for mails that include order data.
        /// </summary>
        public List<Invoice> InvoiceData { get; set; }
    }

    public class SendGiftardMailReq
    {
        public string ApiKey { get; set; }
        public string MethodName { get; set; }
        public string ToEmailID { get; set; }
        public string FromMail { get; set; }
        public string Subject { get; set; }
        public string MailTempPath { get; set; }
        public string ReceiverFullName { get; set; }
        public string ReceiverFirstName { get; set; }
        public string SenderFullName { get; set; }
        public string ProductImage { get; set; }
        public string ProductName { get; set; }
        /// <summary>
        /// Decimal, like the other money amounts.
        /// </summary>
        public decimal GiftAmount { get; set; }
        public string GetGiftCardLink { get; set; }
    }
}
