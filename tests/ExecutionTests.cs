/*
 * Covers binding functions of the Example model to services and running them, with services faked
 * by the host's services manager: asynchronous ones return a fixed result and an external one
 * records its arguments. A request or an execution looks up the service bound with
 * RegisterFunctionService under model and function names, and completion shows up as
 * FunctionFinished events that the services manager keeps. The provider also serves as the
 * asynchronous service launcher, so the finished notifications of the services it starts come back
 * to it.
 */
#region Class's using
using System;
using System.Linq;
//
using ArchitectureLayer.Services;
using RENLAVO.FM.Architecture;
using RENLAVO.FM.Example;
using Xunit;
#endregion

namespace RENLAVO.FM.Tests
{
    /// <summary>
    /// Function services and execution
    /// </summary>
    public class ExecutionTests
    {
        #region Class 's constants
        const string _FunctionFinished = "FunctionFinished";
        #endregion

        [Fact]
        public void FunctionServiceRegistersAndUnregisters()
        {
            IFunctionsProvider functionsProvider = Booting.Example().brick.functionsProvider;

            functionsProvider.RegisterFunctionService("Example", "Open", "OpenService");
            // Binding is by model and function name while GetFunctionService answers by id; Open
            // has id 0.
            Assert.Equal("<GetServiceIdRet serviceId=\"OpenService\"/>", functionsProvider.GetFunctionService(0));

            functionsProvider.UnregisterFunctionService("Example", "Open");
            // After unbinding, the answer keeps its shape with an empty serviceId.
            Assert.Equal("<GetServiceIdRet serviceId=\"\"/>", functionsProvider.GetFunctionService(0));
        }

        [Fact]
        public void RequestedFunctionStartsItsServiceAndFinishesOnSuccess()
        {
            Host host = Booting.Example();
            IFunctionsProvider functionsProvider = host.brick.functionsProvider;
            // Each fake returns its result at once, so events can be checked right after the
            // request.
            host.servicesManager.RegisterAsynchronousService("OpenService", () => ServiceResult.Success);
            host.servicesManager.RegisterAsynchronousService("CalibrateService", () => ServiceResult.Failure);
            functionsProvider.RegisterFunctionService("Example", "Open", "OpenService");
            functionsProvider.RegisterFunctionService("Example", "Calibrate", "CalibrateService");

            Assert.Equal("<InvokeFunctionRequestRet started=\"true\"/>", functionsProvider.RequestFunctionExecution(0, "preProcessingPhase"));
            Assert.Equal("<FunctionFinishedArgs functionId=\"0\" success=\"true\"/>", host.servicesManager.events.Single(notifiedEvent => notifiedEvent.Key == _FunctionFinished).Value);
            // The phase passed with the request is saved in the use context.
            Assert.Equal("preProcessingPhase", Booting.UseContext(host, "operationPhase").AsString());

            Assert.Equal("<InvokeFunctionRequestRet started=\"true\"/>", functionsProvider.RequestFunctionExecution(1, "preProcessingPhase"));
            // Calibrate's failing service still counts as started but adds no FunctionFinished, so
            // the count stays at 1.
            Assert.Equal(1, Booting.Events(host, _FunctionFinished));
            // no service, unknown function
            Assert.Equal("<InvokeFunctionRequestRet started=\"false\"/>", functionsProvider.RequestFunctionExecution(2, "preProcessingPhase"));
            // An id outside the list gives started false, as does a function with no bound
            // service.
            Assert.Equal("<InvokeFunctionRequestRet started=\"false\"/>", functionsProvider.RequestFunctionExecution(99, "preProcessingPhase"));
        }

        [Fact]
        public void ExecutedFunctionOpensItsScreenOrStartsItsService()
        {
            Host host = Booting.Example();
            IFunctionsProvider functionsProvider = host.brick.functionsProvider;
            // The provider also implements the launcher interface and is passed as its own
            // launcher.
            IAsynchronousServiceLauncher launcher = (IAsynchronousServiceLauncher)functionsProvider;
            string screenArguments = null;
            host.servicesManager.RegisterExternalService("OpenScreenInEmbbeddedWindow", arguments =>
            {
                screenArguments = arguments;
                return "<OpenScreenInEmbbeddedWindowRet success=\"true\"/>";
            });
            // Open is bound to this graphical service, so executing it opens a screen through the
            // embedded window service.
            host.servicesManager.RegisterGraphicalService("OpenScreen");
            host.servicesManager.RegisterAsynchronousService("CalibrateService", () => ServiceResult.Failure);
            functionsProvider.RegisterFunctionService("Example", "Open", "OpenScreen");
            functionsProvider.RegisterFunctionService("Example", "Calibrate", "CalibrateService");
            // No service of that name is registered, which makes executing Diagnose throw.
            functionsProvider.RegisterFunctionService("Example", "Diagnose", "Nowhere");
            // Asking the list stores the phase none, which the opened screen then receives.
            Booting.FunctionsList(host);

            Assert.True(functionsProvider.ExecuteFunctionId("Open", launcher));
            Assert.Equal("<OpenScreenInEmbbeddedWindowArgs functionId=\"0\" operationPhase=\"none\" />", screenArguments);

            // the launcher is told when the service has finished
            Assert.True(host.brick.ExecuteFunctionId("Calibrate", launcher));
            // functionId 1 is Calibrate.
            Assert.Equal("<FunctionFinishedArgs functionId=\"1\" success=\"true\"/>", host.servicesManager.events.Last().Value);
            ServiceResult serviceResult;
            Assert.True(functionsProvider.ExecuteFunctionId("Calibrate", launcher, out serviceResult));
            Assert.Equal(ServiceResult.Failure, serviceResult);
            // The overload with an out result hands back Failure and raises no further
            // FunctionFinished.
            Assert.Equal(1, Booting.Events(host, _FunctionFinished));
            launcher.NotifyAsynchronousServiceExecutionFinished("Unbound", null);
            // A finished notification for a service no function started is ignored.
            Assert.Equal(1, Booting.Events(host, _FunctionFinished));

            Assert.Equal("Function Unknown : Diagnose", Assert.Throws<Exception>(() => functionsProvider.ExecuteFunctionId("Diagnose", launcher)).Message);
            // An unknown function name gives false rather than an exception.
            Assert.False(functionsProvider.ExecuteFunctionId("Unknown", launcher));
        }
    }
}
