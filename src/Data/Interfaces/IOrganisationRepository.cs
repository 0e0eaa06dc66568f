/*
 * Contract for company and user administration: sign-up of a company with its first user, setting
 * a password by temporary key, and adding, searching, linking, reading and toggling users. It also
 * covers lookup lists for industries and company sizes, reading and updating company details and
 * image, and dashboard figures for today, the current week, month and year. The company-scoped
 * methods take the company ID as an argument.
 */
using System;
using System.Collections.Generic;
using Jalrono.Entities;

namespace Jalrono.Data.Interfaces
{
    public interface IOrganisationRepository
    {
        SignUpResponse CorporateSignUp(SignUpRequest request);
        StatusEntity SetPassword(ChangePasswordRequest request);
        List<AddUserResponse> AddUserToCompany(List<AddUserRequest> users);
        List<UserResponse> GetAllUsersByCompany(Guid companyId, string alphabet);
        UserEntity GetUserById(Guid userId, Guid companyId);
        List<CorporateUserEntity> SearchUser(string userName, Guid companyId);
        List<StatusEntity> SearchUserMapToCompany(Guid companyId, List<Guid> userIds);
        StatusEntity ActivateOrDeActivateUser(Guid userId, Guid companyId, bool isActive);
        List<IndustryResponse> GetIndustryList();
        List<NoOfCompanyEmployeeDropDownResponse> GetNoOfCompanyEmployeeDropDown();
        CompanyDetails GetCompanyByCompanyID(Guid companyId);
        StatusEntity UpdateCompanyDetails(EditOrganisationEntity company);
        StatusEntity UploadCompanyImage(string fileName, Guid companyId);
        CorporateDashboardSummary GetCorporateDashboardSummary(Guid companyId);
        GraphDataForToday GetCorporateGraphDataForToday(Guid companyId);
        GraphData GetCorporateGraphDataForWeek(Guid companyId);
        GraphData GetCorporateGraphDataForMonth(Guid companyId);
        GraphData GetCorporateGraphDataForYear(Guid companyId);
        InventoryDataForToday GetCorporateInventoryDataForToday(Guid companyId);
    }
}
