/*
 * Serves the corporate HTTP API for company sign-up and profile, company image upload, adding
 * users one at a time or from an uploaded Excel sheet, user lookup and activation, password
 * setting, lookup lists, and dashboard and graph data. Almost every action hands its work to
 * IOrganisationRepository and scopes it by the CompanyID and UserId inherited from BaseController.
 * Most actions catch exceptions, log them through SerilogLogging and return a default or partly
 * filled object. Passwords pass through EncryptDecrypt.Base64EncodingMethod before reaching the
 * repository. Successful sign-ups and user additions send verification mail through
 * SendEmail.SendMailBySendGrid, using the SendMail configuration section. Bulk import runs
 * FileUpload, then createExcelFile, then ReadUsersFromFile, then AddUserToCompany, with the sheet
 * held in a temporary file under FileRepo in between.
 */
using System;
using System.Data;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Jalrono.Entities;
using Jalrono.Common.Helper;
using Jalrono.Data.Interfaces;
using System.Web;
using System.IO;
using Jalrono.Common.Logging;
using Microsoft.Extensions.Configuration;
using Microsoft.AspNetCore.Authorization;
using System.Collections.Generic;
using Microsoft.AspNetCore.Mvc;
using System.Threading.Tasks;
using ClosedXML.Excel;

namespace Jalrono.CorporateAPI.Controllers
{
    /// <summary>
    /// Every action requires an authenticated caller unless it also carries AllowAnonymous. The
    /// anonymous ones are the sign-up, SetPassword, UploadCompanyImages, DownloadSampleFile,
    /// GetCompanyByCompanyIDs and the two lookup-list actions.
    /// </summary>
    [Authorize]
    public class OrganisationController : BaseController
    {
        /// <summary>
        /// Performs all company and user data work for these actions; it is assigned once in the
        /// constructor.
        /// </summary>
        private IOrganisationRepository _organisationRepository;
        private IUserRepository _UserRepository;
        /// <summary>
        /// Supplies image folders and URLs, SendGrid mail settings and the sample-file base URL,
        /// each read with GetValue at request time. A missing key yields null.
        /// </summary>
        private readonly IConfiguration _configuration;

        public OrganisationController(IOrganisationRepository organisationRepository, IConfiguration configuration, IUserRepository UserRepository)
        {
            _organisationRepository = organisationRepository;
            _configuration = configuration;
            _UserRepository = UserRepository;
        }

       
        /// <summary>
        /// Saves the first uploaded form file only when its extension maps to a type starting with
        /// "image/", and returns the stored name in CompanyImage. Nothing is written to the
        /// repository here.
        /// </summary>
        [HttpPost(nameof(UploadCompanyImages))]
        [AllowAnonymous]
       public SignUpResponse UploadCompanyImages()
        {
            SignUpResponse _obj = new SignUpResponse();
           
            try
            {
                // Files[0] throws when the request has no file; the catch below logs it and the
                // response object is returned with its constructed values.
                var file = Request.Form.Files[0];
                // The folder is the system drive root (for example "C:\" on Windows) with the
                // configured path appended directly, so the setting is written relative to that
                // root.
                string imageFolder = Path.GetPathRoot(Environment.SystemDirectory) + _configuration.GetValue<string>("RxImages:CompanyImageUrl");

                // Extension matching ignores case: "Logo.PNG" becomes ".png", maps to "image/png"
                // and passes. ".pdf" maps to "application/pdf" and fails, an extension not in the
                // table fails TryGetValue, and an empty file is rejected too.
                if (file.Length > 0 && GetMimeTypes().TryGetValue(Path.GetExtension(file.FileName).ToLowerInvariant(), out var type) && type.StartsWith("image/"))
                {
                    string extension = Path.GetExtension(Path.Combine(imageFolder, file.FileName));
                    // The stored name is "CompanyIMG" plus a 32-character hex GUID plus the
                    // extension in its original case. Uploads therefore get distinct names, and
                    // the client's file name is not kept.
                    string FileName = "CompanyIMG" + Guid.NewGuid().ToString("N") + extension;
                    string finalFilePath = Path.Combine(imageFolder, FileName);

                    using (var fs = new FileStream(finalFilePath, FileMode.Create))
                    {
                        file.CopyTo(fs);
                    }
                    _obj.CompanyImage = FileName;
                    _obj.Success = true;
                    _obj.Message = "Successfully uploaded";

                }
                else
                {
                    _obj.CompanyImage = "";
                    _obj.Success = false;
                    _obj.Message = "Please Select a Image";
                }
            }
            catch (Exception ex)
            {
                // After a logged failure the object is still returned, with whatever fields were
                // set before the exception.
                SerilogLogging.LogException("OrganisationCorporate", nameof(UploadCompanyImages), ex);

            }
            return _obj;
        }






