/*
 * Builds email bodies by reading an HTML template from the web application's folder and replacing
 * bracketed placeholders with caller-supplied values. The path is resolved through the given
 * HttpContext's Server.MapPath, so the methods need a live request context. The template file is
 * read again on every call, and the only state is the fixed template paths.
 */
using BelteDor.DataAccess.Entity;
using System;
using System.IO;
using System.Web;

namespace BelteDor.Business.Master
{
    public class EmailTemplateLogic
    {
        /// <summary>
        /// These are application-relative virtual paths that Server.MapPath turns into disk paths;
        /// if a file is missing, File.ReadAllText throws and the method returns nothing.
        /// </summary>
        private static string TemplateNameVerifyEmail = "/EmailTemplate/VerifyEmail.html";
        private static string TemplateNameForgotPassword = "/EmailTemplate/ForgotPassword.html";
        private static string TemplateNameKnockForKnock = "/EmailTemplate/KnockForKnock.html";
        private static string TemplateNameNonAccident = "/EmailTemplate/NonAccident.html";
        private static string TemplateNameInspection = "/EmailTemplate/Inspection.html";

        public static string GetEmailTemplateVerifyEmail(AccountProfile model, string urlVerifyEmail, HttpContext httpContext)
        {
            var template = File.ReadAllText(httpContext.Server.MapPath(TemplateNameVerifyEmail));
            // String.Replace swaps every occurrence, and a null value removes the placeholder. For
            // example, a null FirstName turns "Dear [FirstName]" into "Dear ". A placeholder
            // absent from the file is simply skipped.
            template = template.Replace("[FirstName]", model.FirstName);
            template = template.Replace("[LastName]", model.LastName);
            template = template.Replace("[Email]", model.Email);
            template = template.Replace("[URLVerifyEmail]", urlVerifyEmail);
            return template;
        }

        public static string GetEmailTemplateForgotPassword(AccountProfile model, string urlForgotPassword, HttpContext httpContext)
        {
            var template = File.ReadAllText(httpContext.Server.MapPath(TemplateNameForgotPassword));
            template = template.Replace("[FirstName]", model.FirstName);
            template = template.Replace("[LastName]", model.LastName);
            template = template.Replace("[URLForgotPassword]", urlForgotPassword);
            return template;
        }

        public static string GetEmailTemplateVerifyKnockForKnock(string carRegis, string urlKnockForKnockDetail, HttpContext httpContext)
        {
            var template = File.ReadAllText(httpContext.Server.MapPath(TemplateNameKnockForKnock));
            // The URL is inserted before [CarRegis] is replaced, so any "[CarRegis]" text inside
            // the URL would also receive the registration.
            template = template.Replace("[URLKnockForKnockDetail]", urlKnockForKnockDetail);
            template = template.Replace("[CarRegis]", carRegis);

            return template;
        }

        public static string GetEmailTemplateVerifyNonAccident(string carRegis, string urlNonAccidentDetail, HttpContext httpContext)
        {
            var template = File.ReadAllText(httpContext.Server.MapPath(TemplateNameNonAccident));
            template = template.Replace("[URLNonAccidentDetail]", urlNonAccidentDetail);
            template = template.Replace("[CarRegis]", carRegis);

            return template;
        }

        public static string GetEmailTemplateInspection(string carRegis, string urlInspectionDetail, HttpContext httpContext)
        {
            var template = File.ReadAllText(httpContext.Server.MapPath(TemplateNameInspection));
            // The placeholder this template expects is [URLConsumerCarInspectionDetail], not a
            // name matching the method.
            template = template.Replace("[URLConsumerCarInspectionDetail]", urlInspectionDetail);
            template = template.Replace("[CarRegis]", carRegis);

            return template;
        }

    }
}
