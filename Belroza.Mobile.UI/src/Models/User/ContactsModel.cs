/*
 * Maps the contacts JSON response: ContactsModel.Result holds a Contacts object, whose list reads
 * the "Contactos" array. Each Contact reads Spanish-keyed fields. Contacts starts with an empty
 * list, so a payload without "Contactos" still yields an empty list rather than null.
 */
using Xamarin.Forms;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Belroza.Mobile.UI.Models.User
{
    public class ContactsModel : BaseModel
    {

        [JsonProperty("Result")]
        public Contacts Result { get; set; }
    }

    public class Contacts
    {
        [JsonProperty("Contactos")]
        public List<Contact> ContactList { get; set; }

        public Contacts()  
        {
            ContactList = new List<Contact>();
        }
    }

    public class Contact
    {
        [JsonProperty("Nombre")]
        public string Name { get; set; }
        [JsonProperty("Telefono")]
        public string Telephone { get; set; }
        [JsonProperty("Mail")]
        public string Email { get; set; }
        [JsonProperty("Manager")]
        public int ManagerNumber { get; set; }
        [JsonProperty("OficialdeCuenta")]
        public int OficialCuenta { get; set; }

        /// <summary>
        /// Depends only on ManagerNumber: 0 gives "Oficial de Cuenta", and any other value,
        /// negatives included, gives "Manager". OficialCuenta is not consulted.
        /// </summary>
        public string Figure 
        {
            get 
            {
                if (ManagerNumber == 0) 
                {
                    return "Oficial de Cuenta";
                }
                else 
                {
                    return "Manager";
                }
            }
        }
    }
}
