/*
 * Checks groups under api/Group and product choice under api/Product for a freshly signed-up
 * company. Groups are built from employees made by AddEmployees, whose ids go into form bodies as
 * repeated UserIds fields; that is how a group's member list is sent. Several checks sign up a
 * second company and use its Client to show that one company's groups and users are neither listed
 * for nor changed by another.
 */
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace Jalrono.CorporateAPI.Tests
{
    public class GroupProductTests : ApiTest
    {
        public GroupProductTests(ApiFixture factory) : base(factory) { }

        [Fact]
        public async Task GroupsAreAddedEditedAndListedWithTheirMembers()
        {
            var company = await SignUp();
            var ids = await AddEmployees(company, "Bob", "Cara", "Dan");
            // Repeating UserIds in the form sends Bob and Cara as members; the reply carries the
            // groupID that later calls use.
            var group = await Post(company.Client, "api/Group/AddGroup", $"CompanyID={company.CompanyId}&GroupName=Sales&UserIds={ids[0]}&UserIds={ids[1]}");
            Assert.True((bool)group["success"]);
            // An empty GroupName is refused with a message instead of creating a group.
            Assert.Equal("Please Enter a valid group name", (string)(await Post(company.Client, "api/Group/AddGroup", $"CompanyID={company.CompanyId}&GroupName="))["message"]);

            // EditGroup both renames the group and replaces its members, dropping Bob and adding
            // Dan, as the member check below shows.
            var edit = await Post(company.Client, "api/Group/EditGroup", $"GroupID={group["groupID"]}&GroupName=Support&UserIds={ids[1]}&UserIds={ids[2]}");
            Assert.True((bool)edit["success"]);
            await Post(company.Client, "api/Group/AddGroup", $"CompanyID={company.CompanyId}&GroupName=Marketing");
            // alphabet=S keeps names starting with S: Sales is now Support and Marketing does not
            // match, so exactly one group remains.
            var groups = await Get(company.Client, $"api/Group/GetGroupsByCompany?companyId={company.CompanyId}&alphabet=S");
            Assert.Equal("Support", (string)groups.Single()["groupName"]);
            // Another company asking for this company's groups gets an empty list.
            Assert.Empty(await Get((await SignUp()).Client, $"api/Group/GetGroupsByCompany?companyId={company.CompanyId}"));
            var members = await Post(company.Client, "api/Group/GetAllUserByGroup", $"GroupID={group["groupID"]}");
            // Members follow the edit: Cara and Dan, not the original Bob and Cara.
            Assert.Equal(new[] { "Cara", "Dan" }, members.Select(x => (string)x["firstName"]));
        }

        [Fact]
        public async Task GroupAndMemberStatesShowInTheLists()
        {
            var company = await SignUp();
            var ids = await AddEmployees(company, "Bob", "Cara");
            var group = await Post(company.Client, "api/Group/AddGroup", $"CompanyID={company.CompanyId}&GroupName=Sales&UserIds={ids[0]}&UserIds={ids[1]}");

            Assert.True((bool)(await Post(company.Client, $"api/Group/ActivateOrDeActivateGroup?isActive=false&groupId={group["groupID"]}"))["success"]);
            // A second company cannot reactivate a group it does not own; the call reports
            // failure.
            Assert.False((bool)(await Post((await SignUp()).Client, $"api/Group/ActivateOrDeActivateGroup?isActive=true&groupId={group["groupID"]}"))["success"]);
            // Deactivating Bob inside the group is separate from deactivating the group itself.
            Assert.True((bool)(await Post(company.Client, $"api/Group/ActivateOrDeActivateGroupUser?groupId={group["groupID"]}&isActive=false&userId={ids[0]}"))["success"]);
            var listed = (await Get(company.Client, $"api/Group/GetGroupsByCompany?companyId={company.CompanyId}")).Single();
            Assert.False((bool)listed["isActive"]);
            // noOfUsers counts only active members: two members with Bob inactive gives 1.
            Assert.Equal(1, (int)listed["noOfUsers"]);
            var members = await Post(company.Client, "api/Group/GetAllUserByGroup", $"GroupID={group["groupID"]}");
            // GetAllUserByGroup still returns Bob, marked inactive, ahead of Cara.
            Assert.Equal(new[] { false, true }, members.Select(x => (bool)x["isActive"]));
        }

        [Fact]
        public async Task DropDownListsTheActiveEmployees()
        {
            var company = await SignUp();
            var ids = await AddEmployees(company, "Bob", "Cara");
            // Bob is deactivated for the company as a whole, not within a group.
            await Post(company.Client, $"api/Organisation/ActivateOrDeActivateUser?userId={ids[0]}&companyId={company.CompanyId}&isActive=false");

            var dropDown = await Get(company.Client, $"api/Group/GetAllUsersByCompanyDropDown?companyID={company.CompanyId}");
            // The drop-down lists only active users, so Cara alone remains.
            Assert.Equal(new[] { "Cara" }, dropDown.Select(x => (string)x["firstName"]));
            // Another company asking with this company's id gets nothing.
            Assert.Empty(await Get((await SignUp()).Client, $"api/Group/GetAllUsersByCompanyDropDown?companyID={company.CompanyId}"));
        }

        [Fact]
        public async Task ChosenProductsShowInTheProductList()
        {
            var company = await SignUp();
            await Refused("POST api/Product/AddProducts");
            // AddProducts binds an indexed list, [0] being the one chosen product.
            var added = await Post(company.Client, "api/Product/AddProducts", $"[0].CompanyID={company.CompanyId}&[0].ProductID={Coffee}&[0].IsActive=true");
            Assert.True((bool)added["success"]);

            // GetProductList takes no company id; the reply names the company it was read for.
            var list = await Get(company.Client, "api/Product/GetProductList");
            Assert.Equal(company.CompanyId, (string)list["companyID"]);
            var products = list["groupProductResponse"];
            // All products are listed, not only the chosen ones, so at least three come back
            // though just one was chosen.
            Assert.True(products.Count() >= 3);
            Assert.Equal(new[] { Coffee }, products.Where(x => (bool)x["isSelected"]).Select(x => (string)x["productID"]));
            // Each logoPath ends with that product's logo file name.
            Assert.All(products, x => Assert.EndsWith((string)x["logo"], (string)x["logoPath"]));
            // Logo paths start with the ProductImages location on the local test host.
            Assert.StartsWith("http://127.0.0.1:5000/ProductImages", (string)products[0]["logoPath"]);
        }
    }
}
