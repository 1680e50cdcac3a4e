using System.Collections.Generic;

namespace Belroza.Mobile.Services.Security
{
    /// <summary>
    /// Passwords remembered on the device, one record per user name.
    /// </summary>
    public class PasswordModel
    {
        public List<PasswordRecord> PasswordRecords { get; set; } = new List<PasswordRecord>();
    }

    public class PasswordRecord
    {
        public string Number { get; set; }
        public string Password { get; set; }
    }
}
