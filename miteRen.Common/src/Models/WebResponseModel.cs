/*
 * The status, message and data envelope for web responses. The static factories build new
 * instances, and the instance overloads overwrite fields on an existing instance.
 */
using miteRen.Common.Enumerations;

namespace miteRen.Common.Models
{
    public  class WebResponseModel
    {
        public WebResponseStatus Status { get; set; }

        public string Message { get; set; } = string.Empty;

        public string FocusField { get; set; } = string.Empty;

        public object? Data { get; set; }

        public Dictionary<string, object> Params { get; set; } = [];

        public static WebResponseModel ResponseOk(string message)
        {
            return new WebResponseModel() { Status = WebResponseStatus.Ok, Message = message };
        }

        public static WebResponseModel ResponseError(string message, string focusField = "")
        {
            return new WebResponseModel() { Status = WebResponseStatus.Error, Message = message, FocusField = focusField };
        }

        /// <summary>
        /// FocusField and Params are left untouched, so a focus field from an earlier error stays
        /// set.
        /// </summary>
        public void ResponseOk(string message, object? data = null)
        {
            this.Status = WebResponseStatus.Ok;
            this.Message = message;
            this.Data = data;
        }

        /// <summary>
        /// Data is always replaced, so calling without data clears any earlier value.
        /// </summary>
        public void ResponseError(string message, string focusField = "", object? data = null)
        {
            this.Status = WebResponseStatus.Error;
            this.Message = message;
            this.FocusField = focusField;
            this.Data = data;
        }
    }
}
