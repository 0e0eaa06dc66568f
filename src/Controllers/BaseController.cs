/*
 * Shared base for the API controllers. It fixes the route prefix api/[controller] and turns the
 * UserID, EmailID and CompanyID claims written by AuthController.GenerateToken into typed
 * properties.
 */
using System;
using System.Security.Claims;
using Microsoft.AspNetCore.Mvc;
using Jalrono.Data;

namespace Jalrono.CorporateAPI.Controllers
{
    [Route("api/[controller]")]
    public abstract class BaseController : ControllerBase
    {
        /// <summary>
        /// Set only by the public constructor. The controllers here call the parameterless one, so
        /// for them it stays null.
        /// </summary>
        public readonly BaseRepository baseRepo;

        public BaseController(BaseRepository baseRepo)
        {
            this.baseRepo = baseRepo;
        }

        protected BaseController() { }

        /// <summary>
        /// Parses the UserID claim of the current identity into a Guid. Guid.Parse throws if the
        /// claim text is not a GUID.
        /// </summary>
        protected Guid UserId
        {
            get
            {
                var identity = User.Identity as ClaimsIdentity;
                if (identity.FindFirst("UserID").Value != null)
                {
                    return Guid.Parse(identity.FindFirst("UserID").Value);
                }
                return Guid.Empty;
            }
        }

        /// <summary>
        /// Returns the EmailID claim text as written at token creation.
        /// </summary>
        protected string EmailId
        {
            get
            {
                var identity = User.Identity as ClaimsIdentity;
                if (identity.FindFirst("EmailID").Value != null)
                {
                    return identity.FindFirst("EmailID").Value;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Parsed like UserId. GroupController uses it to scope every request to the caller's
        /// company.
        /// </summary>
        protected Guid CompanyID
        {
            get
            {
                var identity = User.Identity as ClaimsIdentity;
                if (identity.FindFirst("CompanyID").Value != null)
                {
                    return Guid.Parse(identity.FindFirst("CompanyID").Value);
                }
                return Guid.Empty;
            }
        }


    }
}
