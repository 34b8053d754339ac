/*
 * Calls the screen methods directly through IILBO and IContext rather than through the callout
 * hooks, and checks the answers that let the runtime go on: true from the PreProcess steps and
 * PerformTask, "" for strings and URLs, null for controls and variables, and 1 for instance
 * counts.
 */
namespace supaddsupplier_.Tests
{
    using System.Xml;
    using Ramco.VW.RT.Web.Core;
    using Xunit;

    public class ScreenTests
    {
        [Fact]
        public void TheScreenCallsLetTheRuntimeGoOn()
        {
            IILBO ilbo = new supaddsuppliermain();
            XmlNode node = new XmlDocument().CreateElement("supplier");
            string url;

            Assert.True(ilbo.PreProcess1());
            Assert.True(ilbo.PreProcess2());
            Assert.True(ilbo.PreProcess3());
            ilbo.GetScreenData("", node);
            // PerformTask answers true and sets the out URL to "".
            Assert.True(ilbo.PerformTask("btnSave", "click", "", out url));
            Assert.Equal("", url);
            Assert.Null(ilbo.GetControl("btnSave"));
            Assert.Null(ilbo.GetVariable("btnSave"));
            ilbo.SetDataItem("lnkSupplier", "supplier_code", 1, "S001");
            // A value set just before is not read back; GetDataItem still answers "".
            Assert.Equal("", ilbo.GetDataItem("lnkSupplier", "supplier_code", 1));
            Assert.Equal(1, ilbo.GetDataItemInstances("lnkSupplier", "supplier_code"));
            ilbo.UpdateScreenData("", node);
            ilbo.GetTaskData("", "click", node);
            Assert.Equal("", ilbo.GetDisplayURL(""));
            ilbo.ResetControls();
        }

        [Fact]
        public void AContextValueThatIsSetIsAnsweredAsTrue()
        {
            IContext context = new supaddsuppliermain();
            context.SetContextValue("sControlID", "btnSave");
            // The answer is true, not the value "btnSave" that was set.
            Assert.Equal(true, context.GetContextValue("sControlID"));
        }
    }
}
