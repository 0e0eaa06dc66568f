/*
 * Request and response shapes for creating, editing, listing and reading employee groups, all
 * scoped by CompanyID.
 */
using System;
using System.Collections.Generic;

namespace Jalrono.Entities
{
    public class AddEmployeeGroupRequest
    {
        public Guid CompanyID { get; set; }
        public string GroupName { get; set; }
        /// <summary>
        /// Users in the group are referenced by id only.
        /// </summary>
        public List<Guid> UserIds { get; set; }
    }

    public class EditEmployeeGroupRequest
    {
        public Guid CompanyID { get; set; }
        public Guid GroupID { get; set; }
        public string GroupName { get; set; }
        public List<Guid> UserIds { get; set; }
    }

    public class GroupEntityResponse
    {
        public Guid GroupID { get; set; }
        public string GroupName { get; set; }
        public bool Success { get; set; }
        public string Message { get; set; }
    }

    public class GroupEntity
    {
        public Guid GroupID { get; set; }
        public string GroupName { get; set; }
        public bool IsActive { get; set; }
        /// <summary>
        /// NoOfUsers carries a member count alongside the group's name and active flag.
        /// </summary>
        public int NoOfUsers { get; set; }
    }

    public class GroupUserRequest
    {
        public Guid CompanyID { get; set; }
        public Guid GroupID { get; set; }
    }

    /// <summary>
    /// Adds nothing to UserResponse; a group member has the same fields as any other user row.
    /// </summary>
    public class GroupUserResponse : UserResponse
    {
    }
}
