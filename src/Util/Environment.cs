/*
 * Lists the environments a payment request can target; PaymentController builds its PlaidClient
 * from one.
 */
using Jalrono.Entities;
using System;
using System.Net.Http;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using Microsoft.Extensions.Configuration;
using Microsoft.AspNetCore.Http;


namespace Jalrono.CorporateAPI.Util
{
    public enum Environment
    {
        Production,
        Development,
        Sandbox
    }
}
