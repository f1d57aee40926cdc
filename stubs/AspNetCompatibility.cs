// Stand-in for WCF's ASP.NET compatibility mode as IIS gives it: there an operation runs with its
// request's HttpContext, while Mono's WCF leaves HttpContext.Current null inside every operation.
// Service1.svc names this factory; its hosts set HttpContext.Current to the request's own context
// around each operation.
using System;
using System.Collections.ObjectModel;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Web;
using System.Web.Compilation;

namespace Stubs
{
    public class AspNetCompatibilityServiceHostFactory : ServiceHostFactory
    {
        /// <summary>
        /// Mono's ServiceHostFactory leaves this overload unimplemented.
        /// </summary>
        public override ServiceHostBase CreateServiceHost(string constructorString, Uri[] baseAddresses)
        {
            return CreateServiceHost(BuildManager.GetType(constructorString, true), baseAddresses);
        }

        protected override ServiceHost CreateServiceHost(Type serviceType, Uri[] baseAddresses)
        {
            ServiceHost host = base.CreateServiceHost(serviceType, baseAddresses);
            host.Description.Behaviors.Add(new RequestHttpContextBehavior());
            return host;
        }
    }

    internal class RequestHttpContextBehavior : IServiceBehavior
    {
        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
        {
        }

        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
        }

        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            foreach (ChannelDispatcher channel in serviceHostBase.ChannelDispatchers)
            {
                foreach (EndpointDispatcher endpoint in channel.Endpoints)
                {
                    foreach (DispatchOperation operation in endpoint.DispatchRuntime.Operations)
                    {
                        operation.Invoker = new RequestHttpContextInvoker(operation.Invoker);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs each operation with HttpContext.Current set to its request's context, when nothing
    /// set it, and clears it afterwards, also when the operation throws.
    /// </summary>
    internal class RequestHttpContextInvoker : IOperationInvoker
    {
        private readonly IOperationInvoker invoker;

        public RequestHttpContextInvoker(IOperationInvoker invoker)
        {
            this.invoker = invoker;
        }

        public bool IsSynchronous
        {
            get { return invoker.IsSynchronous; }
        }

        public object[] AllocateInputs()
        {
            return invoker.AllocateInputs();
        }

        public object Invoke(object instance, object[] inputs, out object[] outputs)
        {
            bool set = HttpContext.Current == null;
            if (set)
            {
                // On Mono the request context has a public Context (of an internal type) whose
                // Source is the request's HttpContext.
                object requestContext = OperationContext.Current.RequestContext;
                object context = requestContext.GetType().GetProperty("Context").GetValue(requestContext, null);
                HttpContext.Current = (HttpContext)context.GetType().GetProperty("Source").GetValue(context, null);
            }
            try
            {
                return invoker.Invoke(instance, inputs, out outputs);
            }
            finally
            {
                if (set)
                {
                    HttpContext.Current = null;
                }
            }
        }

        public IAsyncResult InvokeBegin(object instance, object[] inputs, AsyncCallback callback, object state)
        {
            return invoker.InvokeBegin(instance, inputs, callback, state);
        }

        public object InvokeEnd(object instance, out object[] outputs, IAsyncResult result)
        {
            return invoker.InvokeEnd(instance, out outputs, result);
        }
    }
}
