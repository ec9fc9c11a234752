using System.Security.Cryptography.X509Certificates;
using UnityEngine.Networking;
using Certificate = System.Security.Cryptography.X509Certificates.X509Certificate2;
using System;

class AcceptAllCertificatesSignedWithASpecificPublicKey : CertificateHandler
{
    private static string PUB_KEY = "MIIFNDCCBBygAwIBAgISBOD8IblLNo7S+hAfiYdYBptJMA0GCSqGSIb3DQEBCwUAMDIxCzAJBgNVBAYTAlVTMRYwFAYDVQQKEw1MZXQncyBFbmNyeXB0MQswCQYDVQQDEwJSMzAeFw0yMTA4MTYyMDU1MjJaFw0yMTExMTQyMDU1MjBaMCExHzAdBgNVBAMTFnNlcnZlci5tYWxpY2lvdXNhZi5jb20wggEiMA0GCSqGSIb3DQEBAQUAA4IBDwAwggEKAoIBAQCt5FJTmWAMIFpindeKKXIop84Td2B5BRbi26xKXbWeVYgYylEk0gRAFUCOSMNgrrysik/NX7gTgg85C5zI13oqwVQQ+ODqoDbFDBvPMTmi86UKJqkPrsLcWW7Z3hQ2O8Q0NFLiqB3mNV9v3TyTAAu3xwAe9vYAjefcENOjPPD/4j5ZmlPWDeVJezbezz9SWPoH5mOAmUN/FGb5GYPrVPmMpDW4ATtiKmGkW0Vc5sofGNT13yKa14GsLW+k1h1OkcaTz1qmQaUClkbWl69Rh6zbcqSqVwS/0ONCU5T5kQVNC6FEJtQ7vZRxe6ti9NSSzt07b9U2ZUuRzJHFDRlxWEQPAgMBAAGjggJTMIICTzAOBgNVHQ8BAf8EBAMCBaAwHQYDVR0lBBYwFAYIKwYBBQUHAwEGCCsGAQUFBwMCMAwGA1UdEwEB/wQCMAAwHQYDVR0OBBYEFCYZekr2ZlB3bVdcWsyDnYPWjw3bMB8GA1UdIwQYMBaAFBQusxe3WFbLrlAJQOYfr52LFMLGMFUGCCsGAQUFBwEBBEkwRzAhBggrBgEFBQcwAYYVaHR0cDovL3IzLm8ubGVuY3Iub3JnMCIGCCsGAQUFBzAChhZodHRwOi8vcjMuaS5sZW5jci5vcmcvMCEGA1UdEQQaMBiCFnNlcnZlci5tYWxpY2lvdXNhZi5jb20wTAYDVR0gBEUwQzAIBgZngQwBAgEwNwYLKwYBBAGC3xMBAQEwKDAmBggrBgEFBQcCARYaaHR0cDovL2Nwcy5sZXRzZW5jcnlwdC5vcmcwggEGBgorBgEEAdZ5AgQCBIH3BIH0APIAdwBc3EOS/uarRUSxXprUVuYQN/vV+kfcoXOUsl7m9scOygAAAXtQ9khCAAAEAwBIMEYCIQDhrC+sXm9Bvcby8jLNpEk6BFG5u9lT1zJEdr+dMEeOEgIhAPjkiWzUZCV86e5UoEKpyPpqNBtsUFhaGouoNVVYH1xgAHcAfT7y+I//iFVoJMLAyp5SiXkrxQ54CX8uapdomX4i8NcAAAF7UPZIxQAABAMASDBGAiEApoAxDJCYLp6aDqr/Dy+6RIvkjMhdrIT/oVMWezJ1+twCIQD/OiMYXNO1xXz/1QKH5wWOlN4C5F362CZUlYoCUJmVGDANBgkqhkiG9w0BAQsFAAOCAQEAKpECK6ZECK1bCE4cBRM9O91XZoUT6H/J+SaD7TVrpH9ZIehrliRipLzL0Ns7CSl67pw4Rk2qckf0XS5cwgQQjsktTG6JXyA7gKwZK2BywsJoLGWCjaBVwXnCHXO67RvJzmTua3aBlvhF559J5urjdHNrGaIQshfoLq/tYz4FCh2SVIn2I8dQJN2AclftdjlUVpOf1f8+wqaPKWvXoNvqz3ZC1m6+s3aonEyAZC5UXMlrzyvyUCclWCquEGwGP5uBn/cQlMPRvBo3KZohPBkQx76FEBHIKi/4GyzecutHfoySg7wez22oEB4y4uoq2a2llSdL73B3agFOACR1fT263Q==";

    protected override bool ValidateCertificate(byte[] certificateData)
    {
        // After the server sends the client a certificate, the client can do whatever check it wants to see if it wants to continue connecting.
        // At this point, we decided to compare the certificate to the public key we shipped the client with it. If the public key matches
        // we say it's a valid certificate.

        Certificate certificateFromServer = new Certificate(certificateData);

        // The certificate shipped with the client is stored in its base64 form.
        Certificate certificateFromClient = new Certificate(Convert.FromBase64String(PUB_KEY));

        if (certificateFromServer.Thumbprint.Equals(certificateFromClient.Thumbprint))
            return true;

        return false;
    }
}
