/*
 * Exposes the host's appSettings values as static string properties that look up their key through
 * ConfigurationManager at each read. A missing key yields null, and callers parse numbers and
 * flags such as MailPort and MailSSL themselves. BeltedorSecurityKey differs: it is read once into
 * a static field when the class is first used. OverwriteBeltedorSecurityKey then replaces that
 * in-memory value for the whole process.
 */
using System.Configuration;

namespace BelteDor.DataAccess
{
    /// <summary>
    /// Settings of the host application, read from its appSettings.
    /// </summary>
    public static class Configurator
    {
        /// <summary>
        /// Set when the class is initialized, before any property is read; the value is shared by
        /// every caller in the application domain.
        /// </summary>
        private static string _beltedorSecurityKey = Setting("BeltedorSecurityKey");

        public static string CrmSqlConnection { get { return Setting("CrmSqlConnection"); } }
        public static string SecurityKey { get { return Setting("SecurityKey"); } }
        public static string PathLogo { get { return Setting("PathLogo"); } }
        public static string HostPicture { get { return Setting("HostPicture"); } }
        public static string HostPictureBike { get { return Setting("HostPictureBike"); } }
        public static string HostPictureConsumer { get { return Setting("HostPictureConsumer"); } }
        public static string MailHost { get { return Setting("MailHost"); } }
        public static string MailUser { get { return Setting("MailUser"); } }
        public static string MailPass { get { return Setting("MailPass"); } }
        public static string MailPort { get { return Setting("MailPort"); } }
        public static string MailSSL { get { return Setting("MailSSL"); } }
        public static string UriUpdateVerifyEmail { get { return Setting("UriUpdateVerifyEmail"); } }
        public static string UriForgotPassword { get { return Setting("UriForgotPassword"); } }
        public static string UriTaskKnockForKnockDetail { get { return Setting("UriTaskKnockForKnockDetail"); } }
        public static string UriValidatePolicyNa { get { return Setting("UriValidatePolicyNa"); } }
        public static string UriValidatePolicyInsurance { get { return Setting("UriValidatePolicyInsurance"); } }
        public static string UriK4KGetNotice { get { return Setting("UriK4KGetNotice"); } }
        public static string UriNAGetNotice { get { return Setting("UriNAGetNotice"); } }
        public static string FireBaseFcmPush { get { return Setting("FireBaseFcmPush"); } }

        /// <summary>
        /// The partner-app token in force: the setting until a new token is created, then that token.
        /// </summary>
        public static string BeltedorSecurityKey { get { return _beltedorSecurityKey; } }

        public static void OverwriteBeltedorSecurityKey(string value)
        {
            // Changes only the in-memory value; the configuration keeps the old setting, which is
            // read again after a restart.
            _beltedorSecurityKey = value;
        }

        private static string Setting(string key)
        {
            // The AppSettings indexer returns null for an absent key rather than throwing.
            return ConfigurationManager.AppSettings[key];
        }
    }
}
