/*
 * Contact response model that adds no fields beyond the shared BaseModel envelope.
 */
namespace Belroza.Mobile.UI.Models.User
{
    public class ContactModel : BaseModel
    {
    }
}
