/*
 * Shared response envelope for HTTP query models, holding a success flag, an error, the request
 * time and the stock account number. A small record also pairs a navigation name with a page
 * instance.
 */
using Belroza.Mobile.UI.Test;
using Belroza.Model.General;
using Newtonsoft.Json;
using System;

namespace Belroza.Mobile.UI.Models
{
    public class BaseModel : IHttpRequestBase
    {
        public bool Success { get; set; }
        public LogError Error { get; set; }
        public DateTime? RequestDateTime { get; set; }
        public int StockAccountNumber { get; set; }
    }

    public class PageHistory
    {
        public string Name { get; set; }
        public Xamarin.Forms.Page Page { get; set; }

        public PageHistory(string name, Xamarin.Forms.Page page)
        {
            this.Name = name;
            this.Page = page;
        }
    }
}
