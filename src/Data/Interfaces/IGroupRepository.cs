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
        StatusEntity ActivateOrDeActivateGroup(bool isActive, Guid groupId);
        StatusEntity ActivateOrDeActivateGroupUser(Guid groupId, bool isActive, Guid userId);
        List<GroupUserResponse> GetAllUserByGroup(GroupUserRequest request);
        List<UserResponse> GetAllUsersByCompanyDropDown(Guid companyId);
    }
}
