namespace supaddsupplier_.Tests
{
    using System.IO;
    using System.Web;
    using System.Web.SessionState;
    using Ramco.VW.RT.State;
    using Ramco.VW.RT.Web.Msgs;
    using Xunit;

    public class MessageTests
    {
        [Fact]
        public void AnErrorIsReportedToTheSessionsMessages()
        {
            var sessionManager = new SessionManager();
            var context = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(TextWriter.Null));
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("test", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            context.Session["SessionManager"] = sessionManager;
            HttpContext.Current = context;
            var screen = new supaddsuppliermain();
            screen.FillMessageObject("supaddsuppliermain : PreProcess1()", "ILBO0011", "failed");
            HttpContext.Current = null;
            screen.FillMessageObject("supaddsuppliermain : PreProcess2()", "ILBO0012", "not reported");

            var message = Assert.Single(((Message)sessionManager.GetMessageObject()).Messages);
            Assert.Equal(new[] { "ILBO0011", "failed", "supaddsuppliermain : PreProcess1()", "", "5" }, message);
        }
    }
}