        /// <summary>
        /// Get Company Details By CompanyID
        /// </summary>
        /// <returns></returns>
        [HttpGet(nameof(GetCompanyByCompanyIDs))]
        [AllowAnonymous]
        public async Task<CompanyDetails> GetCompanyByCompanyIDs()
        {
            CompanyDetails companyDetails = new CompanyDetails();
            try
            {
                // The lookup uses the inherited CompanyID rather than any request value.
                companyDetails = _organisationRepository.GetCompanyByCompanyID(CompanyID);
                // This keeps Image as the bare file name and puts the full path in
                // CompanyImagePath; base "imgs" and Image "CompanyIMG1f.jpg" give
                // "imgs/CompanyIMG1f.jpg". If the repository returns null, this line throws and
                // the method returns null.
                companyDetails.CompanyImagePath = _configuration.GetValue<string>("RxImages:GetCompanyImageUrl") + "/" + companyDetails.Image;

            }
            catch (Exception ex)
            {
                SerilogLogging.LogException("Organisation", nameof(GetCompanyByCompanyID), ex);
            }
            return companyDetails;
        }

        /// <summary>
        /// CorporateSignUp
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        [HttpPost(nameof(CorporateSignUp))]
        [AllowAnonymous]
        public async Task<SignUpResponse> CorporateSignUp([FromBody]SignUpRequest value)
        {
            SignUpResponse response = new SignUpResponse();
            try
            {
                SendVerificationMailReq sendVerification = new SendVerificationMailReq();
                // SetPassword applies the same encoding, so both paths hand the repository
                // passwords in the same form.
                value.Password = EncryptDecrypt.Base64EncodingMethod(value.Password);

                // The repository decides success and supplies the UserID, EmailID and EmailTempKey
                // that the verification mail uses.
                response = _organisationRepository.CorporateSignUp(value);
                // Mail is sent only after a successful sign-up. If sending throws, the catch logs
                // it and the already successful response is still returned.
                if (response.Success)
                {
                    sendVerification.ApiKey = _configuration.GetValue<string>("SendMail:SendGridKey");
                    sendVerification.UserID = response.UserID;
                    sendVerification.ToEmailID = response.EmailID;
                    sendVerification.FromMail = _configuration.GetValue<string>("SendMail:NoReplyMailID");
                    sendVerification.Subject = "Please verify your email address";
                    // The template path is resolved against the process working directory and uses
                    // the CorporateMailTempPath key, whereas AddUserToCompany uses MailTempPath.
                    sendVerification.MailTempPath = Path.Combine(Environment.CurrentDirectory, _configuration.GetValue<string>("SendMail:CorporateMailTempPath"));
                    // The temporary key is appended to the configured prefix with no separator
                    // inserted between them.
                    sendVerification.VerifyMailLink = _configuration.GetValue<string>("SendMail:VerifyMailLinkSignUp") + response.EmailTempKey;
                    SendEmail.SendMailBySendGrid(sendVerification);
                }

            }
            catch (Exception ex)
            {
                SerilogLogging.LogException("Organisation", nameof(CorporateSignUp), ex);
            }
            return response;
        }

        /// <summary>
        /// AddUser
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        [HttpPost(nameof(AddUserToCompany))]
        public List<AddUserResponse> AddUserToCompany([FromBody]AddUserList user)
        {
            // Stays null until the repository answers; an exception before that point is rethrown
            // by the catch, so null is never returned from a failure.
            List<AddUserResponse> response = null;
            try
            {
                // One request object is reused for every mail, and each successful user overwrites
                // all the fields set below before sending.
                SendVerificationMailReq sendVerification = new SendVerificationMailReq();
                foreach (AddUserRequest users in user.UserList)
                {
                    // Each user gets a random five-character temporary password. The encoded form
                    // goes to the repository as Password, and the plain form travels as
                    // TempPassword.
                    string temppassword = RandomString.RandomStringGenerator(5);
                    users.Password = EncryptDecrypt.Base64EncodingMethod(temppassword);
                    users.TempPassword = temppassword;
                    // Any company id in the request body is replaced with the inherited CompanyID
                    // before the repository sees it.
                    users.CompanyId = CompanyID;
                }
                response = _organisationRepository.AddUserToCompany(user.UserList);

                // Only results with Success true get a mail; failed entries are returned to the
                // caller unchanged, with their messages.
                foreach (AddUserResponse res in response)
                {

                    if (res.Success)
                    {
                        sendVerification.ApiKey = _configuration.GetValue<string>("SendMail:SendGridKey");
                        sendVerification.UserID = res.UserID;
                        sendVerification.ToEmailID = res.EmailID;
                        sendVerification.FromMail = _configuration.GetValue<string>("SendMail:NoReplyMailID");
                        sendVerification.Subject = "Please verify your email address";
                        // Unlike sign-up, this mail carries the temporary password that the
                        // repository returned for the user.
                        sendVerification.TempPassword = res.TempPassword;
                        sendVerification.MailTempPath = Path.Combine(Environment.CurrentDirectory, _configuration.GetValue<string>("SendMail:MailTempPath"));
                        sendVerification.VerifyMailLink = _configuration.GetValue<string>("SendMail:VerifyMailLink") + res.EmailTempKey;
                        SendEmail.SendMailBySendGrid(sendVerification);
                    }

                }

            }
            catch (Exception ex)
            {
                // Unlike most actions here, the exception is rethrown after logging. FileUpload
                // calls this method directly, so it catches the exception and reports its generic
                // upload error.
                SerilogLogging.LogException(nameof(OrganisationController), "AddUser", ex);
                throw ex;
            }
            return response;
        }
        /// <summary>
        /// Anonymous action that encodes NewPassword as sign-up does and returns the repository's
        /// status. If anything throws, it returns the initial failure status with an empty message.
        /// </summary>
        [HttpPost(nameof(SetPassword))]
        [AllowAnonymous]
        public async Task<StatusEntity> SetPassword(ChangePasswordRequest changePasswordRequest)
        {
            StatusEntity response = new StatusEntity(false, "");
            try
            {
                changePasswordRequest.NewPassword = EncryptDecrypt.Base64EncodingMethod(changePasswordRequest.NewPassword);
                response = _organisationRepository.SetPassword(changePasswordRequest);



            }
            catch (Exception ex)
            {
                SerilogLogging.LogException("Organisation", nameof(SetPassword), ex);
            }
            return response;
        }

