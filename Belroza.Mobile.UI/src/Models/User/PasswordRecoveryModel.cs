/*
 * Typed response for the recovery POST, adding a string Result.
 */
using Newtonsoft.Json;

namespace Belroza.Mobile.UI.Models.User
{
    public class PasswordRecoveryModel : BaseModel
    {
        public string Result { get; set; }
    }
}
