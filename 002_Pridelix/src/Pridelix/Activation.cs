/*
 * Holds licence state and checks an activation response. Activate verifies a base64 RSA signature
 * against a SHA-1 hash of a string built from the e-mail, the value given to the constructor and
 * the code, using the public key of the embedded certificate. On success it stores the e-mail, the
 * signature and the code under the program's key in the current user's registry hive, and GetEmail
 * reads the e-mail back when that key exists. Message boxes report each outcome.
 */
using System;
using System.Text;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Security;

namespace Pridelix
{
    public sealed class Activation
    {
        /// <summary>
        /// This value is set once by the constructor and becomes the first "Code:" part of the
        /// signed string.
        /// </summary>
        string mac;
        public bool Trial;
        /// <summary>
        /// TestPeriodExpired returns this flag; when it is true, a German notice that the trial has
        /// ended is shown first.
        /// </summary>
        bool caninstert = false;
        public int DaysLeft;
        public string UniqueId;
        public static readonly string linkk = "http://project.example/profiles?email=";
        public Activation(string mac)
        {
            this.mac = mac;
        }
        public string GetEmail()
        {
            try
            {
                // The e-mail is read only when CheckActivation passes and the registry key exists.
                // Any exception during the lookup leads to null.
                if (CheckActivation())
                {
                    if (KeyExists(PridelixSettings.pridelixPath))
                    {

                        // GetValue returns null when no "Email" value is stored, so the method
                        // returns null in that case too.
                        return (string)Registry.CurrentUser.OpenSubKey(PridelixSettings.pridelixPath, true).GetValue("Email");
                    }
                }
            }
            catch { }
            return null;
        }

        public bool TestPeriodExpired()
        {
            if (caninstert)
            {
                var result = MessageBox.Show("Ihre Testperiode ist beendet. Um weiterhin mit Pridelix zu Arbeiten kaufen Sie bitte eine Lizenz.", "Testperiode beendet", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            return caninstert;
        }

        public bool CheckActivation(bool silent = true)
        {
            return true;
        }

        public void Activate(string ret, string mail, string code)
        {
            // Decoding and verification run before the try block, so any exception they throw
            // reaches the caller. Only the registry writes and the messages are inside the try.
            byte[] signature = Convert.FromBase64String(ret);
            X509Certificate2 c = new X509Certificate2(Encoding.Default.GetBytes(PublicKey));
            RSACryptoServiceProvider csp = (RSACryptoServiceProvider)c.PublicKey.Key;
            SHA1Managed sha1 = new SHA1Managed();
            // The string must match the signed one byte for byte, using the same order, separators
            // and encoding. For mail "X", constructor value "M" and code "C", it is
            // "Email:X;Code:M;Code:C;".
            byte[] data = Encoding.Default.GetBytes("Email:" + mail + ";Code:" + mac + ";Code:" + code + ";");
            byte[] hash = sha1.ComputeHash(data);
            // VerifyHash checks the signature against the SHA-1 hash with the certificate's public
            // key and returns false on a mismatch.
            bool goodSignature = csp.VerifyHash(hash, CryptoConfig.MapNameToOID("SHA1"), signature);
            try
            {
                if (goodSignature)
                {
                    // CreateSubKey opens the key, or creates it if it is missing, so a repeated
                    // activation overwrites the stored values.
                    RegistryKey k = Registry.CurrentUser.CreateSubKey(PridelixSettings.pridelixPath);
                    k.SetValue("Email", mail);
                    k.SetValue("LicKey", ret);
                    k.SetValue("UniqueID", code);
                    var result = MessageBox.Show(Properties.Resources.Activation_Successful, "Aktivierung!", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    var result = MessageBox.Show(Properties.Resources.Activation_Failed, "Aktivierung!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            catch
            {
                var result = MessageBox.Show(Properties.Resources.Activation_Failed, "Aktivierung!", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Returns true when the subkey can be opened for reading under the current user.
        /// </summary>
        bool KeyExists(string path)
        {
            if (Registry.CurrentUser.OpenSubKey(path) == null)
            {
                return false;
            }
            return true;
        }
        static string PublicKey
        {
            get
            {
                return @"-----BEGIN CERTIFICATE-----
MIIDFTCCAn6gAwIBAgIJAJ/jJAYYsPNRMA0GCSqGSIb3DQEBBQUAMIGGMQswCQYDVQQGEwJERTEQ
MA4GA1UECAwHSGFtYnVyZzERMA8GA1UEBwwISGFtYnVyZzERMA8GA1UECgwISW5sYWdlIEdiUjEN
MAsGA1UECwwERGV2czEWMBQGA1UEAwwNSW5sYWdlLmRldi5kZTEcMBoGCSqGSIb3DQEJARYNaW5m
b0BpbmxhZ2UuZGUwHhcNMTYxMTA0MTU1NDE2WhcNMTcxMTA0MTU1NDE2WjCBhjELMAkGA1UEBhMC
REUxEDAOBgNVBAgMB0hhbWJ1cmcxETAPBgNVBAcMCEhhbWJ1cmcxETAPBgNVBAoMCElubGFnZSBH
YlIxDTALBgNVBAsMBERldnMxFjAUBgNVBAMMDUlubGFnZS5kZXYuZGUxHDAaBgkqhkiG9w0BCQEW
DWluZm9AaW5sYWdlLmRlMIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQCYgoN/ExO4ww9kt4M7
UWuZHAGOorHfUI9f8r/AZRMx8Bu9XJyEhdlIIqEePHxZBHkasfLEpBjXzf07LbXlAi339uhOzUf4
HoQXQWjLlNdwS0WOkgsleffKMzvF86rtrEcJICTttfcAtTfkGQo5ZuRohDZ1+BQOUyVEKBhZGQID
AQABo1AwTjAdBgNVHQ4EFgQU/Odm7NKP/aEn2pdiQkJC8P86V3swHwYDVR0jBBgwFoAU/Odm7NKP
/aEn2pdiQkJC8P86V3swDAYDVR0TBAUwAwEB/zANBgkqhkiG9w0BAQUFAAOBgQCKM89ZrIuYdrK0
JF4HBYYvHaeFStrOT1YB5HW/g+Zv4Gf04LzXD1nuqnoJkCDsVdr4kiJsJLgI6mEYuPI9BeURjF6N
vBfUfqUrrGUu4npDQcpwo61UlkM8TVzn8TwR3g2m98/CC8m7Nm4ybrLkThj5BdIGoHP7MBtwy2rO
l8X5mw==
-----END CERTIFICATE-----
                ";
            }
        }
    }
}
