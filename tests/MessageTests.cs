/*
 * Checks how errors reach the session's message object. One test calls FillMessageObject with and
 * without a current HTTP context. The other runs Program.Main on an input that makes
 * UpdateScreenData fail, then reads the printed output to check that the error hook ran, that the
 * request went on to ResetControls_End, and that one message was recorded.
 */
namespace supaddsupplier_.Tests
{
    using System;
    using System.IO;
    using System.Web;
    using Ramco.VW.RT.State;
    using Ramco.VW.RT.Web.Msgs;
    using supaddsupplier_.Example;
    using Xunit;

    public class MessageTests
    {
        [Fact]
        public void AnErrorIsReportedToTheSessionsMessages()
        {
            var sessionManager = new SessionManager();
            // FillMessageObject finds the message object through HttpContext.Current, which is how
            // the message lands in this session manager.
            HttpContext.Current = Program.Request(sessionManager);
            var screen = new supaddsuppliermain();
            screen.FillMessageObject("supaddsuppliermain : PreProcess1()", "ILBO0011", "failed");
            // With no current context, the second call must report nothing and throw nothing, so
            // only one message is expected.
            HttpContext.Current = null;
            screen.FillMessageObject("supaddsuppliermain : PreProcess2()", "ILBO0012", "not reported");

            var message = Assert.Single(((Message)sessionManager.GetMessageObject()).Messages);
            // The fields are, in order, the number, the text, the method, an empty detail and
            // severity "5".
            Assert.Equal(new[] { "ILBO0011", "failed", "supaddsuppliermain : PreProcess1()", "", "5" }, message);
        }

        [Fact]
        public void AFailedStepGoesToItsErrorHookIsReportedAndTheRequestGoesOn()
        {
            // The console output is captured to be read back; finally restores it and clears the
            // static HttpContext.Current so later tests do not see it.
            TextWriter standardOutput = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                Assert.Equal(0, Program.Main(new[] { "btnSave", "click", "<supplier>" }));
            }
            finally
            {
                Console.SetOut(standardOutput);
                HttpContext.Current = null;
            }

            string text = output.ToString();
            Assert.Contains("UpdateScreenData_ErrHdlr(\"\", null, {}, XmlException: ", text);
            Assert.Contains("ResetControls_End({})", text);
            // The output after "messages:" is one heading line followed by one pipe-separated line
            // per message.
            string[] messages = text.Substring(text.IndexOf("messages:")).Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(2, messages.Length);
            Assert.StartsWith("  ILBO0010 | ", messages[1]);
            Assert.EndsWith(" | supaddsuppliermain : UpdateScreenData() |  | 5", messages[1]);
        }
    }
}
