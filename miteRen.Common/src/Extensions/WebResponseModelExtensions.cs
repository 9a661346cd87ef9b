/*
 * Turns a mail-sending result into a web response model. Error keeps the message and puts the
 * message id in Data, and OK and InQueue both count as success with the message id as Data.
 * NeedAuth produces a Custom status whose Data carries that status and the provider.
 */
using miteRen.Common.Enumerations;
using miteRen.Common.Enumerations.Email;
using miteRen.Common.Models;
using System;
using System.Text.Json;

namespace miteRen.Common.Extensions
{
    public static class WebResponseModelExtensions
    {
        public static WebResponseModel GetWebResponseModel(this Models.Email.MailResult res)
        {
            // A null result gives an error response with a fixed message instead of an exception.
            if (res == null)
                return WebResponseModel.ResponseError("MailResult unknown error", "");
            else
                switch (res.Status)
                {
                    case MailResultStatus.Error:
                        WebResponseModel model = WebResponseModel.ResponseError(res.Message, "");
                        model.Data = res.MessageId;
                        return model;
                    case MailResultStatus.OK:
                    case MailResultStatus.InQueue:
                        WebResponseModel model2 = WebResponseModel.ResponseOk(res.Message);
                        model2.Data = res.MessageId;
                        return model2;
                    case MailResultStatus.NeedAuth:
                        return new WebResponseModel
                        {
                            Status = WebResponseStatus.Custom,
                            Message = res.Message,
                            Data = new { Status = MailResultStatus.NeedAuth, res.Provider }
                        };
                    // Any status value not handled above throws InvalidOperationException.
                    default:
                        throw new System.InvalidOperationException("Unknown MailResultStatus.");
                }
        }
    }
}
