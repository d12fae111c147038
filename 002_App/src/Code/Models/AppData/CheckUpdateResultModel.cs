/*
 * Result of a version check: the server's response and the error of the last attempt.
 */
using System;

using Rensatia.AcousticApp.Backend.WebApi.Models;

namespace App.Code.Models.AppData
{
    public class CheckUpdateResultModel
    {
        public CheckVersionResultModel Response { get; set; }

        public Exception LastError { get; set; }
    }
}
