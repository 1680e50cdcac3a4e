/*
 * Stock account entry with a name, a number and the Opera and OperaContado trade flags; it is not
 * a BaseModel.
 */
namespace Belroza.Mobile.UI.Models.User
{
    public class StockAccountChangeModel
    {
        public string Name { get; set; }
        public int Number { get; set; }
        //Posibilidades de trade
        public bool Opera { get; set; }
        public bool OperaContado { get; set; }
    }
}