        /// <summary>
        /// GetAllUsersByCompany
        /// </summary>
        /// <param name="CompanyId"></param>
        /// <param name="Alphabet"></param>
        /// <returns></returns>
        [HttpGet(nameof(GetAllUsersByCompany))]
        public async Task<List<UserResponse>> GetAllUsersByCompany(Guid CompanyId, string Alphabet = null)
        {
            List<UserResponse> response = new List<UserResponse>();
            try
            {
                // The query is scoped to the inherited CompanyID, and Alphabet, null when omitted,
                // is passed through as the filter. A failure returns an empty list.
                response = _organisationRepository.GetAllUsersByCompany(this.CompanyID, Alphabet);

            }
            catch (Exception ex)
            {
                SerilogLogging.LogException("Organisation", "GetAllUsers", ex);
            }
            return response;
        }

        /// <summary>
        /// GetUserById
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="CompanyId"></param>
        /// <returns></returns>
        [HttpGet(nameof(GetUserById))]
        public async Task<UserEntity> GetUserById(Guid userId, Guid CompanyId)
        {
            UserEntity response = new UserEntity();
            try
            {
                // Looks up userId within the inherited CompanyID; on failure an empty UserEntity
                // is returned rather than null.
                response = _organisationRepository.GetUserById(userId, this.CompanyID);

            }
            catch (Exception ex)
            {
                SerilogLogging.LogException(nameof(OrganisationController), nameof(GetUserById), ex);
            }
            return response;
        }


        /// <summary>
        /// SearchUser
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="companyId"></param>
        /// <returns></returns>
        [HttpGet(nameof(SearchUser))]
        public async Task<List<CorporateUserEntity>> SearchUser(string userName, Guid companyId)
        {
            List<CorporateUserEntity> response = new List<CorporateUserEntity>();
            try
            {
                // Passes the search text and the inherited CompanyID to the repository; an empty
                // list is returned if the call throws.
                response = _organisationRepository.SearchUser(userName, this.CompanyID);

            }
            catch (Exception ex)
            {
                SerilogLogging.LogException(nameof(OrganisationController), nameof(SearchUser), ex);
            }
            return response;
        }


