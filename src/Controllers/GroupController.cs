/*
 * Company-scoped group management over IGroupRepository. The class-level [Authorize] means every
 * action needs a valid bearer token. Each action takes the company from the caller's token
 * (BaseController.CompanyID), writes it into the request or passes it to the repository, and
 * returns the repository's result as is. Exceptions are logged and swallowed, so the caller then
 * gets the default object created at the top of the action: an empty response, an empty list, or a
 * StatusEntity with Success false and an empty message, still with status 200. The actions are
 * declared async but await nothing, so they run synchronously.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Jalrono.Data.Interfaces;
using Jalrono.Entities;
using Jalrono.Common.Logging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Jalrono.CorporateAPI.Controllers
{
    [Authorize]
    public class GroupController : BaseController
    {
        private IGroupRepository _IGroupRepository;

        public GroupController(IGroupRepository IGroupRepository)
        {
            this._IGroupRepository = IGroupRepository;
        }

        /// <summary>
        /// Reached at api/Group/AddGroup.
        /// </summary>
        [HttpPost("AddGroup")]
        public async Task<GroupEntityResponse> AddGroup(AddEmployeeGroupRequest req)
        {
            GroupEntityResponse employeeResponse = new GroupEntityResponse();
            try
            {
                // A null or empty name returns early with only Message set; a name made only of
                // spaces passes this check.
                if(req.GroupName==null || req.GroupName==string.Empty)
                {
                    GroupEntityResponse result = new GroupEntityResponse()
                    {
                        Message = "Please Enter a valid group name"
                    };
                    return result;
                }
                 // Whatever CompanyID the body carries is replaced by the token's company, so the
                 // group is created under the caller's company.
                 req.CompanyID = CompanyID;
                 employeeResponse = _IGroupRepository.AddGroup(req);

            }
            catch (Exception ex)
            {
                SerilogLogging.LogException("OrganisationController", "AddGroupName", ex);
            }
            // After an exception this is still the empty response created at the top.
            return employeeResponse;
        }

        [HttpPost("EditGroup")]
        public GroupEntityResponse EditGroup(EditEmployeeGroupRequest editEmployeeGroupRequest)
        {
            GroupEntityResponse groupEditGroupName = new GroupEntityResponse();
            try
            {
                // As in AddGroup, the token's company overrides any company in the body.
                editEmployeeGroupRequest.CompanyID = CompanyID;
                groupEditGroupName = _IGroupRepository.EditGroup(editEmployeeGroupRequest);
 
            }
            catch (Exception ex)
            {
                SerilogLogging.LogException("GroupController", "EditGroup", ex);
            }
            return groupEditGroupName;
        }

        [HttpGet("GetGroupsByCompany")]
        public async Task<List<GroupEntity>> GetGroupsByCompany(Guid companyId, string alphabet = null)
        {
            List<GroupEntity> groups = new List<GroupEntity>();
            try
            {
                // Filtering uses the token's company; the companyId query parameter is accepted
                // but not read. alphabet goes to the repository unchanged and defaults to null.
                groups = _IGroupRepository.GetGroups(this.CompanyID, alphabet);
            }
            catch (Exception ex)
            {
                SerilogLogging.LogException("OrganisationController", "GetGroups", ex);
            }
            return groups;
        }

        [HttpPost("ActivateOrDeActivateGroup")]
        public async Task<StatusEntity> ActivateOrDeActivateGroup(bool isActive, Guid groupId)
        {
            // This is what the caller receives if the repository throws.
            StatusEntity employeeActivateOrDeActivateReponse = new StatusEntity(false, "");
            try
            {
                // The repository receives the token's company alongside the groupId from the
                // query.
                employeeActivateOrDeActivateReponse = _IGroupRepository.ActivateOrDeActivateGroup(isActive, groupId, CompanyID);
            }
            catch (Exception ex)
            {
                SerilogLogging.LogException("OrganisationController", "ActivateOrDeActivateGroup", ex);
            }
            return employeeActivateOrDeActivateReponse;
        }


        [HttpPost("ActivateOrDeActivateGroupUser")]
        public async Task<StatusEntity> ActivateOrDeActivateGroupUser(Guid groupId, bool isActive, Guid userId)
        {
            StatusEntity employeeActivateOrDeActivateReponse = new StatusEntity(false, "");
            try
            {
                // userId names the member whose status in groupId changes, again scoped to the
                // token's company.
                employeeActivateOrDeActivateReponse = _IGroupRepository.ActivateOrDeActivateGroupUser(groupId, isActive, userId, CompanyID);
            }
            catch (Exception ex)
            {
                SerilogLogging.LogException("GroupController", "ActivateOrDeActivateGroupUser", ex);
            }
            return employeeActivateOrDeActivateReponse;
            
        }

        [HttpPost("GetAllUserByGroup")]
        public async Task<List<GroupUserResponse>> GetAllUserByGroup(GroupUserRequest groupUserRequest)
        {
            List<GroupUserResponse> GroupUser = new List<GroupUserResponse>();
            try
            {
                // The body's CompanyID is overwritten before the lookup, so results come from the
                // caller's company.
                groupUserRequest.CompanyID = CompanyID;
                GroupUser = _IGroupRepository.GetAllUserByGroup(groupUserRequest);
                
            }
            catch (Exception ex)
            {
                SerilogLogging.LogException("GroupController", "GetALlUserByGroup", ex);
            }
            return GroupUser;

        }

        [HttpGet("GetAllUsersByCompanyDropDown")]
        public async Task<List<UserResponse>> GetAllUsersByCompanyDropDown(Guid companyID)
        {
            List<UserResponse> response = new List<UserResponse>();
            try
            {
                // The companyID query parameter is ignored in favour of the company in the token.
                response = _IGroupRepository.GetAllUsersByCompanyDropDown(this.CompanyID);
            }
            catch (Exception ex)
            {
                SerilogLogging.LogException("GroupController", "GetAllUsersByCompanyDropDown", ex);
            }
            return response;
        }
    }
}
