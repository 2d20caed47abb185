/*
 * Holds an access key ID and a private secret key, and signs a prepared string to sign with
 * HMAC-SHA1. The HMAC key is the UTF-8 bytes of the secret, and the hash is returned as Base64.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using JalraRix.Amazon.Implementation;

namespace JalraRix.Amazon.Authorization
{
    public class tBasicCredentials : iCredentials
    {
        public tBasicCredentials(string accessKeyId, string secretAccessKey)
        {
            AccessKeyID = accessKeyId;
            SecretAccessKey = secretAccessKey;
        }

        public string AccessKeyID { get; private set; }
        /// <summary>
        /// The secret has no public accessor; only fSign reads it.
        /// </summary>
        string SecretAccessKey { get; set; }

        public string fSign(sStringToSign sts)
        {
            HMACSHA1 signer = new HMACSHA1(Encoding.UTF8.GetBytes(SecretAccessKey));
            return Convert.ToBase64String(signer.ComputeHash(sts.UTF8));
        }
    }
}