        /// <summary>
        /// FileUpload
        /// </summary>
        /// <returns></returns>
        [HttpPost(nameof(FileUpload))]
        public async Task<List<AddUserResponse>> FileUpload()
        {
            // One response object serves every single-entry outcome below; only the
            // partial-failure branch returns a different list.
            var responseobj = new AddUserResponse();
            List<AddUserResponse> response = new List<AddUserResponse>();
            // FirstOrDefault gives null when no file was posted, which leads to the "please upload
            // a File" entry instead of an exception.
            var file = Request.Form.Files.FirstOrDefault();

            try
            {
                if (file != null)
                {
                    // The extension is the text after the last dot, compared with case:
                    // "staff.list.xlsx" gives ".xlsx" and is accepted. "staff.XLSX" gives ".XLSX"
                    // and "staff" gives ".staff", and both are rejected.
                    var extension = "." + file.FileName.Split('.')[file.FileName.Split('.').Length - 1];
                    if (extension == ".xlsx")
                    {
                        //Create a new fileName
                        var FileName = Guid.NewGuid().ToString() + extension;

                        // The upload is copied under FileRepo in the working directory with a GUID
                        // name, so concurrent uploads do not share a file. The folder must exist,
                        // because FileStream does not create directories.
                        var path = Path.Combine(Directory.GetCurrentDirectory(), "FileRepo", FileName);// path returns the physical path

                        // A write failure arrives as an exception caught below, not as a false
                        // result.
                        bool getfilereadstatus = await createExcelFile(file, FileName, path);// create excel file using path
                        Guid companyId;                                                    // create a companyId object
                        AddUserList Users;

                        companyId = CompanyID;                                             //Assign CompanyID to variable companyId
                        Users = new AddUserList();

                        //Save File using Method CreateExcelFile and path
                        if (getfilereadstatus == true)                                     // if there is file and we can create and get the file,extract the singleUser using ReadUserFromFile Method
                        {
                            // If reading fails, ReadUsersFromFile deletes the temporary file
                            // itself before rethrowing.
                            Users = await ReadUsersFromFile(path, companyId);              // Extract users from created Excel file using ReadUserFromFile Method
                        }
                        else
                        {
                            responseobj.Message = "there is a error in File Upload";
                            responseobj.Success = false;
                            response.Add(responseobj);
                            return response;
                        }
                        // The temporary copy is removed once its rows are in memory, before any
                        // user is added.
                        System.IO.File.Delete(path);

                        // A sheet holding only the header row, or only empty rows, gives an empty
                        // list and the "at least one user" message.
                        if (Users.UserList.Count > 0)                                           // if there is a User
                        {
                            // Calling the action directly means verification mails go out for each
                            // added user before this method decides what to return.
                            var statusEntitys = AddUserToCompany(Users);                        //assign the users to Company in userModel

                            // Only failures are kept. Ten rows with two rejected return just those
                            // two entries with the repository's messages, while no rejections
                            // collapse to one success entry.
                            statusEntitys = statusEntitys.Where(x => !x.Success).ToList();      // filter the on success Users in response

                            if (statusEntitys.Count > 0)                                        // if there are Failed Users
                            {
                                return statusEntitys;                                           // Reuturn Failed Users list object
                            }
                            else
                            {
                                responseobj.Message = "users were added Successfully";
                                responseobj.Success = true;
                                response.Add(responseobj);
                                return response;
                            }
                        }
                        else
                        {
                            responseobj.Message = "please enter atleast one user";
                            responseobj.Success = false;
                            response.Add(responseobj);
                            return response;
                        }
                    }
                    else
                    {
                        responseobj.Message = "please upload a valid Excel File";// return that yhere is not a valid excel sheet
                        responseobj.Success = false;
                        response.Add(responseobj);
                        return response;
                    }
                }
                else
                {
                    responseobj.Message = "please upload a File";      //return that there is no file
                    responseobj.Success = false;
                    response.Add(responseobj);
                    return response;
                }
            }
            catch (Exception ex)
            {
                // Reached when writing, parsing or adding users throws; control then falls through
                // to the generic error entry below.
                SerilogLogging.LogException(nameof(OrganisationController), nameof(FileUpload), ex);
            }

            responseobj.Message = "there is a error in File Upload";
            responseobj.Success = false;
            response.Add(responseobj);
            return response;
        }


        /// <summary>
        /// createExcelFile
        /// </summary>
        /// <param name="file"></param>
        /// <param name="fileName"></param>
        /// <param name="path"></param>
        /// <returns></returns>

