/*
 * Contract for a company's employee groups: creating and renaming them, replacing members, listing
 * and toggling groups and members, and listing active company users for selection.
 */
using System;
using System.Collections.Generic;
using Jalrono.Entities;

namespace Jalrono.Data.Interfaces
{
    public interface IGroupRepository
    {
        GroupEntityResponse AddGroup(AddEmployeeGroupRequest request);
        GroupEntityResponse EditGroup(EditEmployeeGroupRequest request);
        List<GroupEntity> GetGroups(Guid companyId, string alphabet);
        StatusEntity ActivateOrDeActivateGroup(bool isActive, Guid groupId, Guid companyId);
        StatusEntity ActivateOrDeActivateGroupUser(Guid groupId, bool isActive, Guid userId, Guid companyId);
        List<GroupUserResponse> GetAllUserByGroup(GroupUserRequest request);
        List<UserResponse> GetAllUsersByCompanyDropDown(Guid companyId);
    }
}
