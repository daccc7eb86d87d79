// Stands in for Prism 5 Microsoft.Practices.Prism.Logging (in the Composition assembly); written from its callers.
namespace Microsoft.Practices.Prism.Logging
{
    public enum Category
    {
        Debug,
        Exception,
        Info,
        Warn
    }

    public enum Priority
    {
        High,
        Low
    }

    /// <summary>The logger the bootstrapper and the framework write to.</summary>
    public interface ILoggerFacade
    {
        void Log(string message, Category category, Priority priority);
    }

    /// <summary>A logger that drops everything.</summary>
    public class EmptyLogger : ILoggerFacade
    {
        public void Log(string message, Category category, Priority priority)
        {
        }
    }
}