        async Task<bool> createExcelFile(IFormFile file, String fileName, String path)
        {
            try
            {

                // FileMode.Create creates or truncates the target. The stream is disposed before
                // returning, so the workbook reader can open the same path afterwards.
                using (var bits = new FileStream(path, FileMode.Create))
                {
                    await file.CopyToAsync(bits);
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            // True is returned only after the copy completes; any failure is rethrown instead.
            return true;
        }


        /// <summary>
        /// ReadUserFromFile
        /// </summary>
        /// <param name="path"></param>
        /// <param name="companyId"></param>
        /// <returns></returns>
        async Task<AddUserList> ReadUsersFromFile(String path, Guid companyId)
        {
            // If the workbook cannot be opened or a row fails to convert, the catch deletes the
            // file at path and rethrows.
            AddUserList Users = new AddUserList();
            try
            {
                using (XLWorkbook workBook = new XLWorkbook(path))
                {
                    //Read the first Sheet from Excel file.
                    IXLWorksheet workSheet = workBook.Worksheet(1);

                    // Row 1 is skipped as the header whatever it contains; users are read from row
                    // 2 on.
                    bool FirstRow = true;
                    //Loop through the Worksheet rows.

                    Users.UserList = new List<AddUserRequest>();

                    foreach (IXLRow row in workSheet.Rows())
                    {
                        if (FirstRow)
                        {
                            FirstRow = false;
                        }
                        else
                        {
                            // Rows ClosedXML reports as empty are skipped, so blank lines between
                            // users add nothing.
                            if (row.IsEmpty() != true)
                            {
                                AddUserRequest user = new AddUserRequest();
                                // Columns are fixed by position: A first name, B last name, C
                                // email, D mobile, E date of birth, F gender. Header text is never
                                // checked.
                                user.FirstName = row.Cell("A").Value.ToString();
                                // A blank or null last name becomes an empty string instead of
                                // being converted with ToString.
                                user.LastName = (row.Cell("B").Value == string.Empty ? string.Empty : (row.Cell("B").Value == null ? string.Empty : row.Cell("B").Value.ToString()));
                                user.EmailID = row.Cell("C").Value.ToString();
                                user.MobileNumber = (row.Cell("D").Value == string.Empty ? string.Empty : row.Cell("D").Value.ToString());
                                // A non-blank date cell goes through Convert.ToDateTime, which
                                // throws on text it cannot parse and so fails the whole upload. A
                                // blank cell leaves the default value.
                                user.DOB = (row.Cell("E").Value != string.Empty) ? Convert.ToDateTime(row.Cell("E").Value) : default;
                                // Convert.ToChar on a string needs exactly one character: "M"
                                // gives 'M', while "Male" throws a FormatException that aborts the
                                // file. A blank cell gives '\0'.
                                user.Gender = ((row.Cell("F").Value == string.Empty ? '\0' : Convert.ToChar(row.Cell("F").Value.ToString())));
                                user.CompanyId = companyId;                 //Assigns the companyId from authentication to each user 
                                Users.UserList.Add(user);

                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // Removes the temporary upload so a rejected sheet does not stay in FileRepo.
                System.IO.File.Delete(path);
                throw ex;
            }
            return Users;
        }


        /// <summary>
        ///Export failed users into an Excel stream
        /// </summary>
        /// <param name="res"></param>
        /// <returns></returns>
        ExportMailResponse ExportToExcel(List<AddUserResponse> res)
        {
            // Builds an in-memory workbook of the given results with Name, Email and Message
            // columns, and returns it with a download name and the xlsx content type.
            ExportMailResponse exportResponse = new ExportMailResponse();
            try
            {

                XLWorkbook wb = new XLWorkbook();
                IXLWorksheet ws = wb.Worksheets.Add("Sheet1");
                // Row 1 holds the bold headers and data starts at row 2, so three results land in
                // rows 2, 3 and 4.
                ws.Cell(1, 1).SetValue("Name");
                ws.Cell(1, 1).Style.Font.Bold = true;

                ws.Cell(1, 2).SetValue("Email");
                ws.Cell(1, 2).Style.Font.Bold = true;

                ws.Cell(1, 3).SetValue("Message");
                ws.Cell(1, 3).Style.Font.Bold = true;
                MemoryStream stream = new MemoryStream();

                int firstrow = 2;
                foreach (var user in res)
                {
                    // This loop body runs once per result and writes that result's row at index
                    // firstrow; the result's FirstName fills the Name column.
                    for (int x = firstrow; x <= firstrow; x++)
                    {
                        int i = 0;

                        ws.Cell(x, i + 1).SetValue(user.FirstName);
                        ws.Cell(x, i + 2).SetValue(user.EmailID);
                        ws.Cell(x, i + 3).SetValue(user.Message);
                        // After each row, the workbook is saved into the shared stream and the
                        // stream is rewound to 0, so the caller reads the final save from the
                        // start. With no results, nothing is saved and the stream stays empty.
                        wb.SaveAs(stream);
                        stream.Position = 0;
                    }
                    firstrow = firstrow + 1;
                }
                exportResponse.FileDownloadName = "sample File.xlsx";
                exportResponse._FileFormat = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
                // The MemoryStream is handed over undisposed, and the receiver of the response
                // owns it.
                exportResponse.ms = stream;

                return exportResponse;
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }
        /// <summary>
        /// Returns no file content: a 200 OK whose StatusEntity Message holds the sample workbook's
        /// URL, built from configuration.
        /// </summary>
        [HttpPost(nameof(DownloadSampleFile))]
        [AllowAnonymous]
        public async Task<IActionResult> DownloadSampleFile()
        {
            StatusEntity statusEntity = new StatusEntity(false, "");
            try
            {
                string AppBaseUrl = _configuration.GetValue<string>("SampleFileUrl");

                // Base "files" gives "files/SampleData.xlsx". A missing SampleFileUrl concatenates
                // as empty and yields "/SampleData.xlsx".
                var path = AppBaseUrl + @"/SampleData.xlsx";
                statusEntity.Message = path;
                statusEntity.Success = true;
                return Ok(statusEntity);
            }
            catch (Exception ex)
            {
                SerilogLogging.LogException("OrganisationCOntroller", nameof(DownloadSampleFile), ex);
            }
            // Reached only after an exception, and it still answers 200 OK, with Success false.
            statusEntity.Message = "File is not Found";
            statusEntity.Success = false;
            return Ok(statusEntity);
        }

        /// <summary>
        /// Maps a path's extension to a MIME type through GetMimeTypes. Indexing throws
        /// KeyNotFoundException for an extension not listed, such as ".zip".
        /// </summary>
        private string GetContentType(string path)
        {
            var types = GetMimeTypes();
            var ext = Path.GetExtension(path).ToLowerInvariant();
            return types[ext];
        }

        /// <summary>
        /// A new dictionary is built on every call. Keys are lower-case with a leading dot, so
        /// callers lower-case the result of Path.GetExtension, which keeps the original case.
        /// </summary>
        private Dictionary<string, string> GetMimeTypes()
        {
            return new Dictionary<string, string>
            {
                {".txt", "text/plain"},
                {".pdf", "application/pdf"},
                {".doc", "application/vnd.ms-word"},
                {".docx", "application/vnd.ms-word"},
                {".xls", "application/vnd.ms-excel"},
                {".xlsx", "application/vnd.openxmlformatsofficedocument.spreadsheetml.sheet"},
                {".png", "image/png"},
                {".jpg", "image/jpeg"},
                {".jpeg", "image/jpeg"},
                {".gif", "image/gif"},
                {".csv", "text/csv"}
            };
        }


        /// <summary>
        /// SearchUserMapToCompany
        /// </summary>
        /// <param name="companyId"></param>
        /// <param name="userId"></param>
        /// <returns></returns>
        [HttpPost(nameof(SearchUserMapToCompany))]
        public async Task<List<StatusEntity>> SearchUserMapToCompany(Guid companyId, List<Guid> userId)
        {
            List<StatusEntity> response = new List<StatusEntity>();
            try
            {
                // The check reads the companyId argument, while the repository call below uses the
                // inherited CompanyID. An empty argument returns one failure entry without calling
                // the repository.
                if (companyId == Guid.Empty)
                {
                    List<StatusEntity> status = new List<StatusEntity>()
                    {
                        new StatusEntity(false,""){Message="Company Should not be Empty" }
                    };
                    return status;
                }
                // All user ids go to the repository in one call, and its status list is returned;
                // an exception yields the empty list created above.
                response = _organisationRepository.SearchUserMapToCompany(this.CompanyID, userId);
            }
            catch (Exception ex)
            {
                SerilogLogging.LogException(nameof(OrganisationController), nameof(SearchUserMapToCompany), ex);
            }
            return response;
        }


        /// <summary>
        /// ActivateOrDeActivateUser
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="companyId"></param>
        /// <param name="isActive"></param>
        /// <returns></returns>
        [HttpPost(nameof(ActivateOrDeActivateUser))]
        public async Task<StatusEntity> ActivateOrDeActivateUser(Guid userId, Guid companyId, bool isActive)
        {
            StatusEntity statusEntity = new StatusEntity(false, "");
            try
            {
                // Passes the target user, the inherited CompanyID and the requested flag. The
                // result is the repository's status, or the initial failure status if the call
                // throws.
                statusEntity = _organisationRepository.ActivateOrDeActivateUser(userId, this.CompanyID, isActive);
            }
            catch (Exception ex)
            {
                SerilogLogging.LogException(nameof(OrganisationController), nameof(ActivateOrDeActivateUser), ex);
            }
            return statusEntity;
        }
        

        /// <summary>
        /// GetIndustryList
        /// </summary>
        /// <returns></returns>
        [HttpGet(nameof(GetIndustryList))]
        [AllowAnonymous]
        public async Task<List<IndustryResponse>> GetIndustryList()
        {
            try
            {
                return _organisationRepository.GetIndustryList();
            }
            catch (Exception ex)
            {
                SerilogLogging.LogException(nameof(OrganisationController), nameof(GetIndustryList), ex);
                // The two lookup-list actions are the only reads here that rethrow after logging,
                // so a repository failure reaches the framework as an error instead of an empty
                // result.
                throw ex;
            }
        }

        /// <summary>
        /// GetNoOfCompanyEmployeeDropDown
        /// </summary>
        /// <returns></returns>
        [HttpGet(nameof(GetNoOfCompanyEmployeeDropDown))]
        [AllowAnonymous]
        public async Task<List<NoOfCompanyEmployeeDropDownResponse>> GetNoOfCompanyEmployeeDropDown()
        {
            try
            {
                return _organisationRepository.GetNoOfCompanyEmployeeDropDown();
            }
            catch (Exception ex)
            {
                SerilogLogging.LogException(nameof(OrganisationController), nameof(GetNoOfCompanyEmployeeDropDown), ex);
                throw ex;
            }
        }
        /// <summary>
        /// Get Company Details By CompanyID
        /// </summary>
        /// <param name="CompanyID"></param>
        /// <returns></returns>
        [HttpGet(nameof(GetCompanyByCompanyID))]
        public async Task<CompanyDetails> GetCompanyByCompanyID(Guid CompanyID)
        {
            CompanyDetails companyDetails = new CompanyDetails();
            try
            {
                // Uses the inherited CompanyID; unlike GetCompanyByCompanyIDs, it replaces Image
                // itself with the full path.
                companyDetails = _organisationRepository.GetCompanyByCompanyID(this.CompanyID);
                // Base "imgs" and stored "CompanyIMG1f.jpg" become "imgs/CompanyIMG1f.jpg". A null
                // repository result makes this line throw, and the method then returns null.
                companyDetails.Image = _configuration.GetValue<string>("RxImages:GetCompanyImageUrl") + "/" + companyDetails.Image;
            }
            catch (Exception ex)
            {
                SerilogLogging.LogException("OrganisationCorporate", nameof(GetCompanyByCompanyID), ex);
            }
            return companyDetails;
        }

        /// <summary>
        /// UpdateCompanyDetails
        /// </summary>
        /// <param name="editOrganisationEntity"></param>
        /// <returns></returns>
        [HttpPost(nameof(UpdateCompanyDetails))]
        public async Task<StatusEntity> UpdateCompanyDetails([FromBody]EditOrganisationEntity editOrganisationEntity)
        {
            StatusEntity statusEntity = new StatusEntity(false, "");
            try
            {
                // ModifiedBy and CompanyID from the body are overwritten here, so values sent for
                // those two fields have no effect.
                editOrganisationEntity.ModifiedBy = UserId; //Fetchig the LoginUser Details Usnig Base Contriller
                editOrganisationEntity.CompanyID = CompanyID;
                statusEntity = _organisationRepository.UpdateCompanyDetails(editOrganisationEntity);
            }
            catch (Exception ex)
            {
                SerilogLogging.LogException("OrganisationCorporate", nameof(UpdateCompanyDetails), ex);
            }
            return statusEntity;
        }

        /// <summary>
        /// UploadCompanyImage
        /// </summary>
        /// <returns></returns>
        [HttpPost(nameof(UploadCompanyImage))]
        public StatusEntity UploadCompanyImage()
        {
            StatusEntity statusEntity = new StatusEntity(false, "");
            try
            {
                // A request without a file throws here, and the initial failure status with an
                // empty message is returned.
                var file = Request.Form.Files[0];
                string imageFolder = Path.GetPathRoot(Environment.SystemDirectory) + _configuration.GetValue<string>("RxImages:CompanyImageUrl");

                // An empty upload skips everything and returns the initial failure status.
                if (file.Length > 0)
                {
                    // Every image is stored with a ".jpg" suffix whatever the uploaded file's own
                    // extension.
                    string FileName = "CompanyIMG" + Guid.NewGuid().ToString("N") + ".jpg";
                    string finalFilePath = Path.Combine(imageFolder, FileName);
                    using (var fs = new FileStream(finalFilePath, FileMode.Create))
                    {
                        file.CopyTo(fs);
                    }
                    // The file is written before this call, so it stays on disk even when the
                    // repository reports failure.
                    statusEntity = _organisationRepository.UploadCompanyImage(FileName, CompanyID);
                    if (statusEntity.Success)
                    {
                        // On success, the repository's Message is prefixed with the public image
                        // base and a slash; "imgs" and "CompanyIMG1f.jpg" give
                        // "imgs/CompanyIMG1f.jpg".
                        statusEntity.Message = _configuration.GetValue<string>("RxImages:GetCompanyImageUrl") + "/" + statusEntity.Message;
                    }
                }


            }
            catch (Exception ex)
            {
                SerilogLogging.LogException("OrganisationCorporate", nameof(UploadCompanyImage), ex);

            }
            return statusEntity;
        }

        /// <summary>
        /// GetCorporateDashboardSummary
        /// </summary>
        /// <returns></returns>
        [HttpGet(nameof(GetCorporateDashboardSummary))]
        public CorporateDashboardSummary GetCorporateDashboardSummary()
        {
            CorporateDashboardSummary corporateDashboardSummary = new CorporateDashboardSummary();
            try
            {
                // Summary values come straight from the repository for the inherited CompanyID; an
                // exception leaves the empty summary created above.
                corporateDashboardSummary = _organisationRepository.GetCorporateDashboardSummary(CompanyID);
            }
            catch (Exception ex)
            {
                SerilogLogging.LogException("OrganisationCorporate", nameof(GetCorporateDashboardSummary), ex);
            }
            return corporateDashboardSummary;
        }

        /// <summary>
        /// GetCorporateGraphDataForToday
        /// </summary>
        /// <returns></returns>
        [HttpGet(nameof(GetCorporateGraphDataForToday))]
        public GraphDataForToday GetCorporateGraphDataForToday()
        {
            GraphDataForToday graphData = new GraphDataForToday();
            try
            {
                graphData = _organisationRepository.GetCorporateGraphDataForToday(CompanyID);

                // If ProductWiseData is null this loop throws; the exception is logged and the
                // repository result is returned without logo paths.
                foreach (var companyData in graphData.ProductWiseData)
                {
                    // Logo paths join base and name with a backslash, unlike the slash used for
                    // company images; "logos" and "p1.png" give "logos\p1.png".
                    companyData.ProductLogoFullPath = _configuration.GetValue<string>("RxImages:GetProductImageUrl") + "\\" + companyData.ProductLogoName;
                }

            }
            catch (Exception ex)
            {
                SerilogLogging.LogException("OrganisationCorporate", nameof(GetCorporateGraphDataForToday), ex);
            }
            return graphData;
        }

        /// <summary>
        /// GetCorporateGraphDataForWeek
        /// </summary>
        /// <returns></returns>
        [HttpGet(nameof(GetCorporateGraphDataForWeek))]
        public async Task<GraphData> GetCorporateGraphDataForWeek()
        {
            GraphData graphData = new GraphData();
            try
            {
                // Returns the repository's graph for the inherited CompanyID, or the empty
                // GraphData if the call throws; the month and year actions below follow the same
                // pattern.
                graphData = _organisationRepository.GetCorporateGraphDataForWeek(CompanyID);
            }
            catch (Exception ex)
            {
                SerilogLogging.LogException("OrganisationCorporate", nameof(GetCorporateGraphDataForWeek), ex);
            }
            return graphData;
        }

        /// <summary>
        /// GetCorporateGraphDataForMonth
        /// </summary>
        /// <returns></returns>
        [HttpGet(nameof(GetCorporateGraphDataForMonth))]
        public async Task<GraphData> GetCorporateGraphDataForMonth()
        {
            GraphData graphData = new GraphData();
            try
            {
                graphData = _organisationRepository.GetCorporateGraphDataForMonth(CompanyID);
            }
            catch (Exception ex)
            {
                SerilogLogging.LogException("OrganisationCorporate", nameof(GetCorporateGraphDataForMonth), ex);
            }
            return graphData;
        }

        /// <summary>
        /// GetCorporateGraphDataForYear
        /// </summary>
        /// <returns></returns>
        [HttpGet(nameof(GetCorporateGraphDataForYear))]
        public async Task<GraphData> GetCorporateGraphDataForYear()
        {
            GraphData graphData = new GraphData();
            try
            {
                graphData = _organisationRepository.GetCorporateGraphDataForYear(CompanyID);
            }
            catch (Exception ex)
            {
                SerilogLogging.LogException("OrganisationCorporate", nameof(GetCorporateGraphDataForYear), ex);
            }
            return graphData;
        }

        /// <summary>
        /// GetCorporateInventoryDataForToday
        /// </summary>
        /// <returns></returns>
        [HttpGet(nameof(GetCorporateInventoryDataForToday))]
        public async Task<InventoryDataForToday> GetCorporateInventoryDataForToday()
        {
            InventoryDataForToday inventoryData = new InventoryDataForToday();
            try
            {
                inventoryData = _organisationRepository.GetCorporateInventoryDataForToday(CompanyID);

                // Logo paths are filled as for the daily graph data, and a null ProductWiseData
                // ends the loop the same way.
                foreach (var companyData in inventoryData.ProductWiseData)
                {
                    companyData.ProductLogoFullPath = _configuration.GetValue<string>("RxImages:GetProductImageUrl") + "\\" + companyData.ProductLogoName;
                }
            }
            catch (Exception ex)
            {
                SerilogLogging.LogException("OrganisationCorporate", nameof(GetCorporateInventoryDataForToday), ex);
            }
            return inventoryData;
        }

        /// <summary>
        /// GetCorporateInventoryDataForWeek
        /// </summary>
        /// <returns></returns>
        [HttpGet(nameof(GetCorporateInventoryDataForWeek))]
        public async Task<string> GetCorporateInventoryDataForWeek()
        {
            return "";
        }

        /// <summary>
        /// GetCorporateInventoryDataForMonth
        /// </summary>
        /// <returns></returns>
        [HttpGet(nameof(GetCorporateInventoryDataForMonth))]
        public async Task<string> GetCorporateInventoryDataForMonth()
        {
            return "";
        }

        /// <summary>
        /// GetCorporateInventoryDataForYear
        /// </summary>
        /// <returns></returns>
        [HttpGet(nameof(GetCorporateInventoryDataForYear))]
        public async Task<string> GetCorporateInventoryDataForYear()
        {
            return "";
        }
    }
}
