/*
 * Maps email authentication types to their mechanism names and builds a selectable id/name list
 * from every enum value.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using miteRen.Common.Enumerations.Email;
using miteRen.Common.Models;

namespace miteRen.Common.Extensions
{
    public static class EmailAuthTypeExtensions
    {
        /// <summary>
        /// Values without a case fall back to "Auto". The others map to SASL mechanism names such
        /// as "CRAM-MD5".
        /// </summary>
        public static string AlgorithmName(this EmailAuthType eat)
        {
            return eat switch
            {
                EmailAuthType.Auto => "Auto",
                EmailAuthType.Plain => "PLAIN",
                EmailAuthType.Login => "LOGIN",
                EmailAuthType.NTLM => "NTLM",
                EmailAuthType.ScramSHA256 => "SCRAM-SHA-256",
                EmailAuthType.ScramSHA1 => "SCRAM-SHA-1",
                EmailAuthType.DigestMD5 => "DIGEST-MD5",
                EmailAuthType.CramMD5 => "CRAM-MD5",
                EmailAuthType.XOAuth2 => "XOAUTH2",
                _ => "Auto",
            };
        }

        /// <summary>
        /// Each entry pairs the enum's integer value with its AlgorithmName, in the order
        /// Enum.GetValues returns them (sorted by underlying value), so a new enum member appears
        /// here without further changes.
        /// </summary>
        public static List<IdTextModel> GetList()
        {
            var authTypes = Enum.GetValues(typeof(EmailAuthType)).Cast<EmailAuthType>().ToArray();
            var authTypeList = new List<IdTextModel>();

            for (var i = 0; i < authTypes.Length; i++)
            {
                authTypeList.Add(new IdTextModel((int)authTypes[i], authTypes[i].AlgorithmName()));
            }

            return authTypeList;
        }
    }
}
