/*
 * Reports the outcome of a call: the constructor sets StatusCode to "200", and each helper
 * replaces StatusCode and Message together through SetStatus. The code is the StatusCodeEnum
 * member's number written as text. Several helpers share one code and differ only in message;
 * DuplicateUsername, DuplicateEmail and DuplicateCar all give "409". SystemError also keeps the
 * full exception text in SystemErrorMessage, which no other helper touches.
 */
using System;

namespace BelteDor.DataAccess
{
    /// <summary>
    /// The answer of every public call: a status code as text ("200" when all went well), a message
    /// and the result itself.
    /// </summary>
    public class BaseResult<T>
    {
        /// <summary>
        /// Only a member's numeric value is ever stored, so callers compare StatusCode with text
        /// such as "404", not with a member name.
        /// </summary>
        public enum StatusCodeEnum
        {
            Success = 200,
            DataNotFound = 404,
            AttributeValueIncorrect = 405,
            TokenTimeOut = 408,
            DuplicateData = 409,
            SystemError = 500,
            ThirdPartyError = 502
        }

        /// <summary>
        /// A new result counts as success until a helper is called, and Message stays null until
        /// then.
        /// </summary>
        public BaseResult()
        {
            StatusCode = Code(StatusCodeEnum.Success);
        }

        public string StatusCode { get; set; }
        public string Message { get; set; }
        public string SystemErrorMessage { get; set; }
        public T Result { get; set; }

        public void DataNotFound(string message)
        {
            // A null or empty message falls back to the fixed text "Data not found".
            SetStatus(StatusCodeEnum.DataNotFound, string.IsNullOrEmpty(message) ? "Data not found" : message);
        }

        public void EmailNotFound()
        {
            SetStatus(StatusCodeEnum.DataNotFound, "Email not found");
        }

        public void EmailSigninFacebook()
        {
            SetStatus(StatusCodeEnum.AttributeValueIncorrect, "This email signs in with Facebook and has no password");
        }

        public void CurrentPasswordInvalid()
        {
            SetStatus(StatusCodeEnum.AttributeValueIncorrect, "Current password is invalid");
        }

        public void DuplicateData()
        {
            SetStatus(StatusCodeEnum.DuplicateData, "Duplicate data");
        }

        public void DuplicateUsername()
        {
            SetStatus(StatusCodeEnum.DuplicateData, "Duplicate username");
        }

        public void DuplicateEmail()
        {
            SetStatus(StatusCodeEnum.DuplicateData, "Duplicate email");
        }

        public void DuplicateCar()
        {
            SetStatus(StatusCodeEnum.DuplicateData, "Duplicate car");
        }

        public void TokenTimeOut()
        {
            SetStatus(StatusCodeEnum.TokenTimeOut, "Token is expired or already used");
        }

        public void K4KTokenTimeOut()
        {
            SetStatus(StatusCodeEnum.TokenTimeOut, "Knock for knock token is expired");
        }

        public void ThirdPartyError()
        {
            SetStatus(StatusCodeEnum.ThirdPartyError, "Third party service error");
        }

        public void ThirdPartyErrorNoClaimNo()
        {
            SetStatus(StatusCodeEnum.ThirdPartyError, "Third party service returned no claim number");
        }

        public void SystemError(Exception ex)
        {
            SetStatus(StatusCodeEnum.SystemError, ex.Message);
            // Message gets only ex.Message, while this field gets ex.ToString(), which adds the
            // exception type, inner exceptions and stack trace.
            SystemErrorMessage = ex.ToString();
        }

        /// <summary>
        /// A later helper call overwrites both fields set by an earlier one; SystemErrorMessage is
        /// left as it was.
        /// </summary>
        private void SetStatus(StatusCodeEnum code, string message)
        {
            StatusCode = Code(code);
            Message = message;
        }

        private static string Code(StatusCodeEnum code)
        {
            // Casting first yields the number, not the name: TokenTimeOut becomes 408 and then
            // "408".
            return ((int)code).ToString();
        }
    }
}
