// Stand-in for the maker's DCF message handler (torneTec.Common.MessageHandler), written for this
// project: a submitted message is written as one line to System.Diagnostics.Trace.
namespace torneTec.Common.MessageHandler
{
    public enum MessageSeverity
    {
        Warning,
        Error,
    }

    public enum DialogFormat
    {
        Deferred,
    }

    public class ParameterListItem
    {
        public string Value { get; set; }
    }

    public class ProductInfo
    {
        public string ProductName { get; set; }
    }

    public interface IMessageHandler
    {
        ProductInfo ProductInfo { get; }

        void InitializeMessageHandler(int mainModuleNumber, int subModuleNumber, string moduleName);

        void SubmitAndForgetChildMessage(int messageId, MessageSeverity messageSeverity, DialogFormat dialogFormat, ParameterListItem[] parameters, object parentMessage, int mainModuleNumber, int subModuleNumber, string moduleName);
    }
}

namespace torneTec.Common.MessageHandler.DotNetAdapter
{
    using System.Diagnostics;
    using System.Linq;
    using System.Reflection;

    public class MessageHandlerBase : IMessageHandler
    {
        public int MainModuleNumber { get; private set; }

        public int SubModuleNumber { get; private set; }

        public string ModuleName { get; private set; }

        /// <summary>
        /// The program that hosts the message handler: its name is empty where there is none.
        /// </summary>
        public ProductInfo ProductInfo { get; } = new ProductInfo { ProductName = Assembly.GetEntryAssembly()?.GetName().Name ?? string.Empty };

        public void InitializeMessageHandler(int mainModuleNumber, int subModuleNumber, string moduleName)
        {
            this.MainModuleNumber = mainModuleNumber;
            this.SubModuleNumber = subModuleNumber;
            this.ModuleName = moduleName;
        }

        public void SubmitAndForgetChildMessage(int messageId, MessageSeverity messageSeverity, DialogFormat dialogFormat, ParameterListItem[] parameters, object parentMessage, int mainModuleNumber, int subModuleNumber, string moduleName)
        {
            Trace.WriteLine(
                messageSeverity + " " + mainModuleNumber + "." + subModuleNumber + "." + messageId + ": " + string.Join(", ", parameters.Select(parameter => parameter.Value)),
                moduleName);
        }
    }
}
