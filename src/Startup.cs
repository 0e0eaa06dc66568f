/*
 * Builds configuration and registers MVC, CORS, Swagger, JWT bearer authentication and scoped
 * repositories, then assembles the request pipeline. ConfigureJwtAuthService reads AppSettings
 * once at startup to initialise the database and derive the token signing key, the same Secret
 * AuthController signs with. In Configure the order matters: authentication runs before MVC, so
 * the claims read by BaseController and the [Authorize] checks see the validated token.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.IdentityModel.Tokens;
using Jalrono.Common.Logging;
using Jalrono.Data;
using Jalrono.Data.Interfaces;
using Jalrono.Entities;
using Microsoft.OpenApi.Models;

namespace Jalrono.CorporateAPI
{
    public class Startup
    {
        public Startup(IHostingEnvironment env)
        {
            // Later sources override earlier ones, so environment variables beat
            // appsettings.{env}.json, which beats appsettings.json. Only the base file is
            // mandatory.
            var builder = new ConfigurationBuilder()
                .SetBasePath(env.ContentRootPath)
                .AddJsonFile("appsettings.json", optional: false, reloadOnChange: true)
                .AddJsonFile($"appsettings.{env.EnvironmentName}.json", optional: true)
                .AddEnvironmentVariables();
            Configuration = builder.Build();
        }

        public IConfiguration Configuration { get; }

        // This method gets called by the runtime. Use this method to add services to the container.
        public void ConfigureServices(IServiceCollection services)
        {
            // Endpoint routing is turned off so that UseMvc in Configure routes the attribute
            // routes, and Newtonsoft handles JSON bodies.
            services.AddMvc(options => options.EnableEndpointRouting = false).AddNewtonsoftJson().SetCompatibilityVersion(CompatibilityVersion.Version_2_2);
            services.AddCors();
            ConfigureJwtAuthService(services);
            // Register the Swagger generator, defining 1 or more Swagger documents
            services.AddSwaggerGen(c =>
            {
                c.SwaggerDoc("v1", new OpenApiInfo { Title = "RxGiftCard Corporate", Version = "v1" });
                // Attaches the Bearer requirement to every operation so Swagger UI sends the
                // Authorization header. The Id must match the definition name "Bearer" below.
                c.AddSecurityRequirement(new OpenApiSecurityRequirement { { new OpenApiSecurityScheme { Reference = new OpenApiReference { Type = ReferenceType.SecurityScheme, Id = "Bearer" } }, Enumerable.Empty<string>().ToList() } });
                c.AddSecurityDefinition("Bearer",
                new OpenApiSecurityScheme
                {
                    In = ParameterLocation.Header,
                    Description = "JWT Authorization using the Bearer scheme. Example: \"Authorization: Bearer {token}\"",
                    Name = "Authorization",
                    Type = SecuritySchemeType.ApiKey,
                });
                
                // The XML documentation file is named after the assembly in the output folder; ///
                // summaries such as the one on TestMethod come from it.
                var xmlFile = $"{Assembly.GetExecutingAssembly().GetName().Name}.xml";
                var xmlPath = Path.Combine(AppContext.BaseDirectory, xmlFile);
                c.IncludeXmlComments(xmlPath);
            });


            // Scoped means one instance per HTTP request, shared by everything that request
            // resolves.
            services.AddScoped<IAuthRepository, AuthRepository>();
            services.AddScoped<IUserRepository, UserRepository>();
            services.AddSingleton<PlaidCredentials>();
            services.AddSingleton<Microsoft.AspNetCore.Http.IHttpContextAccessor, Microsoft.AspNetCore.Http.HttpContextAccessor>();
            services.AddScoped<IOrganisationRepository, OrganisationRepository>();
            services.AddScoped<IGroupRepository, GroupRepository>();
            services.AddScoped<IProductRepository, ProductRepository>();
            services.AddScoped<IOrderRepository, OrderRepository>();
            services.AddScoped<IPaymentRepository, PaymentRepository>();
            services.AddScoped<ITransactionRepository, TransactionRepository>();
            // Registers IHttpClientFactory for injection.
            services.AddHttpClient();

        }

        public void ConfigureJwtAuthService(IServiceCollection services)
        {
            // Binds the section for IOptions<AppSettings> consumers such as AuthController, and
            // also reads it eagerly below for values needed during registration.
            IConfigurationSection appConfigSection = Configuration.GetSection("AppSettings");
            services.Configure<AppSettings>(appConfigSection);
            services.Configure<PlaidCredentials>(Configuration.GetSection("PlaidCredentials"));
            AppSettings settings = appConfigSection.Get<AppSettings>();
            // Runs during service registration, before any request is served.
            BaseRepository.CreateDatabase(settings.ConnectionString);
            // Must match AuthController's key bytes exactly. Changing Secret invalidates every
            // token already issued.
            var key = Encoding.ASCII.GetBytes(settings.Secret);

            // Add framework services
            services.AddAuthentication(x =>
            {
                // With Bearer as both defaults, [Authorize] authenticates through JWT and an
                // unauthenticated call gets a 401 challenge.
                x.DefaultAuthenticateScheme = "Bearer";
                x.DefaultChallengeScheme = "Bearer";
            })
                  .AddJwtBearer(x =>
                  {
                      x.RequireHttpsMetadata = false;
                      // Only signature and lifetime are validated; issuer and audience are not
                      // checked. ClockSkew zero removes the library's default five-minute grace,
                      // so a token is rejected as soon as its expiry passes.
                      x.TokenValidationParameters = new TokenValidationParameters
                      {
                          ValidateLifetime = true,
                          ValidateIssuerSigningKey = true,
                          IssuerSigningKey = new SymmetricSecurityKey(key),
                          ValidateIssuer = false,
                          ValidateAudience = false,
                          ClockSkew = TimeSpan.Zero
                      };
                  });



        }



        // This method gets called by the runtime. Use this method to configure the HTTP request pipeline.
        public void Configure(IApplicationBuilder app, IHostingEnvironment env)
        {
            // The detailed exception page appears only when the environment is Development.
            if (env.IsDevelopment())
            {
                app.UseDeveloperExceptionPage();
            }

            app.UseStaticFiles();
            // The origin predicate accepts every origin. Because credentials are allowed, the
            // response echoes the request's own origin rather than a wildcard.
            app.UseCors(x => x
            .SetIsOriginAllowed(origin => true)
             .AllowAnyMethod()
             .AllowAnyHeader()
             .AllowCredentials());

            app.UseHttpContext();
            // Must precede UseMvc so that User is populated when controller actions run.
            app.UseAuthentication();
            app.UseHttpsRedirection();
            app.UseSwagger();


            // Enable middleware to serve swagger-ui (HTML, JS, CSS, etc.), specifying the Swagger JSON endpoint.
            app.UseSwaggerUI(c =>
            {
                // The relative path resolves from the UI page under /swagger/ to the JSON document
                // at /swagger/v1/swagger.json.
                c.SwaggerEndpoint("../swagger/v1/swagger.json", "RxGiftCard Corporate API V1");
                c.DefaultModelExpandDepth(0);
                // -1 hides the schemas section and 0 keeps each model collapsed.
                c.DefaultModelsExpandDepth(-1);
            });
          
            // Placed after static files and Swagger, which answer their own paths without calling
            // the next middleware. This component therefore sees only the remaining requests on
            // their way to MVC.
            app.UseMiddleware<RequestResponseCapture>();
            app.UseMvc();
        }
    }
}
