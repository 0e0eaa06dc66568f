/*
 * Stores a company's employee groups and their members in the Groups and GroupUser tables. Every
 * write and the listing queries are filtered by company ID, so a group ID from another company
 * matches no row and yields a not-found result. Adding and editing both insert members through
 * AddGroupUsers. The dropdown list reuses OrganisationRepository's company user query.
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
    public class GroupRepository : BaseRepository, IGroupRepository
    {
        public GroupRepository(IOptions<AppSettings> settings) : base(settings) { }

        public GroupEntityResponse AddGroup(AddEmployeeGroupRequest request)
        {
            // The ID is made here rather than by the database, so it can be returned and used for
            // the member rows.
            var groupId = Guid.NewGuid();
            using (var db = Connection)
            {
                db.Execute("INSERT INTO Groups (GroupID, CompanyID, GroupName) VALUES (@groupId, @CompanyID, @GroupName)", new { groupId, request.CompanyID, request.GroupName });
                AddGroupUsers(db, groupId, request.UserIds);
            }
            return new GroupEntityResponse { GroupID = groupId, GroupName = request.GroupName, Success = true, Message = "Group added successfully" };
        }

        public GroupEntityResponse EditGroup(EditEmployeeGroupRequest request)
        {
            using (var db = Connection)
            {
                // Zero rows updated means the group is missing or belongs to another company;
                // Success is then left at its default.
                if (db.Execute("UPDATE Groups SET GroupName = @GroupName WHERE GroupID = @GroupID AND CompanyID = @CompanyID", request) == 0)
                {
                    return new GroupEntityResponse { GroupID = request.GroupID, Message = "Group not found" };
                }
                // A null UserIds leaves membership untouched, while an empty list clears it,
                // because the delete runs and nothing is inserted.
                if (request.UserIds != null)
                {
                    // Replacing members drops every row, so per-member active flags set earlier
                    // are not kept.
                    db.Execute("DELETE FROM GroupUser WHERE GroupID = @GroupID", request);
                    AddGroupUsers(db, request.GroupID, request.UserIds);
                }
            }
            return new GroupEntityResponse { GroupID = request.GroupID, GroupName = request.GroupName, Success = true, Message = "Group updated successfully" };
        }

        private static void AddGroupUsers(System.Data.IDbConnection db, Guid groupId, List<Guid> userIds)
        {
            // Dapper runs the insert once per element; a null list inserts nothing, and INSERT OR
            // IGNORE makes SQLite skip any row that breaks a table constraint instead of failing
            // the call.
            db.Execute("INSERT OR IGNORE INTO GroupUser (GroupID, UserID) VALUES (@groupId, @userId)", (userIds ?? new List<Guid>()).Select(userId => new { groupId, userId }));
        }

        public List<GroupEntity> GetGroups(Guid companyId, string alphabet)
        {
            using (var db = Connection)
            {
                // NoOfUsers counts only active members. A null alphabet lists every group;
                // otherwise it is a prefix match, so "Sa" finds "Sales", and SQLite's LIKE ignores
                // ASCII case.
                return db.Query<GroupEntity>(
                    @"SELECT g.GroupID, g.GroupName, g.IsActive, (SELECT count(*) FROM GroupUser gu WHERE gu.GroupID = g.GroupID AND gu.IsActive = 1) AS NoOfUsers
                      FROM Groups g WHERE g.CompanyID = @companyId AND (@alphabet IS NULL OR g.GroupName LIKE @alphabet || '%')
                      ORDER BY g.GroupName", new { companyId, alphabet }).ToList();
            }
        }

        public StatusEntity ActivateOrDeActivateGroup(bool isActive, Guid groupId, Guid companyId)
        {
            using (var db = Connection)
            {
                return db.Execute("UPDATE Groups SET IsActive = @isActive WHERE GroupID = @groupId AND CompanyID = @companyId", new { isActive, groupId, companyId }) > 0
                    ? new StatusEntity(true, isActive ? "Group activated" : "Group deactivated")
                    : new StatusEntity(false, "Group not found");
            }
        }

        public StatusEntity ActivateOrDeActivateGroupUser(Guid groupId, bool isActive, Guid userId, Guid companyId)
        {
            using (var db = Connection)
            {
                // The subquery ties the group to the company, so only a member of a group the
                // company owns can be toggled.
                return db.Execute(
                    @"UPDATE GroupUser SET IsActive = @isActive WHERE GroupID = @groupId AND UserID = @userId
                        AND GroupID IN (SELECT GroupID FROM Groups WHERE CompanyID = @companyId)", new { groupId, isActive, userId, companyId }) > 0
                    ? new StatusEntity(true, isActive ? "User activated in the group" : "User deactivated in the group")
                    : new StatusEntity(false, "User not found in the group");
            }
        }

        public List<GroupUserResponse> GetAllUserByGroup(GroupUserRequest request)
        {
            using (var db = Connection)
            {
                // Inactive members are listed too, each with its IsActive flag.
                return db.Query<GroupUserResponse>(
                    @"SELECT u.Id AS UserID, u.FirstName, u.LastName, u.EmailID, u.MobileNumber, gu.IsActive
                      FROM GroupUser gu JOIN Users u ON u.Id = gu.UserID JOIN Groups g ON g.GroupID = gu.GroupID
                      WHERE gu.GroupID = @GroupID AND g.CompanyID = @CompanyID ORDER BY u.FirstName", request).ToList();
            }
        }

        public List<UserResponse> GetAllUsersByCompanyDropDown(Guid companyId)
        {
            // Builds a second repository on the same settings and keeps only the active company
            // users.
            return new OrganisationRepository(settings).GetAllUsersByCompany(companyId, null).Where(x => x.IsActive).ToList();
        }
    }
}
