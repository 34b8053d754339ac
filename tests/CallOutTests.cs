/*
 * Checks that the callout hooks of supaddsuppliermain let the runtime go on and hand back each
 * argument unchanged. Most hooks are reached through Hook, which uses reflection to pick the one
 * public method whose name and parameter types fit the arguments, invokes it on the shared screen,
 * and compares each argument slot before and after the call. The request and error hooks run in
 * runtime order for two kinds of form collection. The expected answers are true to go on, "" for
 * strings, 1L for instance counts and null for controls and context values. The asynchronous hooks
 * take ref arguments, so they are called directly through IIlboCallOut and each ref local is
 * checked afterwards.
 */
namespace supaddsupplier_.Tests
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Threading.Tasks;
    using System.Xml;
    using Plf.Ramco.WebCallout.Interface;
    using Ramco.VW.RT.State;
    using Ramco.VW.RT.Web.Core;
    using Ramco.VW.RT.Web.Msgs;
    using Xunit;

    /// <summary>The callout hooks let the runtime go on and override none of the values handed to them.</summary>
    public class CallOutTests
    {
        /// <summary>
        /// Every Hook call invokes its method on this screen; xUnit builds a new test class
        /// instance for each test, so these fields are not shared between tests.
        /// </summary>
        private readonly supaddsuppliermain screen = new supaddsuppliermain();
        /// <summary>
        /// An empty element that is never attached to its document, handed as the XML node to the
        /// screen-data and task-data hooks.
        /// </summary>
        private readonly XmlNode node = new XmlDocument().CreateElement("supplier");
        /// <summary>
        /// Handed as the last argument to each error hook; it is never thrown.
        /// </summary>
        private readonly Exception error = new InvalidOperationException("failed");
        private readonly VWRequestState state = new VWRequestState();
        private readonly ISessionManager sessionManager = new SessionManager();

        /// <summary>
        /// Yields two one-entry forms, a generic Dictionary and a Hashtable, so each form hook must
        /// accept both through the parameter matching in Takes.
        /// </summary>
        private static IEnumerable<ICollection> Forms()
        {
            yield return new Dictionary<string, object> { { "sControlID", "btnSave" } };
            yield return new Hashtable { { "sControlID", "btnSave" } };
        }

        [Fact]
        public void TheRequestHooksLetTheRuntimeGoOn()
        {
            // Fetched once, so every PerformTask hook receives the session's own message object.
            IMessage message = sessionManager.GetMessageObject();
            foreach (ICollection items in Forms())
            {
                // Hook returns object, so a boxed bool answer is compared with true through object
                // equality.
                Assert.Equal(true, Hook("Constructor_Start", items));
                Hook("AddViewInfo_Start", items);
                Hook("AddViewInfo_After_Context", items, sessionManager, screen);
                Hook("AddViewInfo_End", items, sessionManager, screen);
                Assert.Equal(true, Hook("Constructor_After_AddViewInfo", items));
                Hook("InitializeControls_Start", items);
                Hook("InitializeControls_End", items);
                Assert.Equal(true, Hook("Constructor_After_InitializeControls", items));
                Assert.Equal(true, Hook("Constructor_End", items));
                foreach (string hook in new[] { "PreProcess1_Start", "PreProcess1_End", "PreProcess2_Start", "PreProcess2_After_ExecuteService", "PreProcess2_End",
                    "PreProcess3_Start", "PreProcess3_After_ExecuteService", "PreProcess3_End" })
                {
                    Assert.Equal(true, Hook(hook, items));
                }
                // The screen-data hooks take an empty string, the node and the form, and their
                // answer is not checked.
                Hook("GetScreenData_Start", "", node, items);
                Hook("GetScreenData_End", "", node, items);
                Assert.Equal(true, Hook("PerformTask_Start", "btnSave", "click", "", "", items));
                // The two nulls fit any reference parameter in Takes; the last two PerformTask
                // hooks also take a trailing true.
                Assert.Equal(true, Hook("PerformTask_After_Context", "btnSave", "click", "", "", items, screen, sessionManager, message, null, null));
                Assert.Equal(true, Hook("PerformTask_Before_ExecuteService", "btnSave", "click", "", "", items, screen, sessionManager, message, null, null));
                Assert.Equal(true, Hook("PerformTask_After_ExecuteService", "btnSave", "click", "", "", items, screen, sessionManager, message, null, null, true));
                Assert.Equal(true, Hook("PerformTask_End", "btnSave", "click", "", "", items, screen, sessionManager, message, null, null, true));
                // The instance is passed as 1L because IsInstanceOfType in Takes needs an exact
                // type, and a boxed int is not an instance of long.
                Assert.Equal("", Hook("GetDataItem_Start", "lnkSupplier", "supplier_code", 1L, items));
                Assert.Equal("", Hook("GetDataItem_End", "lnkSupplier", "supplier_code", 1L, items));
                Hook("SetDataItem_Start", "lnkSupplier", "supplier_code", 1L, "S001", items);
                Hook("SetDataItem_End", "lnkSupplier", "supplier_code", 1L, "S001", items);
                // The answer must be a boxed long, since a boxed int 1 is not equal to 1L.
                Assert.Equal(1L, Hook("GetDataItemInstances_Start", "lnkSupplier", "supplier_code", items));
                Assert.Equal(1L, Hook("GetDataItemInstances_End", "lnkSupplier", "supplier_code", items));
                // Unlike GetVariable, the GetControl hooks take the form before the control id;
                // Takes matches arguments by position, so this order matters.
                Assert.Null(Hook("GetControl_Start", items, "btnSave"));
                Assert.Null(Hook("GetControl_End", items, "btnSave"));
                Assert.Null(Hook("GetVariable", "btnSave", items));
                Hook("SetContextValue_Start", "sControlID", "btnSave", items);
                Hook("SetContextValue_End", "sControlID", "btnSave", items);
                Assert.Null(Hook("GetContextValue_Start", "sControlID", items));
                Assert.Null(Hook("GetContextValue_End", "sControlID", items));
                Hook("UpdateScreenData_Start", "", node, items);
                Hook("UpdateScreenData_Inside_SelectCase_TabName", "", node, items);
                Hook("UpdateScreenData_End", "", node, items);
                Hook("ResetControls_Start", items);
                Hook("ResetControls_End", items);
                // Hook only compares argument slots, so this checks that no hook added or removed
                // entries from the form.
                Assert.Single(items);
            }
            // These hooks take no form, so they run once, outside the loop.
            Assert.Equal(true, Hook("ExecuteService_Start", "click"));
            Assert.Equal(true, Hook("ExecuteService_End", "click"));
            Hook("GetTaskData_Start", "", "click", node);
            Hook("GetTaskData_End", "", "click", node);
            Assert.Equal("", Hook("GetDisplayURL_Start", ""));
            Assert.Equal("", Hook("GetDisplayURL_End", ""));
        }

        [Fact]
        public void TheAsynchronousHooksLetTheRuntimeGoOn()
        {
            IIlboCallOut callout = screen;
            var form = new Dictionary<string, object> { { "sControlID", "btnSave" } };
            // A second variable lets Assert.Same detect a hook that replaced the ref form with
            // another collection.
            var items = form;
            IContext context = screen;
            ISessionManager manager = sessionManager;
            IMessage message = manager.GetMessageObject();
            IScreenObjectLauncher launcher = null;
            IDataBroker broker = null;
            bool result = true;
            // A completed Task serves as the IAsyncResult; asyncResult is a copy so that the ref
            // passed to EndExecuteService_End can be checked against ended.
            IAsyncResult ended = Task.FromResult(true);
            IAsyncResult asyncResult = ended;

            // The first argument of each Begin hook is passed as null; the calls follow the begin
            // and end order of an asynchronous request.
            Assert.True(callout.BeginPerformTask_Start(null, state, ref items));
            Assert.True(callout.BeginPerformTask_After_Context(null, state, ref items, ref context, ref manager, ref message, ref launcher, ref broker));
            Assert.True(callout.BeginPerformTask_Before_ExecuteService(null, state, ref items, ref context, ref manager, ref message, ref launcher, ref broker));
            Assert.True(callout.BeginExecuteService_Start(null, state));
            Assert.True(callout.EndExecuteService_End(ref asyncResult));
            Assert.True(callout.BeginPerformTask_After_ExecuteService(null, state, ref items, ref context, ref manager, ref message, ref launcher, ref broker, ref result));
            Assert.True(callout.BeginPerformTask_End(null, state, ref items));
            Assert.True(callout.EndPerformTask_Start(asyncResult));
            Assert.True(callout.EndPerformTask_After_Context(asyncResult, ref items, ref context, ref manager, ref message, ref launcher, ref broker));
            Assert.True(callout.EndPerformTask_After_ExecuteService(asyncResult, ref items, ref context, ref manager, ref message, ref launcher, ref broker, ref result));
            Assert.True(callout.EndPerformTask_End(asyncResult, ref items, ref context, ref manager, ref message, ref launcher, ref broker, ref result));

            // After all the calls, each ref local must still hold the object it started with.
            Assert.Same(form, items);
            Assert.Single(items);
            Assert.Same(screen, context);
            Assert.Same(sessionManager, manager);
            Assert.Same(sessionManager.GetMessageObject(), message);
            Assert.Null(launcher);
            Assert.Null(broker);
            Assert.True(result);
            Assert.Same(ended, asyncResult);
        }

        [Fact]
        public void TheErrorHooksHandBackTheSameAnswersAndThrowNothing()
        {
            foreach (ICollection items in Forms())
            {
                // Each error hook takes the arguments of its normal hook plus the shared
                // exception.
                Hook("AddViewInfo_ErrHdlr", items, sessionManager, screen, error);
                Hook("InitializeControls_ErrHdlr", items, error);
                Assert.Equal(true, Hook("PreProcess1_ErrHdlr", items, error));
                Assert.Equal(true, Hook("PreProcess2_ErrHdlr", items, error));
                Assert.Equal(true, Hook("PreProcess3_ErrHdlr", items, error));
                Hook("GetScreenData_ErrHdlr", "", node, items, error);
                Assert.Equal(true, Hook("PerformTask_ErrHdlr", "btnSave", "click", "", "", items, error));
                Assert.Equal("", Hook("GetDataItem_ErrHdlr", "lnkSupplier", "supplier_code", 1L, items, error));
                Hook("SetDataItem_ErrHdlr", "lnkSupplier", "supplier_code", 1L, "S001", items, error);
                Assert.Equal(1L, Hook("GetDataItemInstances_ErrHdlr", "lnkSupplier", "supplier_code", items, error));
                Assert.Null(Hook("GetControl_ErrHdlr", items, "btnSave", error));
                Hook("SetContextValue_ErrHdlr", "sControlID", "btnSave", items, error);
                Assert.Null(Hook("GetContextValue_ErrHdlr", "sControlID", items, error));
                Hook("UpdateScreenData_ErrHdlr", "", node, items, error);
                Hook("ResetControls_ErrHdlr", items, error);
                Assert.Single(items);
            }
            // Assert.Empty at the end checks that neither asynchronous error hook added entries to
            // this form.
            var asyncItems = new Dictionary<string, object>();
            IAsyncResult asyncResult = Task.FromResult(true);
            Assert.Equal(true, Hook("ExecuteService_ErrHdlr", "click", error));
            Hook("GetTaskData_ErrHdlr", "", "click", node, error);
            Assert.Equal("", Hook("GetDisplayURL_ErrHdlr", "", error));
            Assert.Equal(true, Hook("BeginPerformTask_ErrHdlr", null, state, asyncItems, error));
            Assert.Equal(true, Hook("BeginExecuteService_ErrHdlr", null, state, error));
            Assert.Equal(true, Hook("EndExecuteService_ErrHdlr", asyncResult, error));
            Assert.Equal(true, Hook("EndPerformTask_ErrHdlr", asyncResult, asyncItems, error));
            Assert.Empty(asyncItems);
        }

        /// <summary>Calls the hook of that name whose parameters take these arguments, and checks that it hands each one back unchanged.</summary>
        private object Hook(string name, params object[] args)
        {
            // Single throws when no public method or more than one matches, so a renamed hook or
            // an overload that is ambiguous for these arguments fails the test.
            MethodInfo hook = typeof(supaddsuppliermain).GetMethods().Single(m => m.Name == name && Takes(m.GetParameters(), args));
            // A shallow copy is taken before the call because Invoke writes ref parameter values
            // back into args; a hook that set a ref string to "x" would leave "x" in args and fail
            // the Equals check.
            var passed = (object[])args.Clone();
            object answer = hook.Invoke(screen, args);
            for (int i = 0; i < args.Length; i++)
            {
                Assert.True(Equals(passed[i], args[i]), name + " overrode its argument " + i);
            }
            return answer;
        }

        private static bool Takes(ParameterInfo[] parameters, object[] args)
        {
            // A null argument fits any parameter, a ref parameter is compared by its element type,
            // and IsInstanceOfType needs the argument's runtime type to be assignable to the
            // parameter type.
            return parameters.Length == args.Length && parameters.Select((p, i) => args[i] == null
                || (p.ParameterType.IsByRef ? p.ParameterType.GetElementType() : p.ParameterType).IsInstanceOfType(args[i])).All(ok => ok);
        }
    }
}
