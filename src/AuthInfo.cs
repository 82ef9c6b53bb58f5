/*
 * Carries login data as strings: host name, user ID, password and OCR types.
 */
using System;

namespace WindowsFormsApplication3
{
    public class AuthInfo
    {
        public String HostName { get; set; }

        public String UserID { get; set; }

        public String Password { get; set; }

        public String OcrTypes { get; set; }
    }
}
