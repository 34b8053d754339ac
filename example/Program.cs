// Does the Ramco VirtualWorks runtime's part, which can't be had here, for one request of the
// "add supplier" screen: it loads supaddsuppliermain as the runtime does, calls its IILBO and
// IContext members with the IIlboCallOut hooks around each step, and prints each call with its
// answer and its out and ref values. A step that fails goes to its _ErrHdlr hook and to
// FillMessageObject, and the request goes on; at the end the session's messages are printed.
namespace supaddsupplier_.Example
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Web;
    using System.Web.SessionState;
    using System.Xml;
    using Plf.Ramco.WebCallout.Interface;
    using Ramco.VW.RT.State;
    using Ramco.VW.RT.Web.Core;
    using Ramco.VW.RT.Web.Msgs;

    /// <summary>
    /// Holds one request's state in static fields that every step reads and writes. Main must call
    /// Construct first, because it fills screen, ilbo, callout, context, sessionManager, message
    /// and items; every later method dereferences them.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Sentinel for calls that return nothing. Show compares the answer with it by reference
        /// and then leaves out the " -&gt; answer" part. A real null answer still prints " -&gt;
        /// null".
        /// </summary>
        private static readonly object Void = new object();
        /// <summary>
        /// The one screen instance. Construct also stores it in ilbo, callout and context, so all
        /// four fields refer to the same object through different interfaces.
        /// </summary>
        private static supaddsuppliermain screen;
        private static IILBO ilbo;
        private static IIlboCallOut callout;
        private static IContext context;
        /// <summary>
        /// These handles are passed by ref to the AddViewInfo, PerformTask, BeginPerformTask and
        /// EndPerformTask hooks. A hook that assigns one of them replaces the field for every later
        /// step. launcher and broker are assigned nowhere else here, so they stay null unless a
        /// hook sets them.
        /// </summary>
        private static ISessionManager sessionManager;
        private static IMessage message;
        private static IScreenObjectLauncher launcher;
        private static IDataBroker broker;
        /// <summary>
        /// Context items passed by ref to most hooks. Because the field itself is passed by ref, a
        /// hook that replaces the dictionary changes what all later hooks receive.
        /// </summary>
        private static Dictionary<string, object> items;

        /// <summary>
        /// Builds a fresh array on each read, so a Show call after a hook prints the handles as
        /// that hook left them. Format flattens the nested array into the comma-separated list.
        /// </summary>
        private static object[] Handles
        {
            get { return new object[] { context, sessionManager, message, launcher, broker }; }
        }

        public static int Main(string[] args)
        {
            // Arguments must be three fixed ones plus whole triples. Six arguments give one
            // DataItem call. Four or five, or fewer than three, print the usage text and exit with
            // 2.
            if (args.Length < 3 || args.Length % 3 != 0)
            {
                Console.Error.WriteLine("usage: supaddsupplier.Example.exe <control id> <event name> <screen xml> [<link id> <data item> <value>]...");
                return 2;
            }
            // Must come before Construct, which reads the session manager back from
            // HttpContext.Current.Session.
            HttpContext.Current = Request(new SessionManager());
            Construct();
            Load();
            // Runs the task with empty event details, before any data item from the command line
            // is set.
            PerformTask(args[0], args[1], "");
            // Each triple after the first three is a link id, a data item name and a value, e.g.
            // arguments 3, 4 and 5 give DataItem(args[3], args[4], args[5]).
            for (int i = 3; i < args.Length; i += 3)
            {
                DataItem(args[i], args[i + 1], args[i + 2]);
            }
            Controls(args[0]);
            // Stores the control id under "sControlID"; ContextValue then reads the same name
            // back.
            ContextValue("sControlID", args[0]);
            // The event name doubles as the task name for GetTaskData.
            Screen(args[2], args[1]);

            Console.WriteLine("messages:");
            // The cast requires the session's message object to be a Message; each entry is a
            // string array printed joined with " | ".
            foreach (string[] entry in ((Message)sessionManager.GetMessageObject()).Messages)
            {
                Console.WriteLine("  " + string.Join(" | ", entry));
            }
            // Returns 0 even when steps failed, because Step catches their exceptions; failures
            // show only in the printed output.
            return 0;
        }

        /// <summary>A request whose ASP.NET session holds the session manager under "SessionManager".</summary>
        public static HttpContext Request(ISessionManager manager)
        {
            // Empty file name and query string; the response writes to TextWriter.Null, so
            // anything written to it is discarded.
            var request = new HttpContext(new HttpRequest("", "http://localhost/supaddsupplier", ""), new HttpResponse(TextWriter.Null));
            // Attaches an in-process session with id "supaddsupplier", a 20-minute timeout, marked
            // new, cookie mode, not read-only.
            SessionStateUtility.AddHttpSessionStateToContext(request, new HttpSessionStateContainer("supaddsupplier",
                new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            // The key must match the one Construct reads; otherwise Construct's cast gets null and
            // message's lookup throws.
            request.Session["SessionManager"] = manager;
            return request;
        }

        /// <summary>
        /// Calls the constructor hooks in the order the opening comment describes. Only AddViewInfo
        /// and InitializeControls are wrapped in Step, so an exception from a Constructor_* hook
        /// ends the program.
        /// </summary>
        private static void Construct()
        {
            // The three assignments compile only because supaddsuppliermain implements IILBO,
            // IIlboCallOut and IContext.
            screen = new supaddsuppliermain();
            ilbo = screen;
            callout = screen;
            context = screen;
            sessionManager = (ISessionManager)HttpContext.Current.Session["SessionManager"];
            // Fetched once here; later hooks receive this same reference unless one replaces it
            // through its ref parameter.
            message = sessionManager.GetMessageObject();
            items = new Dictionary<string, object>();

            // The hook's bool answer is printed, not acted on.
            Show(callout.Constructor_Start(ref items), "Constructor_Start", items);
            // The second argument is the error number that Step passes to FillMessageObject if any
            // of the three hooks throws.
            Step("AddViewInfo", "ILBO0003", () =>
            {
                callout.AddViewInfo_Start(ref items);
                Show(Void, "AddViewInfo_Start", items);
                callout.AddViewInfo_After_Context(ref items, ref sessionManager, ref context);
                Show(Void, "AddViewInfo_After_Context", items, sessionManager, context);
                callout.AddViewInfo_End(ref items, ref sessionManager, ref context);
                Show(Void, "AddViewInfo_End", items, sessionManager, context);
            }, ex =>
            {
                // The error hook gets the exception by ref, but Step reports its own copy. A hook
                // that swaps the exception changes only what this Show prints, not the message
                // text.
                callout.AddViewInfo_ErrHdlr(ref items, ref sessionManager, ref context, ref ex);
                Show(Void, "AddViewInfo_ErrHdlr", items, sessionManager, context, ex);
            });
            Show(callout.Constructor_After_AddViewInfo(ref items), "Constructor_After_AddViewInfo", items);
            Step("InitializeControls", "ILBO0001", () =>
            {
                callout.InitializeControls_Start(ref items);
                Show(Void, "InitializeControls_Start", items);
                callout.InitializeControls_End(ref items);
                Show(Void, "InitializeControls_End", items);
            }, ex =>
            {
                callout.InitializeControls_ErrHdlr(ref items, ref ex);
                Show(Void, "InitializeControls_ErrHdlr", items, ex);
            });
            Show(callout.Constructor_After_InitializeControls(ref items), "Constructor_After_InitializeControls", items);
            Show(callout.Constructor_End(ref items), "Constructor_End", items);
        }

        /// <summary>
        /// The PreProcess answers are only printed, so a false from PreProcess1 does not stop
        /// PreProcess2 or PreProcess3 from running.
        /// </summary>
        private static void Load()
        {
            Step("PreProcess1", "ILBO0011", () =>
            {
                Show(callout.PreProcess1_Start(ref items), "PreProcess1_Start", items);
                Show(ilbo.PreProcess1(), "IILBO.PreProcess1");
                Show(callout.PreProcess1_End(ref items), "PreProcess1_End", items);
            }, ex => Show(callout.PreProcess1_ErrHdlr(ref items, ref ex), "PreProcess1_ErrHdlr", items, ex));
            Step("PreProcess2", "ILBO0012", () =>
            {
                Show(callout.PreProcess2_Start(ref items), "PreProcess2_Start", items);
                Show(ilbo.PreProcess2(), "IILBO.PreProcess2");
                Show(callout.PreProcess2_After_ExecuteService(ref items), "PreProcess2_After_ExecuteService", items);
                Show(callout.PreProcess2_End(ref items), "PreProcess2_End", items);
            }, ex => Show(callout.PreProcess2_ErrHdlr(ref items, ref ex), "PreProcess2_ErrHdlr", items, ex));
            Step("PreProcess3", "ILBO0013", () =>
            {
                Show(callout.PreProcess3_Start(ref items), "PreProcess3_Start", items);
                Show(ilbo.PreProcess3(), "IILBO.PreProcess3");
                Show(callout.PreProcess3_After_ExecuteService(ref items), "PreProcess3_After_ExecuteService", items);
                Show(callout.PreProcess3_End(ref items), "PreProcess3_End", items);
            }, ex => Show(callout.PreProcess3_ErrHdlr(ref items, ref ex), "PreProcess3_ErrHdlr", items, ex));

            // Start values for GetScreenData. An XmlDocument is an XmlNode, so the screen gets an
            // empty node to fill. A hook that replaces tab or page through its ref parameter
            // changes what the later calls in the step see.
            string tab = "";
            XmlNode page = new XmlDocument();
            Step("GetScreenData", "ILBO0016", () =>
            {
                callout.GetScreenData_Start(ref tab, ref page, ref items);
                Show(Void, "GetScreenData_Start", tab, page, items);
                // Receives tab and page as the Start hook left them.
                ilbo.GetScreenData(tab, page);
                Show(Void, "IILBO.GetScreenData", tab, page);
                callout.GetScreenData_End(ref tab, ref page, ref items);
                Show(Void, "GetScreenData_End", tab, page, items);
            }, ex =>
            {
                callout.GetScreenData_ErrHdlr(ref tab, ref page, ref items, ref ex);
                Show(Void, "GetScreenData_ErrHdlr", tab, page, items, ex);
            });
        }

        /// <summary>
        /// Runs the task twice: synchronously through the PerformTask hooks and ExecuteService,
        /// then through the Begin/End hook chain on a Task. Each path calls ilbo.PerformTask, so
        /// the screen performs the task twice per request.
        /// </summary>
        private static void PerformTask(string controlId, string eventName, string details)
        {
            // Has no value until a hook assigns it as an out parameter; each Show reads it only
            // after that assignment.
            string url;
            // Shared by both paths. It is set by ExecuteService, may be changed by hooks through
            // ref, and is overwritten by the task's answer in EndExecuteService.
            bool result = false;
            Step("PerformTask", "ILBO0009", () =>
            {
                Show(callout.PerformTask_Start(controlId, eventName, details, out url, ref items), "PerformTask_Start", controlId, eventName, details, url, items);
                Show(callout.PerformTask_After_Context(controlId, eventName, details, out url, ref items, ref context, ref sessionManager, ref message, ref launcher, ref broker),
                    "PerformTask_After_Context", controlId, eventName, details, url, items, Handles);
                Show(callout.PerformTask_Before_ExecuteService(controlId, eventName, details, out url, ref items, ref context, ref sessionManager, ref message, ref launcher, ref broker),
                    "PerformTask_Before_ExecuteService", controlId, eventName, details, url, items, Handles);
                // The event name is passed as the service name. ExecuteService takes its arguments
                // as (service, controlId, details), not in PerformTask's order.
                result = ExecuteService(eventName, controlId, details);
                Show(callout.PerformTask_After_ExecuteService(controlId, eventName, details, out url, ref items, ref context, ref sessionManager, ref message, ref launcher, ref broker, ref result),
                    "PerformTask_After_ExecuteService", controlId, eventName, details, url, items, Handles, result);
                Show(callout.PerformTask_End(controlId, eventName, details, out url, ref items, ref context, ref sessionManager, ref message, ref launcher, ref broker, ref result),
                    "PerformTask_End", controlId, eventName, details, url, items, Handles, result);
            }, ex => Show(callout.PerformTask_ErrHdlr(controlId, eventName, details, out url, ref items, ref ex), "PerformTask_ErrHdlr", controlId, eventName, details, url, items, ex));

            // The callback stays null and is never invoked. The state object goes to the hooks and
            // becomes the task's AsyncState.
            AsyncCallback callback = null;
            var state = new VWRequestState();
            IAsyncResult asyncResult = null;
            Step("BeginPerformTask", "ILBO0009", () =>
            {
                Show(callout.BeginPerformTask_Start(callback, state, ref items), "BeginPerformTask_Start", callback, state, items);
                Show(callout.BeginPerformTask_After_Context(callback, state, ref items, ref context, ref sessionManager, ref message, ref launcher, ref broker),
                    "BeginPerformTask_After_Context", callback, state, items, Handles);
                Show(callout.BeginPerformTask_Before_ExecuteService(callback, state, ref items, ref context, ref sessionManager, ref message, ref launcher, ref broker),
                    "BeginPerformTask_Before_ExecuteService", callback, state, items, Handles);
                // A nested Step: its failures are handled here and do not reach
                // BeginPerformTask_ErrHdlr.
                Step("BeginExecuteService", "ILBO0019", () =>
                {
                    Show(callout.BeginExecuteService_Start(callback, state), "BeginExecuteService_Start", callback, state);
                    // Captured on this thread and set again inside the task, so the screen's
                    // PerformTask sees this request and its session on the pool thread.
                    HttpContext request = HttpContext.Current;
                    // A lambda returning bool makes StartNew return a Task<bool>, which is also an
                    // IAsyncResult. The cast in EndExecuteService relies on this.
                    asyncResult = Task.Factory.StartNew(s =>
                    {
                        HttpContext.Current = request;
                        string target;
                        bool done = ilbo.PerformTask(controlId, eventName, details, out target);
                        Show(done, "IILBO.PerformTask", controlId, eventName, details, target);
                        return done;
                    }, state);
                }, ex => Show(callout.BeginExecuteService_ErrHdlr(callback, state, ref ex), "BeginExecuteService_ErrHdlr", callback, state, ex));
                Step("EndExecuteService", "ILBO0019", () =>
                {
                    // Blocks until the task finishes and rethrows the task's own exception, not an
                    // AggregateException. If BeginExecuteService failed before assigning
                    // asyncResult, the cast gives null and GetResult throws a
                    // NullReferenceException, which goes to EndExecuteService_ErrHdlr.
                    result = ((Task<bool>)asyncResult).GetAwaiter().GetResult();
                    Show(callout.EndExecuteService_End(ref asyncResult), "EndExecuteService_End", asyncResult);
                }, ex => Show(callout.EndExecuteService_ErrHdlr(ref asyncResult, ref ex), "EndExecuteService_ErrHdlr", asyncResult, ex));
                Show(callout.BeginPerformTask_After_ExecuteService(callback, state, ref items, ref context, ref sessionManager, ref message, ref launcher, ref broker, ref result),
                    "BeginPerformTask_After_ExecuteService", callback, state, items, Handles, result);
                Show(callout.BeginPerformTask_End(callback, state, ref items), "BeginPerformTask_End", callback, state, items);
            }, ex => Show(callout.BeginPerformTask_ErrHdlr(callback, state, ref items, ref ex), "BeginPerformTask_ErrHdlr", callback, state, items, ex));
            // A separate step, so it runs even after BeginPerformTask failed, then with
            // asyncResult possibly still null.
            Step("EndPerformTask", "ILBO0009", () =>
            {
                Show(callout.EndPerformTask_Start(asyncResult), "EndPerformTask_Start", asyncResult);
                Show(callout.EndPerformTask_After_Context(asyncResult, ref items, ref context, ref sessionManager, ref message, ref launcher, ref broker),
                    "EndPerformTask_After_Context", asyncResult, items, Handles);
                Show(callout.EndPerformTask_After_ExecuteService(asyncResult, ref items, ref context, ref sessionManager, ref message, ref launcher, ref broker, ref result),
                    "EndPerformTask_After_ExecuteService", asyncResult, items, Handles, result);
                Show(callout.EndPerformTask_End(asyncResult, ref items, ref context, ref sessionManager, ref message, ref launcher, ref broker, ref result),
                    "EndPerformTask_End", asyncResult, items, Handles, result);
            }, ex => Show(callout.EndPerformTask_ErrHdlr(asyncResult, ref items, ref ex), "EndPerformTask_ErrHdlr", asyncResult, items, ex));
        }

        /// <summary>Runs the task's service, the screen's PerformTask, between the ExecuteService hooks.</summary>
        private static bool ExecuteService(string service, string controlId, string details)
        {
            // Stays false when the step fails, so the caller's result is false in that case.
            bool result = false;
            Step("ExecuteService", "ILBO0019", () =>
            {
                // The Start hook can rename the service through ref, and the renamed value is what
                // PerformTask gets as its event name.
                Show(callout.ExecuteService_Start(ref service), "ExecuteService_Start", service);
                string target;
                // The target URL is only printed.
                result = ilbo.PerformTask(controlId, service, details, out target);
                Show(result, "IILBO.PerformTask", controlId, service, details, target);
                Show(callout.ExecuteService_End(ref service), "ExecuteService_End", service);
            }, ex => Show(callout.ExecuteService_ErrHdlr(ref service, ref ex), "ExecuteService_ErrHdlr", service, ex));
            return result;
        }

        private static void DataItem(string linkId, string name, string value)
        {
            // The row instance starts at 1. linkId, name, instance and value are captured by all
            // three steps, so a hook that sets instance to 2 in GetDataItem_Start makes
            // SetDataItem write instance 2.
            long instance = 1;
            Step("GetDataItem", "ILBO0005", () =>
            {
                Show(callout.GetDataItem_Start(ref linkId, ref name, ref instance, ref items), "GetDataItem_Start", linkId, name, instance, items);
                // Reads before writing, so the output shows the old value and then the value set.
                Show(ilbo.GetDataItem(linkId, name, instance), "IILBO.GetDataItem", linkId, name, instance);
                Show(callout.GetDataItem_End(ref linkId, ref name, ref instance, ref items), "GetDataItem_End", linkId, name, instance, items);
            }, ex => Show(callout.GetDataItem_ErrHdlr(ref linkId, ref name, ref instance, ref items, ref ex), "GetDataItem_ErrHdlr", linkId, name, instance, items, ex));
            // Runs even if GetDataItem failed, since each Step catches separately.
            Step("SetDataItem", "ILBO0007", () =>
            {
                callout.SetDataItem_Start(ref linkId, ref name, ref instance, ref value, ref items);
                Show(Void, "SetDataItem_Start", linkId, name, instance, value, items);
                ilbo.SetDataItem(linkId, name, instance, value);
                Show(Void, "IILBO.SetDataItem", linkId, name, instance, value);
                callout.SetDataItem_End(ref linkId, ref name, ref instance, ref value, ref items);
                Show(Void, "SetDataItem_End", linkId, name, instance, value, items);
            }, ex =>
            {
                callout.SetDataItem_ErrHdlr(ref linkId, ref name, ref instance, ref value, ref items, ref ex);
                Show(Void, "SetDataItem_ErrHdlr", linkId, name, instance, value, items, ex);
            });
            // Counts instances after the write.
            Step("GetDataItemInstances", "ILBO0006", () =>
            {
                Show(callout.GetDataItemInstances_Start(ref linkId, ref name, ref items), "GetDataItemInstances_Start", linkId, name, items);
                Show(ilbo.GetDataItemInstances(linkId, name), "IILBO.GetDataItemInstances", linkId, name);
                Show(callout.GetDataItemInstances_End(ref linkId, ref name, ref items), "GetDataItemInstances_End", linkId, name, items);
            }, ex => Show(callout.GetDataItemInstances_ErrHdlr(ref linkId, ref name, ref items, ref ex), "GetDataItemInstances_ErrHdlr", linkId, name, items, ex));
        }

        private static void Controls(string controlId)
        {
            // controlId is passed by ref; a GetControl hook that changes it also changes the name
            // GetVariable looks up.
            Step("GetControl", "ILBO0004", () =>
            {
                Show(callout.GetControl_Start(ref items, ref controlId), "GetControl_Start", items, controlId);
                Show(ilbo.GetControl(controlId), "IILBO.GetControl", controlId);
                Show(callout.GetControl_End(ref items, ref controlId), "GetControl_End", items, controlId);
            }, ex => Show(callout.GetControl_ErrHdlr(ref items, ref controlId, ref ex), "GetControl_ErrHdlr", items, controlId, ex));
            // Has no error handler, so a failure here goes only to FillMessageObject. There are no
            // Start or End hooks: the single GetVariable hook runs before the screen's lookup.
            Step("GetVariable", "ILBO0008", () =>
            {
                Show(callout.GetVariable(ref controlId, ref items), "GetVariable", controlId, items);
                Show(ilbo.GetVariable(controlId), "IILBO.GetVariable", controlId);
            }, null);
        }

        private static void ContextValue(string name, object value)
        {
            // A hook may replace name or value by ref; the replaced name is then the one
            // GetContextValue reads back.
            Step("SetContextValue", "ILBO0015", () =>
            {
                callout.SetContextValue_Start(ref name, ref value, ref items);
                Show(Void, "SetContextValue_Start", name, value, items);
                context.SetContextValue(name, value);
                Show(Void, "IContext.SetContextValue", name, value);
                callout.SetContextValue_End(ref name, ref value, ref items);
                Show(Void, "SetContextValue_End", name, value, items);
            }, ex =>
            {
                callout.SetContextValue_ErrHdlr(ref name, ref value, ref items, ref ex);
                Show(Void, "SetContextValue_ErrHdlr", name, value, items, ex);
            });
            Step("GetContextValue", "ILBO0014", () =>
            {
                Show(callout.GetContextValue_Start(ref name, ref items), "GetContextValue_Start", name, items);
                // Prints what the context returns for the name just set, so any difference from
                // the value set shows up here.
                Show(context.GetContextValue(name), "IContext.GetContextValue", name);
                Show(callout.GetContextValue_End(ref name, ref items), "GetContextValue_End", name, items);
            }, ex => Show(callout.GetContextValue_ErrHdlr(ref name, ref items, ref ex), "GetContextValue_ErrHdlr", name, items, ex));
        }

        private static void Screen(string screenXml, string taskName)
        {
            // Shared by all four steps. If parsing fails, node stays null and the later steps get
            // null.
            string tab = "";
            XmlNode node = null;
            // Parsing happens inside the step, so malformed XML becomes an XmlException handled by
            // UpdateScreenData_ErrHdlr and reported under error number "ILBO0010".
            Step("UpdateScreenData", "ILBO0010", () =>
            {
                var document = new XmlDocument();
                document.LoadXml(screenXml);
                // The root element, not the document, is passed on.
                node = document.DocumentElement;
                callout.UpdateScreenData_Start(ref tab, ref node, ref items);
                Show(Void, "UpdateScreenData_Start", tab, node, items);
                callout.UpdateScreenData_Inside_SelectCase_TabName(ref tab, ref node, ref items);
                Show(Void, "UpdateScreenData_Inside_SelectCase_TabName", tab, node, items);
                ilbo.UpdateScreenData(tab, node);
                Show(Void, "IILBO.UpdateScreenData", tab, node);
                callout.UpdateScreenData_End(ref tab, ref node, ref items);
                Show(Void, "UpdateScreenData_End", tab, node, items);
            }, ex =>
            {
                callout.UpdateScreenData_ErrHdlr(ref tab, ref node, ref items, ref ex);
                Show(Void, "UpdateScreenData_ErrHdlr", tab, node, items, ex);
            });
            Step("GetTaskData", "ILBO0017", () =>
            {
                callout.GetTaskData_Start(ref tab, ref taskName, ref node);
                Show(Void, "GetTaskData_Start", tab, taskName, node);
                ilbo.GetTaskData(tab, taskName, node);
                Show(Void, "IILBO.GetTaskData", tab, taskName, node);
                callout.GetTaskData_End(ref tab, ref taskName, ref node);
                Show(Void, "GetTaskData_End", tab, taskName, node);
            }, ex =>
            {
                callout.GetTaskData_ErrHdlr(ref tab, ref taskName, ref node, ref ex);
                Show(Void, "GetTaskData_ErrHdlr", tab, taskName, node, ex);
            });
            Step("GetDisplayURL", "ILBO0018", () =>
            {
                // Uses tab as earlier hooks left it; it starts as the empty string.
                Show(callout.GetDisplayURL_Start(ref tab), "GetDisplayURL_Start", tab);
                Show(ilbo.GetDisplayURL(tab), "IILBO.GetDisplayURL", tab);
                Show(callout.GetDisplayURL_End(ref tab), "GetDisplayURL_End", tab);
            }, ex => Show(callout.GetDisplayURL_ErrHdlr(ref tab, ref ex), "GetDisplayURL_ErrHdlr", tab, ex));
            Step("ResetControls", "ILBO0002", () =>
            {
                callout.ResetControls_Start(ref items);
                Show(Void, "ResetControls_Start", items);
                ilbo.ResetControls();
                Show(Void, "IILBO.ResetControls");
                callout.ResetControls_End(ref items);
                Show(Void, "ResetControls_End", items);
            }, ex =>
            {
                callout.ResetControls_ErrHdlr(ref items, ref ex);
                Show(Void, "ResetControls_ErrHdlr", items, ex);
            });
        }

        /// <summary>Runs one step; when it fails, calls its error hook and reports the error, and the request goes on.</summary>
        private static void Step(string method, string errNumber, Action body, Action<Exception> errHdlr)
        {
            // Used by every step. The error hook runs before FillMessageObject. An exception
            // thrown by either of them is not caught here, so it leaves Step and can end Main.
            try
            {
                body();
            }
            catch (Exception ex)
            {
                // A null handler, as GetVariable passes, is skipped.
                errHdlr?.Invoke(ex);
                // For method "PerformTask" the text is "supaddsuppliermain : PerformTask()"; the
                // error number is passed through unchanged.
                screen.FillMessageObject("supaddsuppliermain : " + method + "()", errNumber, ex.Message);
            }
        }

        private static void Show(object answer, string call, params object[] values)
        {
            // Show(true, "IILBO.PreProcess1") prints "IILBO.PreProcess1() -> true". Show(Void,
            // "X", "a", null) prints X("a", null). With no values, the parentheses are empty.
            Console.WriteLine(call + "(" + Format(values) + ")" + (answer == Void ? "" : " -> " + Format(answer)));
        }

        /// <summary>
        /// Order matters: null is handled first, since ToString would throw on it. Strings are
        /// quoted, so "a" prints as "a" with quotes. Bools print lower-case, which ToString would
        /// not give. An XmlNode prints as its quoted OuterXml, so an empty document prints "".
        /// </summary>
        private static string Format(object value)
        {
            if (value == null) return "null";
            if (value is string) return "\"" + value + "\"";
            if (value is bool) return (bool)value ? "true" : "false";
            if (value is XmlNode) return Format(((XmlNode)value).OuterXml);
            if (value is Exception) return value.GetType().Name + ": " + ((Exception)value).Message;
            // Recursion flattens nested arrays such as Handles, e.g. {"a", 1, null} gives "a", 1,
            // null.
            if (value is object[]) return string.Join(", ", ((object[])value).Select(Format));
            var dictionary = value as IDictionary;
            // Dictionaries print in enumeration order with formatted values, e.g. {k="v", n=null}.
            if (dictionary != null) return "{" + string.Join(", ", dictionary.Keys.Cast<object>().Select(k => k + "=" + Format(dictionary[k]))) + "}";
            return value.ToString();
        }
    }
}
