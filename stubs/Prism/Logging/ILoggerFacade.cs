// Stand-in for Prism 4's ILoggerFacade (Microsoft.Practices.Prism.Logging). The shell imports this
// namespace; nothing in the repository logs through it.
namespace Microsoft.Practices.Prism.Logging
{
    /// <summary>
    /// Log sink of the Prism infrastructure.
    /// </summary>
    public interface ILoggerFacade
    {
        void Log(string message, Category category, Priority priority);
    }

    public enum Category
    {
        Debug,
        Exception,
        Info,
        Warn
    }

    public enum Priority
    {
        None,
        High,
        Medium,
        Low
    }
}
