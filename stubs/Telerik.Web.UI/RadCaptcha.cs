// Small replacement for Telerik's RadCaptcha: shows a random code as text beside an input box
// and keeps the code in the session; IsValid is true only when the posted answer equals it.
namespace Telerik.Web.UI {
    using System.Security.Cryptography;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    public class RadCaptcha : WebControl {
        private const string Letters = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";

        private string SessionKey { get { return "RadCaptcha:" + UniqueID; } }

        public bool IsValid
        {
            get
            {
                string shown = Page.Session[SessionKey] as string;
                return shown != null && shown == Page.Request.Form[UniqueID];
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            byte[] random = new byte[5];
            using (RandomNumberGenerator generator = RandomNumberGenerator.Create())
            {
                generator.GetBytes(random);
            }
            char[] code = new char[random.Length];
            for (int i = 0; i < random.Length; i++)
            {
                code[i] = Letters[random[i] % Letters.Length];
            }
            Page.Session[SessionKey] = new string(code);
            writer.Write("<span id=\"{0}_code\">{1}</span> <input type=\"text\" id=\"{0}\" name=\"{2}\" autocomplete=\"off\" />", ClientID, new string(code), UniqueID);
        }
    }
}
