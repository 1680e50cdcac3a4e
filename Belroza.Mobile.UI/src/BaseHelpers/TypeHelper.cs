using System;
using System.Linq;
using Xamarin.Forms;

namespace Belroza.Mobile.UI.BaseHelpers
{
    public static class TypeHelper
    {
        /// <summary>
        /// The page class of this app named typeName; "AccountStatementDollar" is the dollar
        /// statement, AccountStatement built with pesos = false. An unknown name gives null.
        /// </summary>
        public static Type GetType(string typeName)
        {
            if (typeName == "AccountStatementDollar") typeName = "AccountStatement";
            return typeof(TypeHelper).Assembly.GetTypes()
                .FirstOrDefault(t => t.Name == typeName && typeof(Page).IsAssignableFrom(t));
        }

        /// <summary>
        /// A new page of the class named typeName: "AccountStatementDollar" is the only page built
        /// with a constructor argument, false; every other type needs a parameterless constructor.
        /// </summary>
        public static Page CreatePage(string typeName) => typeName == "AccountStatementDollar"
            ? (Page)Activator.CreateInstance(GetType(typeName), new object[] { false })
            : (Page)Activator.CreateInstance(GetType(typeName));
    }
}
